// Stands in for ComponentOne's C1.C1Excel.XLStyle: the font, colours, alignment, borders and
// number format of cells, and the conversion of .NET format strings to Excel's.
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace C1.C1Excel
{
    public class XLStyle
    {
        /// <summary>
        /// This stub ignores the book it is given, unlike ComponentOne's C1Excel, where the style
        /// is created for that book and belongs to it.
        /// </summary>
        public XLStyle(C1XLBook book)
        {
        }

        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public XLAlignHorzEnum AlignHorz { get; set; }
        public XLAlignVertEnum AlignVert { get; set; } = XLAlignVertEnum.Bottom;
        public int Indent { get; set; }
        public XLLineStyleEnum BorderTop { get; set; }
        public XLLineStyleEnum BorderRight { get; set; }
        public XLLineStyleEnum BorderBottom { get; set; }
        public XLLineStyleEnum BorderLeft { get; set; }

        /// <summary>The Excel number format; null or empty is General.</summary>
        public string Format { get; set; }

        /// <summary>
        /// Turns a .NET format string into Excel's: standard numeric formats (N2, P0 ...) into
        /// patterns, date and time letters into Excel's (M months, H hours, f fractions, tt AM/PM),
        /// and non-ASCII text into quoted literals.
        /// </summary>
        public static string FormatDotNetToXL(string format)
        {
            if (string.IsNullOrEmpty(format))
                return "General";
            Match m = Regex.Match(format, @"^([CDEFGNPcdefgnp])(\d{0,2})$");
            if (m.Success)
                return StandardNumberFormat(char.ToUpperInvariant(m.Groups[1].Value[0]), m.Groups[2].Value);
            bool date = format.IndexOfAny(new[] { '0', '#' }) < 0 && format.IndexOfAny("yMdHhms".ToCharArray()) >= 0;
            var sb = new StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c == '"' || c == '\'')
                {
                    int end = format.IndexOf(c, i + 1);
                    if (end < 0)
                        end = format.Length;
                    sb.Append('"').Append(format, i + 1, end - i - 1).Append('"');
                    i = end;
                }
                else if (c == '\\' && i + 1 < format.Length)
                    sb.Append('\\').Append(format[++i]);
                else if (date && c == 'M')
                    sb.Append('m');
                else if (date && c == 'H')
                    sb.Append('h');
                else if (date && (c == 'f' || c == 'F'))
                    sb.Append('0');
                else if (date && c == 't')
                {
                    while (i + 1 < format.Length && format[i + 1] == 't')
                        i++;
                    sb.Append("AM/PM");
                }
                else if (c > 127)
                {
                    sb.Append('"');
                    for (; i < format.Length && format[i] > 127; i++)
                        sb.Append(format[i]);
                    i--;
                    sb.Append('"');
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private static string StandardNumberFormat(char kind, string digits)
        {
            int n = digits.Length > 0 ? int.Parse(digits, CultureInfo.InvariantCulture) : kind == 'E' ? 6 : kind == 'D' ? 1 : 2;
            string decimals = n > 0 ? "." + new string('0', n) : string.Empty;
            switch (kind)
            {
                case 'N': return "#,##0" + decimals;
                case 'F': return "0" + decimals;
                case 'P': return "#,##0" + decimals + "%";
                case 'E': return "0" + decimals + "E+000";
                case 'D': return new string('0', Math.Max(1, n));
                case 'C': return "\"" + CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol + "\"#,##0" + decimals;
                default: return "General";
            }
        }
    }
}
