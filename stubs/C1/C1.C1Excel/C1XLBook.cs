// Stands in for ComponentOne's C1.C1Excel.C1XLBook: a workbook of sheets that Save writes as an
// .xlsx file through the Open XML SDK (DocumentFormat.OpenXml), with values, formulas, styles,
// merged ranges, row heights, column widths and page headers and footers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = System.Drawing.Color;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;

namespace C1.C1Excel
{
    public class C1XLBook
    {
        public C1XLBook()
        {
            Sheets = new XLSheetCollection();
            Sheets.Add();
        }

        public XLSheetCollection Sheets { get; }

        /// <summary>Screen pixels (96 a inch) to twips (1440 an inch).</summary>
        public static int PixelsToTwips(double pixels)
        {
            return (int)Math.Round(pixels * 15);
        }

        /// <summary>
        /// The format argument is ignored in this stub: the book is always written as an Open XML
        /// .xlsx package, whereas ComponentOne's Save writes the format it is given, such as the
        /// older binary .xls.
        /// </summary>
        public void Save(string fileName, FileFormat format)
        {
            var styles = new StyleTable();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart bookPart = doc.AddWorkbookPart();
                var sheets = new Sheets();
                uint id = 1;
                foreach (XLSheet sheet in Sheets.All)
                {
                    WorksheetPart part = bookPart.AddNewPart<WorksheetPart>();
                    part.Worksheet = BuildWorksheet(sheet, styles);
                    sheets.Append(new Sheet { Name = sheet.Name, SheetId = id++, Id = bookPart.GetIdOfPart(part) });
                }
                bookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = styles.Build();
                // Excel works the formulas out when it opens the file, as no results are written.
                bookPart.Workbook = new Workbook(sheets, new CalculationProperties { CalculationId = 0, FullCalculationOnLoad = true });
                bookPart.Workbook.Save();
            }
        }

        private static Worksheet BuildWorksheet(XLSheet sheet, StyleTable styles)
        {
            var ws = new Worksheet();
            var columns = new Columns();
            for (int c = 0; c < sheet.Columns.Count; c++)
            {
                XLColumn col = sheet.Columns[c];
                if (col.Width < 0 && col.Visible)
                    continue;
                // Excel's width counts characters of 7 pixels, with 5 pixels of padding.
                double pixels = Math.Max(0, col.Width) / 15.0;
                double width = col.Width < 0 ? 8.43 : Math.Max(0, Math.Truncate((pixels - 5) / 7 * 100 + 0.5) / 100);
                columns.Append(new Column { Min = (uint)c + 1, Max = (uint)c + 1, Width = width, CustomWidth = true, Hidden = !col.Visible || col.Width == 0 });
            }
            if (columns.HasChildren)
                ws.Append(columns);

            var data = new SheetData();
            var rows = new SortedDictionary<int, Row>();
            for (int r = 0; r < sheet.Rows.Count; r++)
                if (sheet.Rows[r].Height >= 0)
                    rows[r] = NewRow(sheet, r);
            foreach (var entry in sheet.Cells)
            {
                int r = (int)(entry.Key >> 20), c = (int)(entry.Key & 0xFFFFF);
                Row row;
                if (!rows.TryGetValue(r, out row))
                    rows[r] = row = NewRow(sheet, r);
                row.Append(BuildCell(entry.Value, r, c, styles));
            }
            foreach (Row row in rows.Values)
                data.Append(row);
            ws.Append(data);

            var merges = sheet.MergedCells.Where(m => m.RowTo > m.RowFrom || m.ColumnTo > m.ColumnFrom).ToList();
            if (merges.Count > 0)
                ws.Append(new MergeCells(merges.Select(m => new MergeCell { Reference = Reference(m.RowFrom, m.ColumnFrom) + ":" + Reference(m.RowTo, m.ColumnTo) })));

            if (!string.IsNullOrEmpty(sheet.PrintSettings.Header) || !string.IsNullOrEmpty(sheet.PrintSettings.Footer))
            {
                var hf = new HeaderFooter();
                if (!string.IsNullOrEmpty(sheet.PrintSettings.Header))
                    hf.Append(new OddHeader(sheet.PrintSettings.Header));
                if (!string.IsNullOrEmpty(sheet.PrintSettings.Footer))
                    hf.Append(new OddFooter(sheet.PrintSettings.Footer));
                ws.Append(new PageMargins { Left = 0.7, Right = 0.7, Top = 0.75, Bottom = 0.75, Header = 0.3, Footer = 0.3 });
                ws.Append(hf);
            }
            return ws;
        }

