/*
 * A struct value that says how a cell shows its value. FormatType drives everything else:
 * GetDataType picks the .NET type of the values, and GetFormatString builds the display pattern
 * from the type and DecimalLength. GetFormatDictForBool gives the texts for check-mark formats. A
 * format counts as numeric exactly when GetDataType gives double, and the constructor uses that
 * test to choose the default decimals. Equality compares every stored property, while the hash
 * uses only three of them.
 */
using System;
using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A cell's display format: its type, decimals, zero display, drop-down list and the flags
    /// that go with a format. A format is a value: copied on assignment, compared by value; a style
    /// without one holds null (DataFormat?).
    /// </summary>
    [Serializable]
    public struct DataFormat : IEquatable<DataFormat>
    {
        /// <summary>
        /// Chaining to this() zeroes every field first, so a new format has the default ZeroFormat,
        /// a null ComboList and LedgerCollectFormula, and all flags false.
        /// </summary>
        public DataFormat(DataFormatType formatType) : this()
        {
            FormatType = formatType;
            // FormatType has to be assigned before IsNumericFormat runs, because it reads
            // FormatType. Number, Percent and Currency start at 2 decimals. Int starts at 0, and
            // so does any non-numeric type such as Date.
            DecimalLength = IsNumericFormat() && formatType != DataFormatType.Int ? 2 : 0;
        }

        public DataFormatType FormatType { get; set; }

        public int DecimalLength { get; set; }

        public ZeroFormat ZeroFormat { get; set; }

        /// <summary>
        /// The drop-down list, items separated by '|'; empty when the cell has none.
        /// </summary>
        public string ComboList { get; set; }

        /// <summary>
        /// A null list, as in a default or freshly constructed format, and an empty string both
        /// count as no list.
        /// </summary>
        public bool HasComboList
        {
            get { return !string.IsNullOrEmpty(ComboList); }
        }

        /// <summary>
        /// Whether a value outside the list may be typed in.
        /// </summary>
        public bool IgnoreComboList { get; set; }

        public bool MultiComboList { get; set; }

        public string LedgerCollectFormula { get; set; }

        /// <summary>
        /// As with ComboList, null and empty both mean there is no formula.
        /// </summary>
        public bool HasLedgerCollectFormula
        {
            get { return !string.IsNullOrEmpty(LedgerCollectFormula); }
        }

        /// <summary>
        /// Whether a value may be typed over a formula's result.
        /// </summary>
        public bool IsAllowEditOnExistFormula { get; set; }

        /// <summary>
        /// A struct method that returns this returns a copy, so changing the clone never changes
        /// the original. The strings are shared, but a string can't be changed in place.
        /// </summary>
        public DataFormat Clone()
        {
            return this;
        }

        /// <summary>
        /// Any type added to the double group in GetDataType becomes numeric here too, and so gets
        /// two default decimals in the constructor.
        /// </summary>
        public bool IsNumericFormat()
        {
            return GetDataType() == typeof(double);
        }

        /// <summary>
        /// The type of the values a cell of this format holds.
        /// </summary>
        public Type GetDataType()
        {
            // A format type not listed in any group falls to string, so a new type behaves as text
            // until it is added to one of the groups below.
            switch (FormatType)
            {
                case DataFormatType.Number:
                case DataFormatType.Number_千分符:
                case DataFormatType.Int:
                case DataFormatType.Float:
                case DataFormatType.Double:
                case DataFormatType.Percent:
                case DataFormatType.Percent换算百分比:
                case DataFormatType.Percent9_2_Sep:
                case DataFormatType.Currency:
                case DataFormatType.Currency数值符号:
                case DataFormatType.Dollar数值符号:
                case DataFormatType.LeftRightCurrency:
                case DataFormatType.Monetary:
                case DataFormatType.Accounting:
                case DataFormatType.WeightUnit:
                case DataFormatType.Numeric9_NoSep:
                case DataFormatType.Numeric_9_2_Sep:
                case DataFormatType.Numeric9_Dollar2_Sep:
                case DataFormatType.Numeric9_RMB2_Sep:
                case DataFormatType.Rating:
                    return typeof(double);
                case DataFormatType.Boolean:
                case DataFormatType.Boolean2:
                case DataFormatType.Check:
                case DataFormatType.CheckBox:
                case DataFormatType.Checkbox:
                case DataFormatType.SwitchButton:
                case DataFormatType.OnOffButton:
                case DataFormatType.YesNo:
                case DataFormatType.MaleFemale:
                case DataFormatType.Logical:
                case DataFormatType.Logical2:
                case DataFormatType.SimpleSwitchChoice:
                    return typeof(bool);
                case DataFormatType.Date:
                case DataFormatType.ShortDate:
                case DataFormatType.LongDate:
                case DataFormatType.DateTime:
                case DataFormatType.DateChinaMD:
                case DataFormatType.DateMM_dd_yyyy:
                case DataFormatType.DateyyyyMMdd:
                case DataFormatType.DateTimeYYYYnMMnDDn:
                case DataFormatType.DateTimeYYYYdashMMdashDD:
                case DataFormatType.DateTimeYYYYslashMMslashDD:
                case DataFormatType.DateTimeYYYYdotMMdotDD:
                    return typeof(DateTime);
                case DataFormatType.DateTimeYYYYnMMn:
                case DataFormatType.DateTimeYYYYdashMM:
                case DataFormatType.DateTimeYYYYslashMM:
                case DataFormatType.DateTimeYYYYdotMM:
                case DataFormatType.DateYearMonth:
                case DataFormatType.YearMonth:
                case DataFormatType.YearMonthChina:
                case DataFormatType.YearMonthDot:
                case DataFormatType.YearMonthPointed:
                case DataFormatType.YearMonthSlash:
                case DataFormatType.YearMonthUnderline:
                case DataFormatType.SorYearMonth:
                    // Year-month formats hold a DateYearMonth rather than a DateTime, so their
                    // values carry no day.
                    return typeof(DateYearMonth);
                case DataFormatType.DateTimeHHnMMnSSn:
                case DataFormatType.DateTimeHHnMMn:
                case DataFormatType.DateTimeHHcolonMMcolonSS:
                case DataFormatType.DateTimeHHcolonMM:
                case DataFormatType.Time:
                case DataFormatType.TimeChina:
                case DataFormatType.MinutesChina:
                case DataFormatType.HoursMinutes:
                    // Times hold a TimeSpan, yet their format strings below use date patterns such
                    // as HH and mm.
                    return typeof(TimeSpan);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// The .NET format string of a number, date, year-month or time; empty for text and
        /// check marks. Times are formatted as the time of day of a date.
        /// </summary>
        public string GetFormatString()
        {
            // DecimalLength 2 gives ".00", so Number becomes "0.00" and Accounting becomes
            // "#,##0.00". With 0 or a negative length there is no decimal point.
            string decimals = DecimalLength > 0 ? "." + new string('0', DecimalLength) : string.Empty;
            switch (FormatType)
            {
                // Int ignores DecimalLength and always shows whole numbers.
                case DataFormatType.Int: return "0";
                case DataFormatType.Number:
                case DataFormatType.Float:
                case DataFormatType.Double:
                case DataFormatType.Numeric9_NoSep:
                case DataFormatType.Rating: return "0" + decimals;
                case DataFormatType.Number_千分符:
                case DataFormatType.Numeric_9_2_Sep:
                case DataFormatType.Monetary:
                case DataFormatType.Accounting: return "#,##0" + decimals;
                case DataFormatType.Percent:
                // In .NET formats a quoted "%" is a literal, so 12.5 shows as "12.50%" unscaled.
                case DataFormatType.Percent9_2_Sep: return "0" + decimals + "\"%\"";
                // An unquoted % multiplies by 100, so 0.125 shows as "12.50%" for this type.
                case DataFormatType.Percent换算百分比: return "0" + decimals + "%";
                case DataFormatType.Currency:
                case DataFormatType.Currency数值符号:
                case DataFormatType.LeftRightCurrency:
                // The ¥ sign is a literal prefix. The value is not converted, only decorated.
                case DataFormatType.Numeric9_RMB2_Sep: return "¥#,##0" + decimals;
                case DataFormatType.Dollar数值符号:
                case DataFormatType.Numeric9_Dollar2_Sep: return "$#,##0" + decimals;
                // The quoted "kg" is a literal suffix: 1234.5 with 2 decimals shows as
                // "1,234.50kg".
                case DataFormatType.WeightUnit: return "#,##0" + decimals + "\"kg\"";
                case DataFormatType.Date:
                case DataFormatType.ShortDate:
                case DataFormatType.DateTimeYYYYdashMMdashDD: return "yyyy-MM-dd";
                case DataFormatType.LongDate: return "yyyy年M月d日";
                case DataFormatType.DateTime: return "yyyy-MM-dd HH:mm:ss";
                case DataFormatType.DateChinaMD: return "M月d日";
                case DataFormatType.DateMM_dd_yyyy: return "MM/dd/yyyy";
                case DataFormatType.DateyyyyMMdd: return "yyyyMMdd";
                case DataFormatType.DateTimeYYYYnMMnDDn: return "yyyy年MM月dd日";
                case DataFormatType.DateTimeYYYYslashMMslashDD: return "yyyy/MM/dd";
                case DataFormatType.DateTimeYYYYdotMMdotDD: return "yyyy.MM.dd";
                case DataFormatType.DateTimeYYYYnMMn: return "yyyy年MM月";
                case DataFormatType.DateTimeYYYYdashMM:
                case DataFormatType.DateYearMonth:
                case DataFormatType.YearMonth: return "yyyy-MM";
                case DataFormatType.DateTimeYYYYslashMM:
                case DataFormatType.YearMonthSlash: return "yyyy/MM";
                case DataFormatType.DateTimeYYYYdotMM:
                case DataFormatType.YearMonthDot:
                case DataFormatType.YearMonthPointed: return "yyyy.MM";
                case DataFormatType.YearMonthChina: return "yyyy年M月";
                case DataFormatType.YearMonthUnderline: return "yyyy_MM";
                case DataFormatType.SorYearMonth: return "yyyyMM";
                case DataFormatType.DateTimeHHnMMnSSn:
                // The Chinese characters are literal text in a .NET date pattern, so 8:05:09 shows
                // as "08时05分09秒".
                case DataFormatType.TimeChina: return "HH时mm分ss秒";
                case DataFormatType.DateTimeHHnMMn: return "HH时mm分";
                case DataFormatType.DateTimeHHcolonMMcolonSS:
                case DataFormatType.Time: return "HH:mm:ss";
                case DataFormatType.DateTimeHHcolonMM:
                case DataFormatType.HoursMinutes: return "HH:mm";
                // This pattern shows only the minutes part and drops the hours.
                case DataFormatType.MinutesChina: return "mm分";
                // Every number, date, year-month and time type above has its own case. A type
                // added to one of those groups in GetDataType also needs a case here, or it falls
                // through to an empty format string.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The texts a check-mark format shows for true and false.
        /// </summary>
        public Dictionary<bool, string> GetFormatDictForBool()
        {
            // Each call builds a new dictionary, so callers may change the result without
            // affecting other callers.
            switch (FormatType)
            {
                case DataFormatType.YesNo:
                case DataFormatType.Boolean2:
                case DataFormatType.SimpleSwitchChoice: return new Dictionary<bool, string> { { true, "是" }, { false, "否" } };
                case DataFormatType.MaleFemale: return new Dictionary<bool, string> { { true, "男" }, { false, "女" } };
                case DataFormatType.Logical: return new Dictionary<bool, string> { { true, "真" }, { false, "假" } };
                case DataFormatType.Logical2: return new Dictionary<bool, string> { { true, "TRUE" }, { false, "FALSE" } };
                case DataFormatType.SwitchButton:
                case DataFormatType.OnOffButton: return new Dictionary<bool, string> { { true, "开" }, { false, "关" } };
                case DataFormatType.Check:
                case DataFormatType.CheckBox:
                // An unchecked box shows nothing because false maps to an empty text.
                case DataFormatType.Checkbox: return new Dictionary<bool, string> { { true, "√" }, { false, string.Empty } };
                // Boolean lands here along with every type not listed above, including
                // non-check-mark types, and gets the English "True" and "False".
                default: return new Dictionary<bool, string> { { true, "True" }, { false, "False" } };
            }
        }

        /// <summary>
        /// All eight stored properties take part. Strings are compared by value, and null differs
        /// from empty, so a list of null and a list of "" are not equal.
        /// </summary>
        public bool Equals(DataFormat other)
        {
            return FormatType == other.FormatType && DecimalLength == other.DecimalLength && ZeroFormat == other.ZeroFormat
                && ComboList == other.ComboList && IgnoreComboList == other.IgnoreComboList && MultiComboList == other.MultiComboList
                && LedgerCollectFormula == other.LedgerCollectFormula && IsAllowEditOnExistFormula == other.IsAllowEditOnExistFormula;
        }

        public override bool Equals(object obj)
        {
            // A null argument or any other type gives false. A DataFormat? that has a value boxes
            // as a plain DataFormat, so it can compare equal.
            return obj is DataFormat && Equals((DataFormat)obj);
        }

        public override int GetHashCode()
        {
            // Only the type, the decimals and the list feed the hash; null and empty lists hash
            // alike. Formats equal under Equals always agree on these three values, so they always
            // get equal hashes.
            return ((int)FormatType * 31 + DecimalLength) * 31 + (ComboList ?? string.Empty).GetHashCode();
        }
    }
}
