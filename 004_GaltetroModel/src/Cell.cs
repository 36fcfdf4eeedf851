using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// One cell of a table: a value (string, double, bool, DateTime, DateYearMonth or TimeSpan),
    /// a formula (kept as text) and a style. What the cell shows comes from its own style, then
    /// its column's, then the table's default style.
    /// </summary>
    public partial class Cell
    {
        internal Cell(Row row, Column column, Id64 id)
        {
            Row = row;
            Column = column;
            Id = id;
        }

        public Id64 Id { get; internal set; }

        public Row Row { get; internal set; }

        public Column Column { get; internal set; }

        public Table Table
        {
            get { return Row.Table; }
        }

        public object Value { get; internal set; }

        /// <summary>
        /// The cell's own formula (a column formula is on the column); text until the formula
        /// engine evaluates it.
        /// </summary>
        public string Formula { get; internal set; }

        public bool HasFormula
        {
            get { return !string.IsNullOrEmpty(Formula); }
        }

        public bool HasColumnFormula()
        {
            return Column.HasFormula;
        }

        public bool HasCellFormulaOrColumnFormula
        {
            get { return HasFormula || HasColumnFormula(); }
        }

        /// <summary>
        /// Whether the value was typed over the formula's result, so the formula leaves it alone.
        /// </summary>
        public bool IsExistManualInputValue { get; set; }

        public bool IsAllowManualInputOnFormula
        {
            get { return HasCellFormulaOrColumnFormula && DisplayFormat.IsAllowEditOnExistFormula; }
        }

        public CellStyle Style { get; internal set; }

        public DataFormat DisplayFormat
        {
            get { return Style?.Format ?? Column.Style?.Format ?? Table.DefaultStyle?.Format ?? new DataFormat(DataFormatType.General); }
        }

        public Type DisplayDataType
        {
            get { return Style?.DataType ?? Column.Style?.DataType ?? DisplayFormat.GetDataType(); }
        }

        public CellTextAlign DisplayAlign
        {
            get { return Style?.Align ?? Column.Style?.Align ?? Table.DefaultStyle?.Align ?? (DisplayFormat.IsNumericFormat() ? CellTextAlign.MiddleRight : CellTextAlign.MiddleLeft); }
        }

        public Color DisplayBackColor
        {
            get { return Style?.BackColor ?? Column.Style?.BackColor ?? Table.DefaultStyle?.BackColor ?? Color.White; }
        }

        public Color DisplayForeColor
        {
            get { return Style?.ForeColor ?? Column.Style?.ForeColor ?? Table.DefaultStyle?.ForeColor ?? Color.Black; }
        }

        public bool DisplayBold
        {
            get { return Style?.Bold ?? Column.Style?.Bold ?? Table.DefaultStyle?.Bold ?? false; }
        }

        public bool DisplayItalic
        {
            get { return Style?.Italic ?? Column.Style?.Italic ?? Table.DefaultStyle?.Italic ?? false; }
        }

        public bool DisplayUnderline
        {
            get { return Style?.Underline ?? Column.Style?.Underline ?? Table.DefaultStyle?.Underline ?? false; }
        }

        public string DisplayFontFamily
        {
            get { return Style?.FontFamily ?? Column.Style?.FontFamily ?? Table.DefaultStyle?.FontFamily ?? "宋体"; }
        }

        public float DisplayFontSize
        {
            get { return Style?.FontSize ?? Column.Style?.FontSize ?? Table.DefaultStyle?.FontSize ?? 10.5f; }
        }

        public int DisplayMargin
        {
            get { return Style?.Margin ?? Column.Style?.Margin ?? Table.DefaultStyle?.Margin ?? 0; }
        }

        public string DisplayComment
        {
            get { return Style?.Comment; }
        }

        public void UpdateValue(object value)
        {
            Value = value;
            Table.TagValuesDirty();
        }

        public void UpdateFormula(string formula)
        {
            Formula = formula;
            Table.TagValuesDirty();
        }

        /// <summary>
        /// Gives the cell a style; a style of another table is interned into this one first.
        /// </summary>
        public void UpdateStyle(CellStyle style)
        {
            Style = Table.CellStyles.Contains(style) ? style : Table.CellStyles.MutateAndGet(style, null);
            Table.TagValuesDirty();
        }

        /// <summary>
        /// Converts the value to the type; a value that does not convert stays as it is.
        /// </summary>
        public void ChangeDataType(Type type)
        {
            UpdateValue(ChangeDataTypeImpl(Value, type));
        }

        public string GetDisplayValue(bool view = false)
        {
            return GetDisplayValueImpl(Value, DisplayFormat, view);
        }

        /// <summary>
        /// The value converted to the type, as an operand: a number, else its text.
        /// </summary>
        public static ValueOperand ChangeToValueOperand(object value, Type type)
        {
            object v = ChangeDataTypeImpl(value, type);
            if (v is double)
                return new NumberOperand((double)v);
            return new StringOperand(GetDisplayValueImpl(v, null, false));
        }

        public void SortAscending()
        {
            Column.SortAscending();
        }

        public void SortDescending()
        {
            Column.SortDescending();
        }

        /// <summary>
        /// The text of a value in a format. With view, a zero shown as blank is blank and
        /// numbers take the format's separators; without, numbers are plain (the edit text).
        /// </summary>
        public static string GetDisplayValueImpl(object value, DataFormat format, bool view)
        {
            format = format ?? new DataFormat(DataFormatType.General);
            string fs = format.GetFormatString();
            if (value == null)
                return string.Empty;
            if (value is bool)
                return format.GetFormatDictForBool()[(bool)value];
            if (value is double)
            {
                var d = (double)value;
                if (view && d == 0 && format.ZeroFormat == ZeroFormat.BlankFillZero)
                    return string.Empty;
                if (!view || fs.Length == 0)
                    return d.ToString(format.IsNumericFormat() ? "0." + new string('#', 15) : "G15", CultureInfo.InvariantCulture);
                return d.ToString(fs, CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
                return ((DateTime)value).ToString(fs.Length == 0 ? "yyyy-MM-dd" : fs, CultureInfo.InvariantCulture);
            if (value is DateYearMonth)
                return ((DateYearMonth)value).Date.ToString(fs.Length == 0 ? ((DateYearMonth)value).ToStringFormat : fs, CultureInfo.InvariantCulture);
            if (value is TimeSpan)
                return DateTime.Today.Add((TimeSpan)value).ToString(fs.Length == 0 ? "HH:mm:ss" : fs, CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static readonly HashSet<string> TrueTexts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "true", "1", "是", "√", "yes", "y", "on", "开", "真", "男" };
        private static readonly HashSet<string> FalseTexts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "false", "0", "否", "no", "n", "off", "关", "假", "女" };

        /// <summary>
        /// The value converted to the type: empty text becomes null, text is parsed, numbers,
        /// dates, year-months and times convert among themselves where that means something. A
        /// value that does not convert is returned unchanged.
        /// </summary>
        public static object ChangeDataTypeImpl(object value, Type type)
        {
            if (value == null || (value is string && ((string)value).Trim().Length == 0))
                return null;
            if (type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return GetDisplayValueImpl(value, null, false);
            var text = value is string ? ((string)value).Trim() : null;
            if (type == typeof(double))
            {
                if (value is bool) return (bool)value ? 1.0 : 0.0;
                double d;
                if (text != null)
                {
                    bool percent = text.EndsWith("%");
                    var plain = text.Replace(",", "").Replace("¥", "").Replace("$", "").TrimEnd('%');
                    if (double.TryParse(plain, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        return percent ? d / 100 : d;
                }
                else if (value is IConvertible && !(value is DateTime))
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return value;
            }
            if (type == typeof(bool))
            {
                if (value is double) return (double)value != 0;
                if (text != null && TrueTexts.Contains(text)) return true;
                if (text != null && FalseTexts.Contains(text)) return false;
                return value;
            }
            if (type == typeof(DateTime))
            {
                DateTime dt;
                if (value is DateYearMonth) return ((DateYearMonth)value).Date;
                if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
                if (text != null && DateTime.TryParseExact(text, new[] { "yyyyMMdd", "yyyy年M月d日", "yyyy.M.d" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
                return value;
            }
            if (type == typeof(DateYearMonth))
            {
                DateTime dt;
                if (value is DateTime) return new DateYearMonth((DateTime)value);
                if (text != null && DateTime.TryParseExact(text, new[] { "yyyy-M", "yyyy/M", "yyyy.M", "yyyy年M月", "yyyyMM", "yyyy_MM" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return new DateYearMonth(dt);
                if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return new DateYearMonth(dt);
                return value;
            }
            if (type == typeof(TimeSpan))
            {
                TimeSpan ts;
                if (value is DateTime) return ((DateTime)value).TimeOfDay;
                if (text != null && TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out ts)) return ts;
                return value;
            }
            return value;
        }

        /// <summary>
        /// The value as a number; 0 for what is not one.
        /// </summary>
        public static double ToDoubleOr0(object value)
        {
            var d = ChangeDataTypeImpl(value, typeof(double));
            return d is double ? (double)d : 0;
        }
    }
}
