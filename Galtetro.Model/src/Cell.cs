using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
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

        public bool IsLocked { get; set; }

        public void UpdateLocked(bool locked)
        {
            IsLocked = locked;
            Table.TagValuesDirty();
        }

        /// <summary>
        /// The formula of a cell in a header row: it fills the cells under it, down to the last
        /// row of the header's block (GetHeaderLastRow), in place of the column formula.
        /// </summary>
        public string HeaderFormula { get; internal set; }

        public bool HasHeaderFormula
        {
            get { return !string.IsNullOrEmpty(HeaderFormula); }
        }

        /// <summary>
        /// The collect formula that says where in the ledger the cell's value is collected from.
        /// </summary>
        public string CollectSource { get; internal set; }

        /// <summary>
        /// Whether the cell is still in its table: its row and column have not been removed.
        /// </summary>
        public bool IsExisting
        {
            get
            {
                return Table.ContainsRow(Row) && Column.Status != SyncStatus.Removed && Column.Index < Row.Cells.Count && Row.Cells[Column.Index] == this;
            }
        }

        /// <summary>
        /// What locks the cell: 0 nothing, 1 the cell's own lock, 2 its column's lock.
        /// </summary>
        public int DisplayLocked
        {
            get { return IsLocked ? 1 : Column.IsLocked ? 2 : 0; }
        }

        /// <summary>
        /// Whether the cell can take a value at all, whoever edits it: the table, its row and the
        /// cell (or its column) are not locked and it is not hidden inside a merge. Who may edit
        /// is the permissions' part (a column's write grant, then the row's and column's rights).
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return !Table.IsLocked && !Row.IsLocked && DisplayLocked == 0
                    && !Table.MergedCells.Any(m => m.ContainsAndNotTopLeft(this));
            }
        }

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
            Table.RecordBatchValue(this);
            Value = value;
            Table.TagValuesDirty();
        }

        /// <exception cref="FormulaSyntaxException">The formula does not parse.</exception>
        /// <exception cref="FormulaNotApplicableException">The formula calls a function the engine does not have.</exception>
        public void UpdateFormula(string formula)
        {
            if (!string.IsNullOrEmpty(formula))
                new FormulaEvaluator(formula).CheckFunctions();
            Formula = formula;
            Table.TagValuesDirty();
        }

        public void UpdateHeaderFormula(string formula)
        {
            HeaderFormula = formula;
            Table.TagValuesDirty();
        }

        public void UpdateCollectSource(string source)
        {
            CollectSource = source;
            Table.TagValuesDirty();
        }

        /// <summary>
        /// The last row of the block a header row heads: the row before the next header row, or
        /// the table's last row.
        /// </summary>
        public int GetHeaderLastRow()
        {
            int r = Row.Index + 1;
            while (r < Table.Rows.Count && Table.Rows[r].Role != RowRole.Header)
                r++;
            return r - 1;
        }

        /// <summary>
        /// The header cell above whose header formula fills this cell: the nearest cell of the
        /// same column in a header row above, if it has a header formula.
        /// </summary>
        public bool TryGetHeaderCellFormulaCell(out Cell headerCell)
        {
            headerCell = null;
            if (Row.Role == RowRole.Header)
                return false;
            for (int r = Row.Index - 1; r >= 0; r--)
            {
                if (Table.Rows[r].Role == RowRole.Header)
                {
                    headerCell = Table[r, Column.Index];
                    return headerCell.HasHeaderFormula;
                }
            }
            return false;
        }

        private static readonly RowRole[] ColumnFormulaRoles = { RowRole.Normal, RowRole.Data, RowRole.Detail, RowRole.ListDetail, RowRole.FillerDetail, RowRole.HeaderDetail, RowRole.LinkData, RowRole.MachData };

        /// <summary>
        /// Whether the column formula gives this cell its value: the cell is in a data row, has no
        /// formula of its own and no header formula above it.
        /// </summary>
        public bool ShouldApplyColumnFormula()
        {
            Cell header;
            return ColumnFormulaRoles.Contains(Row.Role) && !HasFormula && !TryGetHeaderCellFormulaCell(out header);
        }

        /// <summary>
        /// The name a formula gives a header cell: its text, with the column letter after '#'
        /// when another header cell reads the same, or the column letter and row number when it
        /// is empty.
        /// </summary>
        public string GetUniqueFormulaName()
        {
            var text = GetDisplayValue();
            if (string.IsNullOrEmpty(text))
                return Column.GetLetter(Column.Index) + (Row.Index + 1);
            bool shared = Table.Rows.Where(r => r.Role == RowRole.Header).SelectMany(r => r.Cells).Any(c => c != this && c.GetDisplayValue() == text);
            return shared ? text + "#" + Column.GetLetter(Column.Index) + (Row.Index + 1) : text;
        }

        public Font GetFont()
        {
            var style = (DisplayBold ? FontStyle.Bold : 0) | (DisplayItalic ? FontStyle.Italic : 0) | (DisplayUnderline ? FontStyle.Underline : 0);
            return new Font(DisplayFontFamily, DisplayFontSize, style);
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
        public static string GetDisplayValueImpl(object value, DataFormat? dataFormat, bool view)
        {
            var format = dataFormat ?? new DataFormat(DataFormatType.General);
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