        private static Row NewRow(XLSheet sheet, int r)
        {
            var row = new Row { RowIndex = (uint)r + 1 };
            int height = sheet.Rows[r].Height;
            if (height >= 0)
            {
                row.Height = height / 20.0;
                row.CustomHeight = true;
            }
            return row;
        }

        private static Cell BuildCell(XLCell xc, int r, int c, StyleTable styles)
        {
            var cell = new Cell { CellReference = Reference(r, c) };
            object value = xc.Value;
            uint style = styles.IndexOf(xc.Style, value is DateTime);
            if (style > 0)
                cell.StyleIndex = style;
            if (!string.IsNullOrEmpty(xc.Formula))
            {
                cell.CellFormula = new CellFormula(xc.Formula.TrimStart('='));
                return cell;
            }
            if (value == null || value == DBNull.Value)
                return cell;
            if (value is bool)
            {
                cell.DataType = CellValues.Boolean;
                cell.CellValue = new CellValue((bool)value ? "1" : "0");
            }
            else if (value is DateTime)
                cell.CellValue = new CellValue(((DateTime)value).ToOADate().ToString("R", CultureInfo.InvariantCulture));
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal)
                cell.CellValue = new CellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            else
            {
                cell.DataType = CellValues.InlineString;
                cell.InlineString = new InlineString(new Text(value.ToString()) { Space = SpaceProcessingModeValues.Preserve });
            }
            return cell;
        }

        /// <summary>A1-style reference of a row and column counted from 0.</summary>
        private static string Reference(int row, int col)
        {
            string letters = string.Empty;
            for (int n = col + 1; n > 0; n = (n - 1) / 26)
                letters = (char)('A' + (n - 1) % 26) + letters;
            return letters + (row + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The distinct cell formats of a book, with the fonts, fills, borders and number formats they use.</summary>
        private class StyleTable
        {
            private readonly List<string> _fonts = new List<string>();
            private readonly List<string> _fills = new List<string>();
            private readonly List<string> _borders = new List<string>();
            private readonly List<string> _numFmts = new List<string>();
            private readonly List<string> _formats = new List<string>();
            private readonly Stylesheet _sheet = new Stylesheet(
                new NumberingFormats(),
                new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" })),
                new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }), new Fill(new PatternFill { PatternType = PatternValues.Gray125 })),
                new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())),
                new CellStyleFormats(new CellFormat()),
                new CellFormats(new CellFormat()));

            private static uint Find(List<string> keys, string key, OpenXmlElement list, Func<OpenXmlElement> make, uint first)
            {
                int i = keys.IndexOf(key);
                if (i < 0)
                {
                    keys.Add(key);
                    list.Append(make());
                    i = keys.Count - 1;
                }
                return first + (uint)i;
            }

            /// <summary>The index of the cell format of a style; 0 (the default) for none.</summary>
            public uint IndexOf(XLStyle s, bool isDate)
            {
                if (s == null)
                    return isDate ? Format(0, 0, 0, 22, null) : 0;
                uint font = 0, fill = 0, border = 0, numFmt = 0;
                if (s.Font != null || !s.ForeColor.IsEmpty)
                {
                    System.Drawing.Font f = s.Font;
                    string key = f == null ? "" : (f.OriginalFontName ?? f.Name) + "|" + f.SizeInPoints + "|" + (int)f.Style;
                    key += "|" + (s.ForeColor.IsEmpty ? "" : Argb(s.ForeColor));
                    font = Find(_fonts, key, _sheet.Fonts, () => MakeFont(f, s.ForeColor), 1);
                }
                if (!s.BackColor.IsEmpty && s.BackColor.A > 0)
                    fill = Find(_fills, Argb(s.BackColor), _sheet.Fills, () => new Fill(new PatternFill(new ForegroundColor { Rgb = Argb(s.BackColor) }) { PatternType = PatternValues.Solid }), 2);
                if (s.BorderLeft != XLLineStyleEnum.None || s.BorderRight != XLLineStyleEnum.None || s.BorderTop != XLLineStyleEnum.None || s.BorderBottom != XLLineStyleEnum.None)
                    border = Find(_borders, s.BorderLeft + "|" + s.BorderRight + "|" + s.BorderTop + "|" + s.BorderBottom, _sheet.Borders, () => new Border(
                        Side(new LeftBorder(), s.BorderLeft), Side(new RightBorder(), s.BorderRight), Side(new TopBorder(), s.BorderTop), Side(new BottomBorder(), s.BorderBottom), new DiagonalBorder()), 1);
                if (!string.IsNullOrEmpty(s.Format) && s.Format != "General")
                    numFmt = Find(_numFmts, s.Format, _sheet.NumberingFormats, () => new NumberingFormat { NumberFormatId = 164 + (uint)_numFmts.Count - 1, FormatCode = s.Format }, 164);
                else if (isDate)
                    numFmt = 22;
                return Format(font, fill, border, numFmt, s);
            }

            private uint Format(uint font, uint fill, uint border, uint numFmt, XLStyle s)
            {
                string key = font + "|" + fill + "|" + border + "|" + numFmt + "|" + (s == null ? "" : s.AlignHorz + "|" + s.AlignVert + "|" + s.Indent);
                return Find(_formats, key, _sheet.CellFormats, () =>
                {
                    var cf = new CellFormat { FontId = font, FillId = fill, BorderId = border, NumberFormatId = numFmt, FormatId = 0 };
                    cf.ApplyFont = font > 0;
                    cf.ApplyFill = fill > 0;
                    cf.ApplyBorder = border > 0;
                    cf.ApplyNumberFormat = numFmt > 0;
                    if (s != null)
                    {
                        cf.Alignment = new Alignment { Horizontal = Horizontal(s.AlignHorz), Vertical = Vertical(s.AlignVert) };
                        // Excel takes an indent only beside a left or right alignment.
                        if (s.Indent > 0 && (s.AlignHorz == XLAlignHorzEnum.Left || s.AlignHorz == XLAlignHorzEnum.Right))
                            cf.Alignment.Indent = (uint)s.Indent;
                        cf.ApplyAlignment = true;
                    }
                    return cf;
                }, 1);
            }

            private static Font MakeFont(System.Drawing.Font f, Color color)
            {
                var font = new Font();
                if (f != null)
                {
                    if (f.Bold) font.Append(new Bold());
                    if (f.Italic) font.Append(new Italic());
                    if (f.Strikeout) font.Append(new Strike());
                    if (f.Underline) font.Append(new Underline());
                    font.Append(new FontSize { Val = f.SizeInPoints });
                }
                if (!color.IsEmpty)
                    font.Append(new DocumentFormat.OpenXml.Spreadsheet.Color { Rgb = Argb(color) });
                if (f != null)
                    font.Append(new FontName { Val = f.OriginalFontName ?? f.Name });
                return font;
            }

            private static T Side<T>(T side, XLLineStyleEnum line) where T : BorderPropertiesType
            {
                if (line == XLLineStyleEnum.None)
                    return side;
                side.Style = line == XLLineStyleEnum.Hair ? BorderStyleValues.Hair
                    : line == XLLineStyleEnum.Medium ? BorderStyleValues.Medium
                    : line == XLLineStyleEnum.Thick ? BorderStyleValues.Thick
                    : line == XLLineStyleEnum.Dotted ? BorderStyleValues.Dotted
                    : line == XLLineStyleEnum.Dashed ? BorderStyleValues.Dashed
                    : line == XLLineStyleEnum.Double ? BorderStyleValues.Double
                    : BorderStyleValues.Thin;
                side.Append(new DocumentFormat.OpenXml.Spreadsheet.Color { Rgb = "FF000000" });
                return side;
            }

            private static HorizontalAlignmentValues Horizontal(XLAlignHorzEnum a)
            {
                switch (a)
                {
                    case XLAlignHorzEnum.Left: return HorizontalAlignmentValues.Left;
                    case XLAlignHorzEnum.Center: return HorizontalAlignmentValues.Center;
                    case XLAlignHorzEnum.Right: return HorizontalAlignmentValues.Right;
                    case XLAlignHorzEnum.Fill: return HorizontalAlignmentValues.Fill;
                    case XLAlignHorzEnum.Justify: return HorizontalAlignmentValues.Justify;
                    default: return HorizontalAlignmentValues.General;
                }
            }

            private static VerticalAlignmentValues Vertical(XLAlignVertEnum a)
            {
                switch (a)
                {
                    case XLAlignVertEnum.Top: return VerticalAlignmentValues.Top;
                    case XLAlignVertEnum.Center: return VerticalAlignmentValues.Center;
                    case XLAlignVertEnum.Justify: return VerticalAlignmentValues.Justify;
                    default: return VerticalAlignmentValues.Bottom;
                }
            }

            private static string Argb(Color c)
            {
                return c.A.ToString("X2") + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
            }

            public Stylesheet Build()
            {
                if (!_sheet.NumberingFormats.HasChildren)
                    _sheet.NumberingFormats.Remove();
                return _sheet;
            }
        }
    }
}
