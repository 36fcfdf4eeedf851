/*
 * Handles editor commands on the table grid: exporting and removing cell attachments in the
 * current selection, turning selected body rows into the table title or foot, copying columns and
 * routing the paste-as-formula variants, appending rows, and copy and sequence fills. Selection
 * loops work in grid coordinates and subtract the fixed header rows and columns to reach table
 * cells. Both fills gather (cell, value) pairs and apply them as one BatchCellUpdateValueCommand
 * through the table's CommandsManager, then repaint the grid. The Table setter moves the Executed
 * subscription and rebinds the filter context and grid decorator, so the other members always act
 * on the table currently shown.
 */
using C1.Win.C1Command;
using C1.Win.C1SplitContainer;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MessageBox = Galtetro.UI.Controls.MessageBox;
using User = Galtetro.Model.User;
using Project = Galtetro.Model.Project;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// Collects the attachments of every cell in the grid selection into one flat list, then
        /// asks for a target folder and awaits the export; duplicates across cells are kept as
        /// found.
        /// </summary>
        private async void CmdExportAttachment_Click(object sender, ClickEventArgs e)
        {
            // Returns early when no cell in the table has attachments, so the selection is not
            // scanned for nothing.
            if (Table == null || Table.CellPropManager.DicCellAttachments.Count == 0) return;
            List<CellAttachment> cellAttachments = new List<CellAttachment>();

            //遍历选中区域的所有单元格
            var selection = _grid.Selection;
            // Selection bounds include fixed rows; with 2 fixed rows, grid row 2 maps to logical
            // row 0, and fixed-area cells are skipped by IsIndexOutOfRange.
            for (int rowIndex = selection.TopRow; rowIndex <= selection.BottomRow; rowIndex++)
            {
                //行逻辑索引 = 行索引 - 表头固定行数
                int logicalRowIndex = rowIndex - _grid.Rows.Fixed;
                for (int colIndex = selection.LeftCol; colIndex <= selection.RightCol; colIndex++)
                {
                    //列逻辑索引 = 列索引 - 固定列数
                    int logicalColIndex = colIndex - _grid.Cols.Fixed;
                    //检查索引是否为固定区域
                    if (!_grid.IsIndexOutOfRange(rowIndex, colIndex))
                    {
                        //获取选中的单元格
                        var cell = Table[logicalRowIndex, logicalColIndex];
                        //若存在附件，则 添加
                        if (Table.CellPropManager.TryGetAttachments(cell, out CellAttachments cellAttachment))
                        {
                            cellAttachments.AddRange(cellAttachment.Attachments);
                        }
                    }
                }
            }
            // A selection holding no attachments gets a notice instead of an empty folder prompt.
            if (cellAttachments.Count == 0)
            {
                MessageBox.Show(MessageBoxIcon.None, "选中区域内没有任何附件！", MessageBoxButtons.OK, "");
                return;
            }
            // Only the folder dialog and the export sit inside the try; their failures are logged
            // and shown with the full exception text.
            try
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.Description = "请选择保存附件的文件夹位置：";
                // Cancelling the dialog ends the command with nothing written.
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    await ExportAttachmentsToFolder(cellAttachments, folderBrowserDialog.SelectedPath);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
                MessageBox.Show(MessageBoxIcon.Error, "附件导出失败:\r\n" + ex.ToString(), MessageBoxButtons.OK,
                    "错误!");
            }
        }

        private void CmdRemoveAttachment_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {

        }

        /// <summary>
        /// Removes every attachment from each editable cell in the selection; a locked table or a
        /// table with no attachments does nothing.
        /// </summary>
        private void CmdRemoveAttachment_Click(object sender, ClickEventArgs e)
        {
            if (Table == null || Table.CellPropManager.DicCellAttachments.Count == 0) return;
            if (Table.IsLocked) return;
            bool isRemoveSuc = false;
            // The fill-formula check covers the whole table, so it runs once and the result is
            // passed to every CanEditCell call.
            bool existFillFormula = IsTableExistFillFormula();
            //遍历选中区域的所有单元格
            var selection = _grid.Selection;
            for (int rowIndex = selection.TopRow; rowIndex <= selection.BottomRow; rowIndex++)
            {
                //行逻辑索引 = 行索引 - 表头固定行数
                int logicalRowIndex = rowIndex - _grid.Rows.Fixed;
                for (int colIndex = selection.LeftCol; colIndex <= selection.RightCol; colIndex++)
                {
                    //列逻辑索引 = 列索引 - 固定列数
                    int logicalColIndex = colIndex - _grid.Cols.Fixed;
                    //检查索引是否为固定区域
                    if (!_grid.IsIndexOutOfRange(rowIndex, colIndex))
                    {
                        //获取选中的单元格
                        var cell = Table[logicalRowIndex, logicalColIndex];
                        if (CanEditCell(cell, existFillFormula, true))
                        {
                            // Only cells that actually held attachments set isRemoveSuc, so the
                            // grid repaints only when something changed.
                            if (Table.CellPropManager.TryGetAttachments(cell, out CellAttachments cellAttachment))
                            {
                                Table.CellPropManager.RemoveAllAttachment(cell);
                                isRemoveSuc = true;
                            }
                        }
                    }
                }
            }
            if (isRemoveSuc)
            {
                _grid.Invalidate();
            }
        }

        private void CmdAddAttachment_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // Visibility follows the current body column: it must be unlocked and pass
            // CanEditColumn.
            cmdAddAttachment.Visible = !Table.Columns[_grid.BodyCol].IsLocked && CanEditColumn(Table.Columns[_grid.BodyCol]);
        }
        /// <summary>
        /// Wraps the awaited AddAttachment so the command handler does not block the UI thread.
        /// </summary>
        private async void CmdAddAttachment_Click(object sender, ClickEventArgs e)
        {
            await AddAttachment();
        }
        /// <summary>
        /// Checks are ordered: the project creator is always allowed, a non-member never, a
        /// ProjectOwner role always; otherwise row-level read or write limits on the tree node
        /// deny, and the user needs both write and schema-edit permission.
        /// </summary>
        private bool HasRowConvertPermission()
        {
            // Tested before membership, so a creator absent from Users is still allowed.
            if (Program.MainForm.CurrentProject.Creator.Id == User.Current.Id)
            {
                return true;
            }
            if (!Program.MainForm.CurrentProject.Users.Any(kv => kv.Key.Id == User.Current.Id))
            {
                return false;
            }
            // Users is a set of user-role pairs; the role of the first pair matching the current
            // user is used.
            if (Program.MainForm.CurrentProject.Users.First(kv => kv.Key.Id == User.Current.Id).Value == UserRole.ProjectOwner)
            {
                return true;
            }
            if (Table.TreeNode.RowRead || Table.TreeNode.RowWrite)
            {
                return false;
            }
            return Table.TreeNode.Permissions.CanWrite() && Table.TreeNode.Permissions.CanEditSchema();
        }
        /// <summary>
        /// Enables the row-convert menu only with permission, a current body row, an unlocked table
        /// and every row from BodyRow to BodyRowSel editable.
        /// </summary>
        private void MnuRowConvertTo_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!HasRowConvertPermission())
            {
                e.Enabled = false;
                return;
            }
            if (this._grid.BodyRow < 0)
            {
                e.Enabled = false;
                return;
            }
            if (IsTableLocked)
            {
                e.Enabled = false;
                return;
            }
            var start = this._grid.BodyRow;
            var end = this._grid.BodyRowSel;
            // When BodyRowSel is below BodyRow the range is empty and All returns true, so the
            // menu stays enabled.
            if (!Table.Rows.Where(r => r.Index >= start && r.Index <= end).All(r => CanEditRow(r)))
            {
                e.Enabled = false;
                return;
            }
            e.Enabled = true;
        }
        /// <summary>
        /// Joins the display text of every column of each selected row, with no separators, into
        /// the title cell; cells "A","B" then "C","" give "ABC".
        /// </summary>
        private void CmdRowConvertToTitle_Click(object sender, ClickEventArgs e)
        {
            if (!HasRowConvertPermission())
            {
                MessageBox.Show(MessageBoxIcon.None,
                    "因您没有当前表格的【" + Table.TreeNode.GetDontHavePermissionString() + "】权限，因此，无法将选定行次内容转换为表格主标题。",
                    MessageBoxButtons.OK, "");
                return;
            }
            var top = this._grid.BodySelection.TopRow;
            var bottom = this._grid.BodySelection.BottomRow;
            // The row count is inclusive; TopRow 3 and BottomRow 5 is 3 rows, checked against
            // MAX_ROW_CONVERT_NUM.
            if (bottom - top + 1 > MAX_ROW_CONVERT_NUM)
            {
                MessageBox.Show(MessageBoxIcon.None, $"此操作最多选定{MAX_ROW_CONVERT_NUM}行。", MessageBoxButtons.OK, "");
                return;
            }
            var sb = new StringBuilder();
            for (var i = top; i <= bottom; i++)
            {
                for (var j = 0; j < Table.Columns.Count; j++)
                {
                    sb.Append(Table[i, j].GetDisplayValue(true));
                }
            }
            // CopyToTitleCell also sets Value, but the next line replaces it, so only the styling
            // of the top row's first cell survives.
            this.CopyToTitleCell(Table[top, 0], Table.Title.TitleCell);
            Table.Title.TitleCell.Value = sb.ToString();
            Table.TagTitleDirty();
            // The rows are read before RemoveRows runs, then the title editor is refreshed to show
            // the new title.
            RemoveRows();
            TitleEditor.Populate();
        }
        /// <summary>
        /// Appends each selected row as one foot row after the last non-empty foot row, packing
        /// that row's non-blank cells to the left.
        /// </summary>
        private void CmdRowConvertToFoot_Click(object sender, ClickEventArgs e)
        {
            if (!HasRowConvertPermission())
            {
                MessageBox.Show(MessageBoxIcon.None,
                    "因您没有当前表格的【" + Table.TreeNode.GetDontHavePermissionString() + "】权限，因此，无法将选定行次内容转换为表底签名。",
                    MessageBoxButtons.OK, "");
                return;
            }
            var top = this._grid.BodySelection.TopRow;
            var bottom = this._grid.BodySelection.BottomRow;
            var rowCnt = bottom - top + 1;
            if (rowCnt > MAX_ROW_CONVERT_NUM)
            {
                MessageBox.Show(MessageBoxIcon.None, $"此操作最多选定{MAX_ROW_CONVERT_NUM}行。", MessageBoxButtons.OK, "");
                return;
            }
            var lastRow = this.Table.Foot.GetLastNonEmptyRow();
            var insertRow = lastRow + 1;
            for (var i = top; i <= bottom; i++)
            {
                // Foot rows are added on demand once insertRow reaches the current foot row count.
                if (Table.Foot.Rows.Count <= insertRow)
                {
                    Table.Foot.AppendRow();
                }
                var footRow = Table.Foot.Rows[insertRow];
                // Blank cells are dropped, so cells "", "X", "", "Y" land in foot columns 0 and 1.
                var cells = Table.Rows[i].GetCells().Where(c => !string.IsNullOrWhiteSpace(c.GetDisplayValue(true)))
                    .ToList();
                // Extra cells are cut off: 5 non-blank cells with 3 foot columns copy only the
                // first 3.
                var cnt = Math.Min(cells.Count, Table.Foot.Columns.Count);
                for (var j = 0; j < cnt; j++)
                {
                    this.CopyToTitleCell(cells[j], footRow.Cells[j]);
                }
                insertRow++;
            }
            Table.TagFootDirty();
            RemoveRows();
            FootEditor.Populate();
            // Layout is redone because the foot may have gained rows.
            this.DoLayout();
        }
        /// <summary>
        /// Records the selected columns with CopyColumns before Copy puts the cell content on the
        /// clipboard.
        /// </summary>
        private void CmdCopyColumns_Click(object sender, ClickEventArgs e)
        {
            CopyColumns();
            Copy();
        }

        private void CmdCopyColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // Hidden when the license forbids structure changes.
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            // RightCol minus LeftCol of 1 or more means two or more columns are selected, which
            // hides the command.
            if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }
        /// <summary>
        /// Table-list and tree-list paste take every copied column, with the current body column as
        /// the target.
        /// </summary>
        private void CmdPasteTableList_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.Table.Columns[_grid.BodyCol];
            PasteTableList(CopiedColumns, fromColumn);
        }

        private void CmdPasteTableList_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }
        private void CmdPasteTreeList_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.Table.Columns[_grid.BodyCol];
            PasteTreeList(CopiedColumns, fromColumn);
        }

        private void CmdPasteTreeList_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {

        }
        /// <summary>
        /// The single-source pastes read CopiedColumns[0]; CmdAdvancedPaste_CommandStateQuery hides
        /// its command when CopiedColumns is empty.
        /// </summary>
        private void CmdPasteSimpleList_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.CopiedColumns[0];
            var toColumn = this.Table.Columns[_grid.BodyCol];
            PasteSimpleList(fromColumn, toColumn);
        }

        private void CmdPasteSimpleList_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }
        private void CmdPasteSumIf_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.CopiedColumns[0];
            var toColumn = this.Table.Columns[_grid.BodyCol];
            // The title and the formula kind passed here select the SumIf variant of
            // PasteAdvanced.
            PasteAdvanced("粘贴为SumIf（条件汇总）列公式", "SumIf", fromColumn, toColumn);
        }

        private void CmdPasteSumIf_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }
        private void CmdPasteVLookUp_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.CopiedColumns[0];
            var toColumn = this.Table.Columns[_grid.BodyCol];
            // Same path as SumIf, with the VLookUp title and kind.
            PasteAdvanced("粘贴为VLookUp（条件找值）列公式", "VLookUp", fromColumn, toColumn);
        }

        private void CmdPasteVLookUp_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }
        private void CmdPasteFilter_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.CopiedColumns[0];
            var toColumn = this.Table.Columns[_grid.BodyCol];
            PasteFilter(fromColumn, toColumn);
        }

        /// <summary>
        /// Filter paste is offered only when the source column's table has non-empty FilterInfo.
        /// </summary>
        private void CmdPasteFilter_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            var fromColumn = this.CopiedColumns[0];
            if (string.IsNullOrEmpty(fromColumn.Table.FilterInfo))
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }
        private void CmdPasteDistinct_Click(object sender, ClickEventArgs e)
        {
            var fromColumn = this.CopiedColumns[0];
            var toColumn = this.Table.Columns[_grid.BodyCol];
            PasteDistinct(fromColumn, toColumn);
        }

        private void CmdPasteDistinct_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }
        /// <summary>
        /// Shown only for a one-column selection with copied columns that come from the current
        /// project.
        /// </summary>
        private void CmdAdvancedPaste_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            var left = _grid.Selection.LeftCol;
            var right = _grid.Selection.RightCol;
            var width = right - left;
            if (width >= 1)
            {
                e.Visible = false;
                return;
            }
            // The && short-circuits, so CopiedColumns[0] is read only when the list is non-empty.
            e.Visible = CopiedColumns.Count > 0 && CopiedColumns[0].Table.Project.Id == Project.Current.Id;
        }
        /// <summary>
        /// Copies the cell's display text and display styling, not its raw value, so a title or
        /// foot cell looks like the grid cell did.
        /// </summary>
        void CopyToTitleCell(Cell c, TableTitleCell tc)
        {
            tc.Value = c.GetDisplayValue(true);
            tc.Bold = c.DisplayBold;
            tc.Italic = c.DisplayItalic;
            tc.Underline = c.DisplayUnderline;
            tc.FontFamily = c.DisplayFontFamily;
            tc.FontSize = c.DisplayFontSize;
            tc.ForeColor = c.DisplayForeColor;
            tc.BackColor = c.DisplayBackColor;
        }
        public Tuple<Cell, Cell> Clipboard { get; set; }
        Column CopiedColumn { get; set; }
        Cell CopiedHeaderCell { get; set; }
        UserConfig UserConfig
        {
            get
            {
                return UserSet.Config;
            }
        }

        /// <summary>
        /// 鼠标当前悬停的表头
        /// </summary>
        int MouseHeaderCol
        {
            // The setter repaints only on change, so mouse moves within the same header don't
            // redraw the grid.
            get { return _mouseHeaderCol; }
            set
            {
                if (value != _mouseHeaderCol)
                {
                    _mouseHeaderCol = value;
                    _grid.Invalidate();
                }
            }
        }
        public C1SplitContainer View { get; private set; }
        /// <summary>
        /// 不显示批注的内容及状态
        /// </summary>
        public bool IsNotShowComment { get; set; }
        public Table Table
        {
            get
            {
                return _table;
            }
            set
            {
                // The filter context and decorator must follow the new table, or filtering and
                // drawing would still use the old one; so do the values changed in it.
                if (_table != null)
                    _table.CommandsManager.Executed -= Table_CommandsExecuted;
                _table = value;
                _tableFilterContext.Table = value;
                gridDecorator?.SetTable(_table);
                _table.CommandsManager.Executed += Table_CommandsExecuted;
            }
        }
        /// <summary>
        /// 是否显示表间说明
        /// </summary>
        public bool ShowTableNote { get; set; }
        FormulaContext FormulaContext
        {
            get
            {
                return FormulaEditor.Context;
            }
        }
        public FormulaEditor FormulaEditor
        {
            get
            {
                return _owner.FormulaEditor;
            }
        }
        public TableNavGrid TableNavGrid { get; private set; }
        public ValidationEditor ValidationEditor { get; private set; }
        public TableTitleEditor TitleEditor { get; private set; }
        public TableFootEditor FootEditor { get; private set; }
        public AuxEditor AuxEditor { get; private set; }
        public ChartEditor ChartEditor
        {
            get
            {
                return _owner.ChartEditor;
            }
        }
        public LedgerCollectFormulaEditor LedgerCollectFormulaEditor { get; set; }
        public FormControlFormula FormControlFormula { get; }
        public ListDropDown ListDropDown { get; private set; }
        public InputListDropDown InputListDropDown { get; private set; }
        public bool IsTableLocked
        {
            get { return Table.IsLocked; }
        }
        /// <summary>
        /// Appends one row after lock, license and row-limit checks; drawing is suspended so the
        /// append, populate and layout show as one repaint.
        /// </summary>
        public void AppendRow()
        {
            if (IsTableLocked)
                return;
            if (!SoftwareLicenseManager.IsAllowAddTableRows(true))
            {
                return;
            }
            if (SoftwareLicenseManager.IsTableRowsCountOutOfLicenseLimit(this.Table, 1))
            {
                return;
            }
            pnlGrid.SuspendDrawing();
            Table.Rows.Append(1);
            PopulateRows();
            // Cached formula results predate the new row, so the cache is cleared to make formulas
            // evaluate again.
            FormulaEvaluator.ClearCache();
            DoLayout();
            pnlGrid.ResumeDrawing();
        }
        /// <summary>
        /// Asks for a row count above zero, caps it at MAX_ADD_ROWS_ONCE, checks the license limit,
        /// then appends in one grid update.
        /// </summary>
        public void AppendRows()
        {
            int rowCount = 1;
            if (IsTableLocked)
                return;
            if (!SoftwareLicenseManager.IsAllowAddTableRows(true))
            {
                return;
            }
            var result = InputForm.Numeric("追加多行", "请输入行数：", rowCount, CheckIsInputValidInt_BigThanZero);
            // A result with no value ends the command with nothing appended.
            if (result.HasValue)
            {
                rowCount = (int)result.Value;
                if (rowCount > MAX_ADD_ROWS_ONCE)
                {
                    MessageBox.Show(MessageBoxIcon.None, $"一次新增行数不得超过 {MAX_ADD_ROWS_ONCE}", MessageBoxButtons.OK, "");
                    return;
                }
                if (SoftwareLicenseManager.IsTableRowsCountOutOfLicenseLimit(this.Table, rowCount))
                {
                    return;
                }
                // EndUpdate and ClearCache sit in finally, so the grid resumes updating even when
                // Append throws a TableModelException.
                _grid.BeginUpdate();
                try
                {
                    int count = Table.Rows.Count;
                    Table.Rows.Append(rowCount);
                    PopulateRows();
                    DoLayout();
                }
                catch (TableModelException ex)
                {
                    MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, "");
                }
                finally
                {
                    FormulaEvaluator.ClearCache();
                    _grid.EndUpdate();
                }
            }
        }
        /// <summary>
        /// 复制填充
        /// </summary>
        public void CopyFill()
        {
            if (IsTableLocked)
                return;
            if (_grid.BodyRow < 0 || _grid.BodyCol < 0)
                return;
            int row = _grid.BodyRow;
            // Collapsed rows at the top are skipped, so the source value comes from the first
            // visible row.
            for (; row < _grid.BodyRowsCount; row++)
            {
                if (_grid.BodyGetRow(row).Visible)
                {
                    break;
                }
            }
            var existFillFormula = IsTableExistFillFormula();
            var v = Table[row, _grid.BodyCol].Value;
            List<Tuple<Cell, object>> cells = new List<Tuple<Cell, object>>();
            for (int r = row; r <= _grid.BodyRowSel; r++)
            {
                if (_grid.BodyGetRow(r).Visible) // 在折叠状态下, 不对其他行进行影响
                {
                    for (int c = _grid.BodyCol; c <= _grid.BodyColSel; c++)
                    {
                        var cell = Table[r, c];
                        if (CanEditCell(cell, existFillFormula))
                        {
                            try
                            {
                                // Converts to each target cell's display type; "12" into a double
                                // cell becomes 12.0, while "abc" throws and that cell is left out.
                                var destValue = Convert.ChangeType(v, cell.DisplayDataType);
                                cells.Add(Tuple.Create<Cell, object>(cell, destValue));
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            // One batch command applies every collected value together through the table's
            // CommandsManager.
            var cmd = new BatchCellUpdateValueCommand(Table, cells)
            {
                IsExistManualInputValue = true
            };
            this.Table.CommandsManager.ExecuteCommand(cmd);
            _grid.Invalidate();
        }
        /// <summary>
        /// 序列填充
        /// </summary>
        public void SequenceFill()
        {
            if (IsTableLocked)
                return;
            if (_grid.BodyRow < 0 || _grid.BodyCol < 0)
                return;
            var selection = _grid.BodySelection;
            // At least two selected rows are needed to have two seeds.
            if (selection.BottomRow <= selection.TopRow)
            {
                return;
            }
            List<Tuple<Cell, object>> cells = new List<Tuple<Cell, object>>();
            var col = selection.LeftCol;
            //从起始行往下，获取第一个可见行的行号
            var row1 = selection.TopRow;
            for (; row1 < _grid.BodyRowsCount; row1++)
            {
                if (_grid.BodyGetRow(row1).Visible)
                {
                    break;
                }
            }
            var cell1 = Table[row1, col];
            var v1 = cell1.Value;
            //从起始行往后推一行，获取第一个可见行的行号
            var row2 = row1 + 1;
            for (; row2 < _grid.BodyRowsCount; row2++)
            {
                if (_grid.BodyGetRow(row2).Visible)
                {
                    break;
                }
            }
            var existFillFormula = IsTableExistFillFormula();
            var cell2 = Table[row2, col];
            var v2 = cell2.Value;
            //根据数据类型进行不同的填充
            if (v1 is double d1 && v2 is double d2)
            {
                //初始值+增量=差值，自行起始行起
                var v = d2;
                var step = d2 - d1;
                for (int r = row2 + 1; r <= selection.BottomRow; r++)
                {
                    if (_grid.BodyGetRow(r).Visible)
                    {
                        // The value grows before the edit check, so a hidden row takes no step but
                        // a non-editable visible row still takes one.
                        v += step;
                        var cell = Table[r, col];
                        if (CanEditCell(cell, existFillFormula))
                        {
                            try
                            {
                                var cellValue = Convert.ChangeType(v, cell.DisplayDataType);
                                cells.Add(Tuple.Create<Cell, object>(cell, cellValue));
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            else if (v1 is DateTime || v1 is DateYearMonth)
            {
                //计算间隔
                DateTime date1, date2;
                bool yearMonth = false;
                if (v1 is DateTime)
                {
                    var t = (DateTime)v1;
                    date2 = t;
                    date1 = t;
                }
                else if (v1 is DateYearMonth)
                {
                    var t = (DateYearMonth)v1;
                    date2 = t.Date;
                    date1 = t.Date;
                    yearMonth = true;
                }
                else
                    return;

                //默认按不增加递进
                var daysStep = 0;
                var monthsStep = 0;
                var yearsStep = 0;
                var row3 = row2 + 1;
                var canFill = true;
                // With a second seed of the same date type, the step is the first component that
                // differs, in day, month, year order, and filling continues after row2 from the
                // second seed.
                if ((v2 is DateTime || v2 is DateYearMonth) && v1.GetType() == v2.GetType())
                {
                    DateTime date3;
                    if (v2 is DateTime)
                    {
                        var t = (DateTime)v2;
                        date3 = t;
                    }
                    else if (v2 is DateYearMonth)
                    {
                        var t = (DateYearMonth)v2;
                        date3 = t.Date;
                    }
                    else
                        return;
                    date2 = date3;
                    //日期格式为年月日且天数不等，则以天数为递进步长
                    if (cell2.DisplayFormat.FormatType == DataFormatType.ShortDate ||
                        cell2.DisplayFormat.FormatType == DataFormatType.LongDate ||
                        cell2.DisplayFormat.FormatType == DataFormatType.DateTime ||
                        cell2.DisplayFormat.FormatType == DataFormatType.DateYearMonth)
                    {
                        // Day 5 then day 7 gives daysStep 2; equal days with months 3 and 4 give
                        // monthsStep 1.
                        if (date1.Day != date3.Day)
                        {
                            daysStep = date3.Day - date1.Day;
                        }
                        else if (date1.Month != date3.Month)
                        {
                            monthsStep = date3.Month - date1.Month;
                        }
                        else if (date1.Year != date3.Year)
                        {
                            yearsStep = date3.Year - date1.Year;
                        }
                    }
                    else if (cell2.DisplayFormat.FormatType == DataFormatType.YearMonth ||
                             cell2.DisplayFormat.FormatType == DataFormatType.YearMonthUnderline ||
                             cell2.DisplayFormat.FormatType == DataFormatType.YearMonthPointed ||
                             cell2.DisplayFormat.FormatType == DataFormatType.YearMonthSlash)
                    {
                        if (date1.Month != date3.Month)
                        {
                            monthsStep = date3.Month - date1.Month;
                        }
                        else if (date1.Year != date3.Year)
                        {
                            yearsStep = date3.Year - date1.Year;
                        }
                    }
                }
                else if (v2 is string s && string.IsNullOrWhiteSpace(s))
                {
                    //继续将第一个填充到第二个
                    row3 = row2;
                    if (cell2.DisplayFormat.FormatType == DataFormatType.ShortDate ||
                        cell2.DisplayFormat.FormatType == DataFormatType.LongDate ||
                        cell2.DisplayFormat.FormatType == DataFormatType.DateTime ||
                        cell2.DisplayFormat.FormatType == DataFormatType.DateYearMonth)
                    {
                        daysStep = 1;
                    }
                    else if (cell2.DisplayFormat.FormatType == DataFormatType.YearMonth ||
                             cell2.DisplayFormat.FormatType == DataFormatType.YearMonthUnderline ||
                             cell2.DisplayFormat.FormatType == DataFormatType.YearMonthPointed ||
                             cell2.DisplayFormat.FormatType == DataFormatType.YearMonthSlash)
                    {
                        monthsStep = 1;
                    }
                }
                else
                {
                    // Any other second value stops the date fill, though the batch command still
                    // runs with an empty list.
                    canFill = false;
                }
                //当增量都为零时
                if (daysStep == 0 && monthsStep == 0 && yearsStep == 0)
                {
                    row3 = row2;
                    if (v1 is DateTime)
                    {
                        daysStep = 1;
                    }
                    else if (v1 is DateYearMonth)
                    {
                        monthsStep = 1;
                    }
                }
                var v = date2;
                if (canFill)
                {
                    for (int r = row3; r <= selection.BottomRow; r++)
                    {
                        if (_grid.BodyGetRow(r).Visible)
                        {
                            var cell = Table[r, col];
                            if (CanEditCell(cell, existFillFormula))
                            {
                                try
                                {
                                    // Steps are applied only inside the edit check, so a
                                    // non-editable cell does not advance the date, unlike the
                                    // numeric branch.
                                    if (daysStep != 0)
                                    {
                                        v = v.AddDays(daysStep);
                                    }
                                    if (monthsStep != 0)
                                    {
                                        v = v.AddMonths(monthsStep);
                                    }
                                    if (yearsStep != 0)
                                    {
                                        v = v.AddYears(yearsStep);
                                    }
                                    object cellValue;
                                    // Year-month seeds are written back as DateYearMonth so the
                                    // cell keeps its type.
                                    if (yearMonth)
                                    {
                                        cellValue = new DateYearMonth(v);
                                    }
                                    else
                                    {
                                        cellValue = v;
                                    }
                                    cells.Add(Tuple.Create<Cell, object>(cell, cellValue));
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            else if (!(v2 is DateTime || v2 is DateYearMonth))
            {
                //按常规序列
                var seqInfo = SequenceInfo.GetSequenceInfo(v1.ToString(), v2.ToString());
                if (seqInfo != null)
                {
                    // Starts at row2, so the second seed is rewritten with the sequence's own
                    // value.
                    for (int r = row2; r <= selection.BottomRow; r++)
                    {
                        if (_grid.BodyGetRow(r).Visible)
                        {
                            var cell = Table[r, col];
                            if (CanEditCell(cell, existFillFormula))
                            {
                                try
                                {
                                    // The index is the row distance from row1, hidden rows
                                    // included; with row1 at 0, row 4 gets GetNth(4).
                                    var cellValue = Convert.ChangeType(seqInfo.GetNth(r - row1), cell.DisplayDataType);
                                    cells.Add(Tuple.Create<Cell, object>(cell, cellValue));
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            // Runs even when no cell was collected, with the same single batch command as
            // CopyFill.
            var cmd = new BatchCellUpdateValueCommand(Table, cells)
            {
                IsExistManualInputValue = true
            };
            this.Table.CommandsManager.ExecuteCommand(cmd);
            _grid.Invalidate();
        }
    }
}
