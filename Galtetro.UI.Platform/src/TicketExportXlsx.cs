/*
 * Builds an Excel workbook from a ticket's view-model, writing title rows, the data grid and
 * footer rows one after another down a sheet, with cell styles, number formats, merges and
 * translated formulas. The shared counter _nextOutputRowIndex is the next free sheet row.
 * GenerateTitleOrFooter and the data pass in Generate(sheet) each write at it and then advance it,
 * so Generate must run title, data and footer in that order. Ticket and VM must be set before
 * Generate. Save then writes the whole workbook. BatchExportToFile repeats this for many records,
 * one sheet each, resetting the counter per sheet.
 */
using C1.C1Excel;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Galtetro.UI.Platform
{
    public class TicketExportXlsx
    {
        /// <summary>
        /// Workbook shared by every Generate call; Generate() writes its first sheet, while batch
        /// export reuses or appends sheets by index.
        /// </summary>
        private readonly C1XLBook _xl;
        /// <summary>
        /// Supplies every cell, row height, border and merge written by Generate, and the row
        /// conversions used when translating formulas.
        /// </summary>
        public TicketInputTableVM VM { get; set; }
        /// <summary>
        /// Supplies the column count, widths, hidden flags, kind and DataRowStart; title and footer
        /// column groups are spread over Ticket.Columns.Count sheet columns.
        /// </summary>
        public TicketTable Ticket { get; set; }

        /// <summary>
        /// 是否生成水印
        /// </summary>
        public PageSetupWaterMark WaterMarkPageSetup { get; set; }

        public TicketExportXlsx()
        {
            _xl = new C1XLBook();
        }

        #region Title And Footer

        /// <summary>
        /// Bool, DateYearMonth and string values are written as their display text. A TimeSpan
        /// becomes TotalDays, a fraction of a day as Excel times are, so 12 hours gives 0.5. Any
        /// other value is passed through unchanged.
        /// </summary>
        private object ConvertCellValue(TicketInputCellVM cell)
        {
            var value = cell.Value;
            if (value is bool)
                return cell.GetDisplayValue();
            else if (value is TimeSpan)
            {
                var ts = (TimeSpan)value;
                return ts.TotalDays;
            }
            else if (value is DTO.DateYearMonth)
            {
                var ts = (DTO.DateYearMonth)value;
                return cell.GetDisplayValue();
            }
            else if (value is string)
                return cell.GetDisplayValue();
            else
                return cell.Value;
        }

        /// <summary>
        /// Next free 0-based sheet row. It is advanced by the title row count, then the data row
        /// count, then the footer row count, and reset to 0 only by batch export.
        /// </summary>
        int _nextOutputRowIndex = 0;

        /// <summary>
        /// Writes a title or footer block starting at _nextOutputRowIndex. The setting has fewer or
        /// equal column groups than the ticket has columns, so each group is mapped onto a span of
        /// sheet columns.
        /// </summary>
        protected void GenerateTitleOrFooter(XLSheet sheet, TicketInputTitleFooterVM setting)
        {
            // An empty block writes nothing and leaves the row counter where it is.
            if (setting.Rows.Count == 0)
                return;

            var osRowCount = setting.Rows.Count;
            var vmColGroupCount = setting.Columns.Count;

            // 计算横坐标映射关系
            int[] osColIdxMap = new int[vmColGroupCount + 1];
            if (vmColGroupCount < Ticket.Columns.Count)
            {
                int div = Math.DivRem(Ticket.Columns.Count, vmColGroupCount, out int rem);
                int sum = 0;
                for (int j = 0; j <= vmColGroupCount; j++)
                {
                    osColIdxMap[j] = sum;
                    sum += div;
                    if (rem > 0)
                    {
                        sum += 1;
                        rem -= 1;
                    }
                }
            }
            else
            {
                // With at least as many groups as columns, each group maps to one sheet column and
                // every span has width one.
                for (int j = 0; j <= vmColGroupCount; j++)
                {
                    osColIdxMap[j] = j;
                }
            }

            int osStart = _nextOutputRowIndex;

            // Run title
            for (int i = 0; i < osRowCount; i++)
            {
                var row = sheet.Rows[osStart + i];
                // Heights are stored in pixels and converted to twips for the sheet.
                row.Height = C1.C1Excel.C1XLBook.PixelsToTwips((double)setting.GetRowHeight(i));
                for (int k_vm = 0; k_vm < vmColGroupCount; k_vm++)
                {
                    // 注意传入i, rowIndex
                    var cell = sheet[osStart + i, osColIdxMap[k_vm]];
                    var cellSetting = setting.GetCellVM(i, k_vm);

                    XLStyle style = new XLStyle(_xl);
                    style.Font = cellSetting.Font;
                    style.BackColor = cellSetting.BackColor;
                    style.ForeColor = cellSetting.ForeColor;
                    style.AlignHorz = C1XLBookEx.ToAlignHorz(cellSetting.Align);
                    style.AlignVert = C1XLBookEx.ToAlignVert(cellSetting.Align);
                    style.Indent = C1XLBookEx.PixelToIndent(cellSetting.Indent);
                    // Top and bottom borders come from GetTop(true) and GetBottom(true), while
                    // left and right are read straight from the cell.
                    var t1 = cellSetting.GetTop(true);
                    var t2 = cellSetting.GetBottom(true);
                    style.BorderTop = C1XLBookEx.ToLineStyle(t1.Width);
                    style.BorderRight = C1XLBookEx.ToLineStyle(cellSetting.Right.Width);
                    style.BorderBottom = C1XLBookEx.ToLineStyle(t2.Width);
                    style.BorderLeft = C1XLBookEx.ToLineStyle(cellSetting.Left.Width);

                    // The number format goes into the style before SetValue, so the value and its
                    // format are written together.
                    UpdateCellFormat(cellSetting, style);

                    cell.SetValue(ConvertCellValue(cellSetting), style);

                    // A field cell with no resolved Column overwrites the converted value with
                    // placeholder text.
                    if (cellSetting.IsField && cellSetting.Column == null)
                    {
                        cell.Value = "(无效列引用)";
                    }

                    // Cells holding a manually entered value keep that value; only the others
                    // receive a formula.
                    if (cellSetting.IsFormula && !cellSetting.IsExistManualInputValue)
                    {
                        // Any failure while translating the formula is swallowed, and the cell
                        // keeps the value written above.
                        try
                        {
                            var evaluator = new FormulaEvaluator(cellSetting.Formula);
                            string excelFm;
                            // Mixed tickets translate through the VM's own column-setting and
                            // fixed-row callbacks. Other kinds get a data start of
                            // Ticket.DataRowStart plus the title row count.
                            if (Ticket.Kind == TicketKind.混合表)
                            {
                                excelFm = evaluator.TicketExportExcel_MixTicket(osRowCount,
                                VM.GetMixTicketTicketColumnSetting,
                                VM.ConvertFixedRowIndexToVMRowIndex_MixTicket);
                            }
                            else
                            {

                                excelFm = evaluator.TicketExportExcel(osRowCount,
                                Ticket.DataRowStart + VM.Title.Rows.Count,
                                VM.DataRowsCount,
                                VM.ConvertTicketDesignRowIndexToVMRowIndex);
                            }

                            // The translator returns the expression without the leading equals
                            // sign.
                            cell.Formula = "=" + excelFm;
                        }
                        catch { }
                    }

                    // The remaining columns of the group's span get the same style so background
                    // and borders cover the whole span, but only the first column holds the value.
                    for (int k_os = osColIdxMap[k_vm] + 1; k_os < osColIdxMap[k_vm + 1]; k_os++)
                    {
                        var cell2 = sheet[osStart + i, k_os];
                        cell2.Style = style;
                    }
                }
            }

            // Spans only have more than one column here, so this is the only case where per-row
            // group merges are added.
            if (vmColGroupCount < Ticket.Columns.Count)
            {
                // Horizontal Merge
                for (int i = 0; i < osRowCount; i++)
                {
                    for (int k_vm = 0; k_vm < vmColGroupCount; k_vm++)
                    {
                        CustomMerge(sheet, osStart + i, osColIdxMap[k_vm],
                            osStart + i, osColIdxMap[k_vm + 1] - 1);
                    }
                }
            }

            // Merge
            foreach (var MTktMergeCell in setting.Merges)
            {
                CustomMerge(sheet, osStart + MTktMergeCell.TopRow, osColIdxMap[MTktMergeCell.LeftColumn],
                    osStart + MTktMergeCell.BottomRow, osColIdxMap[MTktMergeCell.RightColumn + 1] - 1);
            }

            // Moves the counter past this block so the next block starts below it.
            _nextOutputRowIndex += osRowCount;
        }

        /// <summary>
        /// Any exception from adding the range is swallowed, so a range the library rejects is
        /// skipped and the export continues. XLCellRange takes the rows first and then the columns.
        /// </summary>
        private void CustomMerge(XLSheet sheet, int r1, int c1, int r2, int c2)
        {
            // 考虑到vm第7行的第10列是被从第2行的第9列开始到第40列横向合并的，导出到excel时报错
            try
            {
                var rang = new C1.C1Excel.XLCellRange(r1, r2, c1, c2);
                sheet.MergedCells.Add(rang);
            }
            catch
            {

            }
        }

        #endregion

        #region Helper

        /// <summary>
        /// The column style's Format takes precedence when the cell has a Column with a Style and
        /// that Format is set. Otherwise the cell's own DataFormat is used. With no format at all,
        /// the style's format is left untouched.
        /// </summary>
        private void UpdateCellFormat(TicketInputCellVM cellSetting, XLStyle target)
        {
            DataFormat? dataFormat = (cellSetting.Column != null && cellSetting.Column.Style != null) ?
                (cellSetting.Column.Style.Format.HasValue ?
                cellSetting.Column.Style.Format : cellSetting.DataFormat) :
                cellSetting.DataFormat;
            if (!dataFormat.HasValue)
                return;

            try
            {
                var formatString = dataFormat.Value.GetFormatString();
                // A trailing dot is dropped before conversion, so "#,##0." becomes "#,##0";
                // FormatDotNetToXL then turns the .NET pattern into an Excel one.
                if (formatString.EndsWith("."))
                    formatString = formatString.Substring(0, formatString.Length - 1);

                target.Format = C1.C1Excel.XLStyle.FormatDotNetToXL(formatString);
            }
            catch (ArgumentOutOfRangeException)
            {
                // System.ArgumentOutOfRangeException: 日期和时间格式字符串的格式无效。
            }
        }

        /// <summary>
        /// 获取带水印页眉或页脚的单个分区的打印设置
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private string GetWaterMarkHeaderOrFooterSectionPrintSetting(PageSetupWaterMark.WaterMarkSetting setting, string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var str = new StringBuilder();

            var fontName = "微软雅黑";
            var fontSize = "12";
            if (!string.IsNullOrWhiteSpace(setting.FontName))
            {
                fontName = setting.FontName;
            }
            if (setting.Height > 0d)
            {
                fontSize = setting.Height.ToString();
            }
            str.Append($"&\"{ fontName}\"");
            str.Append($"&{ fontSize }");
            str.Append(text);

            return str.ToString();
        }

        /// <summary>
        /// 水印表头
        /// </summary>
        /// <returns></returns>
        private string CreateHeader()
        {
            var str = new StringBuilder();
            // 添加水印页眉打印设置文字
            if (WaterMarkPageSetup != null && WaterMarkPageSetup.Header != null)
            {
                var header = WaterMarkPageSetup.Header;
                str.Append("&L");
                str.Append(GetWaterMarkHeaderOrFooterSectionPrintSetting(header, header.LeftText));
                str.Append("&C");
                str.Append(GetWaterMarkHeaderOrFooterSectionPrintSetting(header, header.CenterText));
                str.Append("&R");
                str.Append(GetWaterMarkHeaderOrFooterSectionPrintSetting(header, header.RightText));
                return str.ToString();
            }
            else
                return str.ToString();
        }

        /// <summary>
        /// 水印表尾
        /// </summary>
        /// <returns></returns>
        private string CreateFooter()
        {
            var str = new StringBuilder();
            // 添加水印页脚打印设置文字
            if (WaterMarkPageSetup != null && WaterMarkPageSetup.Footer != null)
            {
                var footer = WaterMarkPageSetup.Footer;
                str.Append("&L");
                str.Append(GetWaterMarkHeaderOrFooterSectionPrintSetting(footer, footer.LeftText));
                str.Append("&C");
                str.Append(GetWaterMarkHeaderOrFooterSectionPrintSetting(footer, footer.CenterText));
                str.Append("&R");
                str.Append(GetWaterMarkHeaderOrFooterSectionPrintSetting(footer, footer.RightText));
                return str.ToString();
            }
            else
                return str.ToString();

        }
        #endregion

        /// <summary>
        /// 生成单表
        /// </summary>
        public void Generate()
        {
            Generate(_xl.Sheets[0]);
        }

        /// <summary>
        /// Sets the print header and footer, then writes the title, column widths, data cells, data
        /// merges and footer in that order.
        /// </summary>
        public void Generate(XLSheet sheet)
        {
            sheet.PrintSettings.Header = CreateHeader();
            sheet.PrintSettings.Footer = CreateFooter();
            GenerateTitleOrFooter(sheet, VM.Title);

            int osRowCount = VM.GetRowsCount();

            // Both values start at the first row below the title. outputRowsCount is what the
            // formula translator receives as its first argument.
            int firstOutputRow = _nextOutputRowIndex;
            int outputRowsCount = _nextOutputRowIndex;

            // Only ticket columns are sized. Hidden columns get width 0 and are also marked
            // invisible.
            for (int k = 0; k < Ticket.Columns.Count; k++)
            {
                var isColVisiable = !Ticket.Columns[k].IsHiddenColumn;
                int colW = isColVisiable ? Ticket.Columns[k].Width : 0;
                sheet.Columns[k].Width = C1.C1Excel.C1XLBook.PixelsToTwips(colW);
                if (!isColVisiable)
                {
                    sheet.Columns[k].Visible = false;
                }
            }

            // Shifts VM row indices by firstOutputRow so formula references land on the right
            // sheet rows. With 3 title rows, VM row 5 becomes sheet row 8.
            var converter = new ConvertTickeAddressToExcelAddress(VM, firstOutputRow);

            for (int i = 0; i < osRowCount; i++)
            {
                var row = sheet.Rows[firstOutputRow + i];
                row.Height = C1.C1Excel.C1XLBook.PixelsToTwips((double)VM.GetRowHeight(i));
                for (int k = 0; k < Ticket.Columns.Count; k++)
                {
                    bool isColVisiable = !Ticket.Columns[k].IsHiddenColumn;

                    var cell = sheet[firstOutputRow + i, k];
                    var cellSetting = VM.GetCellVM(i, k);

                    XLStyle style = new XLStyle(_xl);
                    style.Font = cellSetting.Font;
                    style.BackColor = cellSetting.BackColor;
                    style.ForeColor = cellSetting.ForeColor;
                    style.AlignHorz = C1XLBookEx.ToAlignHorz(cellSetting.Align);
                    style.AlignVert = C1XLBookEx.ToAlignVert(cellSetting.Align);
                    style.Indent = C1XLBookEx.PixelToIndent(cellSetting.Indent);

                    // Unlike title and footer cells, top and bottom borders are resolved through
                    // the VM using the cell's row and column.
                    var t1 = VM.GetCellTopBorder(cellSetting, i, k);
                    var t2 = VM.GetCellBottomBorder(cellSetting, i, k);
                    style.BorderTop = C1XLBookEx.ToLineStyle(t1.Width);
                    style.BorderRight = C1XLBookEx.ToLineStyle(cellSetting.Right.Width);
                    style.BorderBottom = C1XLBookEx.ToLineStyle(t2.Width);
                    style.BorderLeft = C1XLBookEx.ToLineStyle(cellSetting.Left.Width);



                    UpdateCellFormat(cellSetting, style);


                    // 导出Excel的隐藏列不再导出值
                    if (isColVisiable)
                    {
                        cell.SetValue(ConvertCellValue(cellSetting), style);
                    }
                    else
                    {
                        cell.Style = style;
                    }

                    if (cellSetting.IsField && cellSetting.Column == null)
                    {
                        if (isColVisiable)
                        {
                            cell.Value = "(无效列引用)";
                        }
                    }

                    // 当混合表格项目中有公式单元格，而且混合表格的主数据的改变自动调用公式计算时，公式单元格会变成一个手动输入的值；
                    // 此时导出Excel就不该导出公式了，
                    // 加上 “ && cellSetting.IsExistManualInputValue==false ” 避免该问题；
                    // 而 IsFormulaFromTicket==true 时，则直接按原本的公式导出；
                    if (cellSetting.IsFormula && ((cellSetting.IsFormulaFromTicket == false && cellSetting.IsExistManualInputValue == false) || (cellSetting.IsFormulaFromTicket == true)))
                    {
                        if (isColVisiable)
                        {
                            try
                            {
                                var evaluator = new FormulaEvaluator(cellSetting.Formula);
                                string excelFm;
                                if (Ticket.Kind == TicketKind.混合表)
                                {
                                    excelFm = evaluator.TicketExportExcel_MixTicket(outputRowsCount,
                                    converter.GetMixTicketTicketColumnSetting,
                                    converter.ConvertFixedRowIndexToVMRowIndex_MixTicket);
                                }
                                else
                                {
                                    // The data start is offset by the title height, and row
                                    // callbacks go through the converter, not the VM directly.
                                    excelFm = evaluator.TicketExportExcel(outputRowsCount,
                                    firstOutputRow + Ticket.DataRowStart,
                                    VM.DataRowsCount,
                                    converter.ConvertTicketDesignRowIndexToVMRowIndex);
                                }

                                cell.Formula = "=" + excelFm;
                            }
                            catch { }
                        }
                    }
                }
            }

            // 合并
            foreach (var TktMergeCell in VM.Merges)
            {
                sheet.MergedCells.Add(
                  new C1.C1Excel.XLCellRange(
                       firstOutputRow + TktMergeCell.TopRow,
                       firstOutputRow + TktMergeCell.BottomRow,
                       TktMergeCell.LeftColumn,
                       TktMergeCell.RightColumn));
            }

            // The footer is placed directly below the last data row.
            _nextOutputRowIndex += osRowCount;

            GenerateTitleOrFooter(sheet, VM.Footer);
        }

        /// <summary>
        /// Saves the whole workbook in Open XML format.
        /// </summary>
        public void Save(string filename)
        {
            _xl.Save(filename, FileFormat.OpenXml);
        }

        /// <summary>
        /// 批量导出表单
        /// </summary>
        /// <param name="fileFullPath"></param>
        /// <param name="ticketRecordsList">Item1=TicketTable,Item2=TicketRecord,Item3=fileName</param>
        public void BatchExportToFile(string fileFullPath, List<Tuple<TicketTable, TicketRecord, string>> ticketRecordsList)
        {
            WaterMarkPageSetup = null;
            for (int i = 0; i < ticketRecordsList.Count; i++)
            {
                try
                {
                    var item = ticketRecordsList[i];
                    _nextOutputRowIndex = 0;
                    Ticket = item.Item1;
                    VM = new TicketInputTableVM(item.Item1, item.Item2);
                    VM.CalculateTicket(false);
                    XLSheet sheet = null;
                    // Sheets that already exist are reused by index; past the last one, a new
                    // sheet is appended.
                    if (i >= _xl.Sheets.Count)
                    {
                        sheet = _xl.Sheets.Add();
                    }
                    sheet = _xl.Sheets[i];
                    sheet.Name = standardSheetName(item.Item3);
                    Generate(sheet);
                }
                catch (Exception ex)
                {
                    LogWriter.Log(ex, "批量导出表单时发生了未预期的异常");
                }
            }

            Save(fileFullPath);
        }

        /// <summary>
        /// Removes invalid file-name characters and the "、" mark, cuts the name to 30 characters,
        /// and then makes it unique within the workbook.
        /// </summary>
        private string standardSheetName(string fileName)
        {
            // 替换掉Excel不支持的字符以避免异常:Microsoft.Experimental.IO.PathTooLongException
            foreach (char item in System.IO.Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(item.ToString(), "");
            }
            fileName = fileName.Replace("、", "");

            // 之前遇到特殊字符截断后名字会重复
            if (fileName.Length > 30)
            {
                fileName = fileName.Substring(0, 30);
            }
            return TicketExportXlsx.nonRepetitiveSheetName(_xl, fileName);
        }

        /// <summary>
        /// 为Excel文件生成不重复的sheet名字(必须小于31个字符)
        /// </summary>
        /// <param name="xLBook"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        private static string nonRepetitiveSheetName(C1.C1Excel.C1XLBook xLBook, string sheetName)
        {
            var originalName = sheetName;
            int suffixNumber = 1;
            while (xLBook.Sheets.IndexOf(sheetName) != -1)
            {
                suffixNumber++;
                var suffix = string.Format("({0})", suffixNumber++);
                var baseName = originalName;
                // 如果sheetName + suffix 可能会使得sheetName的长度
                // 超出规定的30个字符的时候：
                // 就先截取sheetName，再添加suffix。
                if (originalName.Length + suffix.Length > 30)
                {
                    int baseLength = 30 - suffix.Length;
                    baseName = originalName.Substring(0, baseLength);
                }
                sheetName = baseName + suffix;
            }
            return sheetName;
        }

        /// <summary>
        /// Wraps the VM's row-index callbacks and adds the sheet row where data begins, so the
        /// formula translator gets sheet rows.
        /// </summary>
        protected class ConvertTickeAddressToExcelAddress
        {
            private TicketInputTableVM _vm = null;
            private int _execlDataStartRowIndex = 0;

            public ConvertTickeAddressToExcelAddress(TicketInputTableVM vm, int excelDataStartIndex)
            {
                _vm = vm;
                _execlDataStartRowIndex = excelDataStartIndex;
            }

            /// <summary>
            /// Item1 passes through unchanged; Item2 and Item3 are shifted by the data start row.
            /// </summary>
            public Tuple<int, int, int> GetMixTicketTicketColumnSetting(int colId)
            {
                var t = _vm.GetMixTicketTicketColumnSetting(colId);
                return Tuple.Create(t.Item1, t.Item2 + _execlDataStartRowIndex, t.Item3 + _execlDataStartRowIndex);
            }

            public int ConvertFixedRowIndexToVMRowIndex_MixTicket(int fixeRowIndex)
            {
                int vmRowIndex = _vm.ConvertFixedRowIndexToVMRowIndex_MixTicket(fixeRowIndex);
                return vmRowIndex + _execlDataStartRowIndex;
            }

            public int ConvertTicketDesignRowIndexToVMRowIndex(int rowIndex)
            {
                int vmRowIndex = _vm.ConvertTicketDesignRowIndexToVMRowIndex(rowIndex);
                return vmRowIndex + _execlDataStartRowIndex;
            }
        }
    }
}
