/*
 * Adds editing commands to the table editor: sorting, merging and unmerging, undo and redo, border
 * styles, clipboard cut, copy and paste, and batch edits that apply the current table's column
 * layout or styles to other tables picked in a node selector. Most commands first return without
 * action when the table is locked or the grid has no current body cell. Changes are made on the
 * Table model and then pushed into the grid, with BeginUpdate and EndUpdate around the refresh so
 * it redraws once. Batch operations match columns across tables by GetUniqueFormulaName and act
 * only on tables where the user has read, write and schema permission.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util.BaseControls;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Controls.CellCollect;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        ///Sort the table's column value(DESC).
        /// </summary>
        public void SortDescending()
        {
            // Sorting is done on the model column, not in the grid. PopulateRows then rebuilds the
            // grid rows from the new model order.
            if (IsTableLocked)
                return;
            if (this._grid.BodyRow < 0)
                return;
            if (this._grid.BodyCol < 0)
                return;
            this._grid.BeginUpdate();
            this.Table.Columns[this._grid.BodyCol].SortDescending();
            this.PopulateRows();
            this._grid.EndUpdate();
        }

        /// <summary>
        /// Unlike SortDescending, there is no lock check here; it returns only when the table has
        /// no sorting rule or no body cell is current.
        /// </summary>
        public void SortBySortingRule()
        {
            if (this.Table.SortRule.IsEmpty)
                return;
            if (this._grid.BodyRow < 0)
                return;
            if (this._grid.BodyCol < 0)
                return;
            this._grid.BeginUpdate();
            // A failed sort is logged and not rethrown, so PopulateRows and EndUpdate still run
            // and the grid does not stay in update mode.
            try
            {
                Table.Rows.SortBySortingRule();
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            
            this.PopulateRows();
            this._grid.EndUpdate();
        }

        public void EnterFormula()
        {
            // Only moves keyboard focus to the formula editor; nothing in the table changes.
            FormulaEditor.SetFocus();
        }

        public void MergeEveryHorizontalCells()
        {
            if (IsTableLocked)
                return;
            if (this._grid.BodyRow < 0)
                return;
            if (this._grid.BodyCol < 0)
                return;

            // The merge goes ahead only if every cell in the selection lies in an editable row and
            // an editable column; otherwise nothing is merged at all.
            CellRange selection = _grid.BodySelection;
            if (_table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol)
                .All(c => CanEditRow(c.Row) && CanEditColumn(c.Column)))
            {
                // Each selected row is merged on its own across LeftCol..RightCol, so a 3×4
                // selection gives three one-row merges, not one block.
                for (int i = selection.TopRow; i <= selection.BottomRow; ++i)
                {
                    MergeRowCellsImpl(i, selection.LeftCol, selection.RightCol);
                }

                // 体现新规则：每行合并完后为创建分类后，行角色会变为"分解(Disaggregate=6)"
                if (selection.LeftCol == 0 && selection.RightCol == this._grid.BodyColsCount - 1)
                {
                    for (int i = selection.TopRow; i <= selection.BottomRow; ++i)
                    {
                        // Only Normal, Head and Tail rows change role; rows with any other role
                        // keep it.
                        switch (Table.Rows[i].Role)
                        {
                            case RowRole.Normal:
                            case RowRole.Head:
                            case RowRole.Tail:
                                Table.Rows[i].UpdateRole(RowRole.Disaggregate);
                                break;
                        }
                    }

                    // The recalculation comes before the cache is marked expired. This branch does
                    // not call PopulateMerges.
                    CalcCurrentTable();
                    Table.Ticket.IsCacheExpired = true;

                }
                else
                {
                    // For a partial-width merge, only the merge layout is redrawn; no
                    // recalculation is done.
                    _grid.BeginUpdate();
                    this.PopulateMerges();
                    _grid.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Merges the selected range of cells.
        /// </summary>
        public void MergeCells()
        {
            if (IsTableLocked)
                return;
            if (this._grid.BodyRow < 0)
                return;
            if (this._grid.BodyCol < 0)
                return;
            // Just as in MergeEveryHorizontalCells, one cell outside an editable row or column
            // stops the whole merge.
            CellRange selection = _grid.BodySelection;
            if (_table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol)
                .All(c => CanEditRow(c.Row) && CanEditColumn(c.Column)))
            {
                if (_table.WillMergeEraseValue(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol))
                {
                    MergeCellsImpl();
                }
                else
                {
                    MergeCellsImpl();
                }
            }
        }

        /// <summary>
        /// Unmerge the selected range of cells.
        /// </summary>
        public void UnmergeCells()
        {
            if (IsTableLocked)
                return;
            if (this._grid.BodyRow < 0)
                return;
            if (this._grid.BodyCol < 0)
                return;
            CellRange selection = _grid.BodySelection;
            // Each cell is unmerged on its own. Cells that cannot be edited are skipped, and a
            // failing cell is logged, so the rest of the range is still unmerged.
            foreach (var c in _table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow,selection.RightCol))
            {
                try
                {
                    if (CanEditRow(c.Row) && CanEditColumn(c.Column)) _table.UnmergeCells(c.Row.Index, c.Column.Index); 
                }
                catch (Exception e)
                {
                    LogWriter.Log(e);
                }
            }
            // The merges are redrawn once, after the loop, whatever the per-cell results were.
            _grid.BeginUpdate();
            this.PopulateMerges();
            _grid.EndUpdate();
        }

        /// <summary>
        /// Undo the last modification
        /// </summary>
        public void Undo()
        {
            // The command manager changes the model. Wrapping it in BeginUpdate and EndUpdate
            // stops the grid from repainting in the middle of the undo.
            _grid.BeginUpdate();
            Table.CommandsManager.Undo();
            _grid.EndUpdate();
        }

        /// <summary>
        /// Redo the last modification
        /// </summary>
        public void Redo()
        {
            _grid.BeginUpdate();
            Table.CommandsManager.Redo();
            _grid.EndUpdate();
        }
        /// <summary>
        /// The style is applied through the Table model. Invalidate only repaints the grid; rows
        /// and columns are not rebuilt.
        /// </summary>
        public void SetBorderStyle(TableBorderStyle bs)
        {
            if (IsTableLocked)
                return;
            if (this._grid.BodyRow < 0)
                return;
            if (this._grid.BodyCol < 0)
                return;
            this.Table.UpdateBorderStyle(bs);
            this._grid.Invalidate();
        }

        /// <summary>
        /// Returns false when no table is loaded; otherwise the table collector decides.
        /// </summary>
        public bool CanTableCollect()
        {
            if (Table == null)
                return false;
            else
                return TableCollectorAbstract.CanCollect(Table);
        }

        /// <summary>
        /// Returns false when no table is loaded; otherwise CollectManager decides.
        /// </summary>
        public bool CanCellCollect()
        {
            if (Table == null)
                return false;
            else
                return CollectManager.CanCollect(this.Table);
        }

        public void HideToolbar()
        {
            this.pnlToolbar.Hide();
        }

        public void ShowToolbar()
        {
            this.pnlToolbar.Show();
        }

        /// <summary>
        /// Copies this table's style onto each table chosen in the batch-brush selector, with a
        /// progress dialog. Tables are loaded before their permission is checked; without write
        /// permission they are loaded but left unchanged.
        /// </summary>
        public async Task TableStyleBrush()
        {
            var frmSelector = new frmNodeSelector();
            frmSelector.Project = Program.MainForm.CurrentProject;
            if (frmSelector.ShowBatchBrush() != DialogResult.OK)
            {
                return;
            }
            // tables is a lazy query. Count() and the foreach each run through the selection.
            var tables = frmSelector.Selected.OfType<TreeTableNode>().Select(n => n.Table);
            var progress = new ProgressForm2(new ProgressDisplayValueConverter_SmoothByTime(0.1f));
            var p = new ProgressRuntimeData();
            p.NextStep("正在应用样式刷...");
            progress.ShowDialog(p, (ProgressForm2 form) =>
            {
                var i = 0;
                // The progress shows i of totalCount, so with three tables it reports 1/3, 2/3 and
                // 3/3, one step per table whether or not it was brushed.
                var totalCount = tables.Count();
                foreach (var t in tables)
                {
                    i++;
                    p.UpdateProgress(i, totalCount);
                    t.LoadAndReturn();
                    if (t.TreeNode.HasWritePermission())
                    {
                        TableStyleBrushImpl(this.Table, t);
                    }
                }
            });
            await Task.Delay(1);
        }

        /// <summary>
        /// 表格格式批量更新：列操作-复制-修复
        /// </summary>
        public void BatchColumnDuplicate()
        {
            // Copies the caption, width and the DataType, Format, Align and Margin of the style
            // from one column to another. MutateAndGet builds the changed style from dst's current
            // style in dst's table, and UpdateStyle attaches it. When src has no style, dst keeps
            // its own.
            void CopyColumn(Model.Column src, Model.Column dst)
            {
                dst.Caption = src.Caption;
                dst.Width = src.Width;
                if (src.Style != null)
                {
                    var style = dst.Table.CellStyles.MutateAndGet(dst.Style, cs =>
                    {
                        cs.DataType = src.Style.DataType;
                        cs.Format = src.Style.Format;
                        cs.Align = src.Style.Align;
                        cs.Margin = src.Style.Margin;
                    });
                    dst.UpdateStyle(style);        
                }
            }
            // The whole copy runs only with entire columns selected, because the selection's
            // column range is what gets duplicated.
            if (_grid.IsEntireColumnSelected == false)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择要复制的列");
                return;
            }
            var frmSelector = new frmNodeSelector();
            frmSelector.Project = Project.Current;
            if (frmSelector.ShowBatchColumnDuplicate() != DialogResult.OK)
            {
                return;
            }
            int gridSelectedLeftColIndex = this._grid.BodySelection.LeftCol;
            int gridSelectedRightColIndex = this._grid.BodySelection.RightCol;


            // The licence check counts the columns to be added, RightCol - LeftCol + 1, against
            // this table.
            if (SoftwareLicenseManager.IsTableColsCountOutOfLicenseLimit(this.Table, gridSelectedRightColIndex - gridSelectedLeftColIndex + 1))
            {
                return;
            }

            bool afterInsertingAllColumns = false;
            string insertPointCaption = null;
            // When the selection ends at the last column, there is no neighbour to anchor on, so
            // copies are appended. Otherwise the unique formula name of the column just right of
            // the selection becomes the insertion anchor in each target.
            if (gridSelectedRightColIndex == Table.Columns.Count - 1)
            {
                afterInsertingAllColumns = true;
            }
            else
            {
                insertPointCaption = Table.Columns[gridSelectedRightColIndex + 1].GetUniqueFormulaName();
            }
            // The current table is left out of the targets. Each target is loaded before its
            // schema permission is checked.
            foreach (var t in frmSelector.Selected.OfType<TreeTableNode>()
                         .Except(new[] { Table.TreeNode })
                         .Select(n => n.Table.LoadAndReturn())
                         .Where(t => t.HasSchemaPermission()))
            {
                if (t.TreeNode.HasReadPermission() && t.TreeNode.HasWritePermission() &&
                    t.TreeNode.HasSchemaPermission())
                {
                    // The flag is reset for each target, because an earlier target without the
                    // anchor column would otherwise push every later target into append mode.
                    afterInsertingAllColumns = insertPointCaption == null;
                    if (!afterInsertingAllColumns)
                    {
                        var insertPoint = t.Columns.GetByCaption(insertPointCaption);
                        if (insertPoint == null)
                            afterInsertingAllColumns = true; // use 'afterInsertingAllColumns' branch
                        else
                        {
                            var i = insertPoint.Index;
                            // The new columns are inserted at the anchor's index, so they land
                            // just before it. For a selection of columns 2..4 and an anchor at
                            // index 7, three columns are inserted at 7, 8 and 9.
                            t.Columns.Insert(i, gridSelectedRightColIndex - gridSelectedLeftColIndex + 1);

                            for (int j = gridSelectedLeftColIndex; j <= gridSelectedRightColIndex; j++)
                            {
                                // Source column j maps to target index i + (j - LeftCol); with
                                // LeftCol = 2 and i = 7, column 4 goes to index 9.
                                CopyColumn(Table.Columns[j], t.Columns[j - gridSelectedLeftColIndex + i]);
                            }
                        }
                    }

                    if (afterInsertingAllColumns)
                    {
                        // In append mode, the copies fill the last RightCol - LeftCol + 1
                        // positions of the target.
                        t.Columns.Append(gridSelectedRightColIndex - gridSelectedLeftColIndex + 1);
                        for (int j = gridSelectedLeftColIndex; j <= gridSelectedRightColIndex; j++)
                        {
                            // Count - 1 - RightCol + j gives those last positions. For selection
                            // 2..4 and a target grown from 10 to 13 columns, j = 2 maps to 10 and
                            // j = 4 maps to 12.
                            CopyColumn(Table.Columns[j], t.Columns[t.Columns.Count-1-gridSelectedRightColIndex+j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 表格格式批量更新：列操作-删除
        /// </summary>
        public void BatchColumnRemove()
        {
            // Only whole selected columns can be the source of the names to remove.
            if (_grid.IsEntireColumnSelected == false)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择要删除的列");
                return;
            }

            var frmSelector = new frmNodeSelector();
            frmSelector.Project = Project.Current;
            if (frmSelector.ShowBatchColumnRemove() != DialogResult.OK)
            {
                return;
            }

            int gridSelectedLeftColIndex = this._grid.BodySelection.LeftCol;
            int gridSelectedRightColIndex = this._grid.BodySelection.RightCol;


            // The selected columns are identified by their unique formula names, which are then
            // looked up in each target table.
            HashSet<string> removeColNameSet = new HashSet<string>(this.Table.Columns.Skip(gridSelectedLeftColIndex).Take(gridSelectedRightColIndex - gridSelectedLeftColIndex + 1).Select(c => c.GetUniqueFormulaName()));
            // The current table is not excluded here, so if it is chosen, its matching columns are
            // removed too; PopulateColumns at the end refreshes the grid.
            foreach (var t in frmSelector.Selected.OfType<TreeTableNode>().Select(n => n.Table.LoadAndReturn()).Where(t => t.HasSchemaPermission()))
            {
                if (t.TreeNode.HasReadPermission() && t.TreeNode.HasWritePermission() && t.TreeNode.HasSchemaPermission())
                {
                    // Walking backwards means a removal only shifts columns that have already been
                    // checked. Every column with a matching name is removed, including duplicates.
                    for (var i = t.Columns.Count - 1; i >= 0; --i)
                    {
                        if (removeColNameSet.Contains(t.Columns[i].GetUniqueFormulaName()))//存在同名列，全部删除
                        {
                            t.Columns.Remove(i, 1);
                        }
                    }
                }
            }
            this.PopulateColumns();
        }

        /// <summary>
        /// 表格格式批量更新：列操作-重命名
        /// </summary>
        public void BatchColumnRename()
        {
            // Like the other batch column commands, this needs whole columns to be selected.
            if (_grid.IsEntireColumnSelected == false)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择要重命名的列");
                return;
            }
            string newCaption = InputForm.Text("", "将列重命名为：");
            // A null caption means the input was cancelled. An empty string is still applied as a
            // caption.
            if (newCaption == null)
            {
                return;
            }

            var frmSelector = new frmNodeSelector();
            frmSelector.Project = Project.Current;
            if (frmSelector.ShowBatchColumnRename() != DialogResult.OK)
            {
                return;
            }

            int gridSelectedLeftColIndex = this._grid.BodySelection.LeftCol;
            int gridSelectedRightColIndex = this._grid.BodySelection.RightCol;


            // Every column in a target whose unique formula name matches any selected column is
            // given the same new caption.
            HashSet<string> renameColNameSet = new HashSet<string>(this.Table.Columns.Skip(gridSelectedLeftColIndex).Take(gridSelectedRightColIndex - gridSelectedLeftColIndex + 1).Select(c => c.GetUniqueFormulaName()));

            foreach (var t in frmSelector.Selected.OfType<TreeTableNode>().Select(n => n.Table.LoadAndReturn()).Where(t => t.HasSchemaPermission()))
            {
                if (t.TreeNode.HasReadPermission() && t.TreeNode.HasWritePermission() && t.TreeNode.HasSchemaPermission())
                {
                    for (var i = t.Columns.Count - 1; i >= 0; --i)
                    {
                        if (renameColNameSet.Contains(t.Columns[i].GetUniqueFormulaName()))
                        {
                            t.Columns[i].UpdateCaption(newCaption);
                        }
                    }
                }
            }
            this.PopulateColumns();
        }

        /// <summary>
        /// 表格格式批量更新：列操作-智能填充跨表公式
        /// </summary>
        public void GenerateBatchFormula()
        {
            // Needs whole columns to be selected. Only the leftmost selected column's formula is
            // used.
            if (!_grid.IsEntireColumnSelected)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择列");
                return;
            }

            if (Table is null)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择列");
                return;
            }
            // Both read and write permission on the current table are needed before its column
            // formula can be replaced.
            if (Table.TreeNode.HasReadPermission() == false)
            {
                MessageBox.Show(MessageBoxIcon.None, "当前表格没有查看权限，无法进行编辑");
                return;
            }
            if (Table.TreeNode.HasWritePermission() == false)
            {
                MessageBox.Show(MessageBoxIcon.None, "当前表格没有编辑权限，无法进行编辑");
                return;
            }

            int gridSelectedLeftColIndex = this._grid.BodySelection.LeftCol;
            Model.Column column = Table.Columns[gridSelectedLeftColIndex];
            if (!column.HasFormula)
            {
                MessageBox.Show(MessageBoxIcon.None, "列公式为空");
                return;
            }
            // The evaluator parses the column formula. CanPatternMatchBatch returns false for
            // formulas the batch pattern match does not support.
            FormulaEvaluator fe = new FormulaEvaluator(column.Formula);
            if (!fe.CanPatternMatchBatch())
            {
                MessageBox.Show(MessageBoxIcon.None, "智能扩充跨表公式功能仅支持含有Distinct、Distinct、DistinctUp、DistinctDown、 Vlookup、Sumif函数的列公式的智能扩充，当前选中列的列公式中未包含这些函数，因此不支持使用该功能。");
                return;
            }
            var formulaModelResolver = new FormulaReferenceModelResolver(Table.Project);
            // The tables the formula already refers to, other than the current one, are
            // pre-selected in the node selector.
            var referTables = fe.GetReferredTableIds();
            referTables.Remove(Table.Id);

            var frmSelector = new frmNodeSelector();
            frmSelector.Project = Project.Current;
            frmSelector.PreSelectNodes = referTables;
            if (frmSelector.ShowGenerateBatchFormula() != DialogResult.OK)
            {
                return;
            }

            // An empty selection returns without a message, even when the dialog was confirmed.
            if (frmSelector.Selected.Count == 0)
            {
                return;
            }

            // Selected tables are loaded, and those without read permission are dropped.
            var selectedTables = frmSelector.Selected.OfType<TreeTableNode>().Select(n => n.Table.LoadAndReturn()).Where(n => n.TreeNode.HasReadPermission()).ToList();
            if(selectedTables.Count == 0)
            {
                MessageBox.Show(MessageBoxIcon.None, "选中的表格没有查看权限");
                return;
            }
            // The current table is left out of the tables passed to the pattern match. A null
            // result means it found no formula to build.
            var newFormula = fe.PatternMatchBatch(formulaModelResolver, this.Table, selectedTables.Where(t => !Equals(t.TreeNode, Table.TreeNode)));

            if(newFormula == null)
            {
                MessageBox.Show(MessageBoxIcon.None, "智能填充跨表公式操作失败。");
                return;
            }

            // The new formula replaces the column formula, and the whole table is repopulated to
            // show the recalculated values.
            column.UpdateFormula(newFormula);
            PopulateTable();
        }
        /// <summary>
        /// Cuts the selected cells to the clipboard.
        /// </summary>
        public void Cut()
        {
            // The value changes are grouped between BeginBatchUpdateValue and EndBatchUpdateValue.
            // The clipboard text is built from the same cells that are cleared.
            this.Table.BeginBatchUpdateValue();
            var gridRange = _grid.BodySelection;
            StringBuilder content = new StringBuilder();
            // The count includes hidden rows; it only decides whether each row ends with a CRLF. A
            // single-row cut has no line break.
            var actualRowToCutCount = gridRange.BottomRow - gridRange.TopRow + 1;

            // This check uses the grid selection with fixed columns, while the loop below uses
            // body coordinates.
            bool onlySelectedFormulaArea = this.IsSelectedRangeOnlyContainsFormulaArea(this._grid.Selection);
            var tableHasFillFormula = this.IsTableExistFillFormula();
            // Hidden rows and columns are skipped, so neither their text nor their values are
            // touched.
            for (var rowIndex = gridRange.TopRow; rowIndex <= gridRange.BottomRow; rowIndex++)
                if (this._grid.BodyGetRow(rowIndex).Visible)
                {
                    for (var colIndex = gridRange.LeftCol; colIndex <= gridRange.RightCol; colIndex++)
                        if (this._grid.BodyGetCol(colIndex).Visible)
                        {
                            content.Append(GetValueForCopy(Table[rowIndex, colIndex].GetDisplayValue()));
                            if (colIndex < gridRange.RightCol)
                                content.Append("\t");
                            var cell = Table[rowIndex, colIndex];

                            // Formula cells are cleared only when every visible selected column
                            // allows manual input. They are then flagged as holding a manual value
                            // so the blank overrides the formula. Plain cells are always cleared
                            // if editable.
                            if (CanEditCell(cell, tableHasFillFormula))
                            {
                                if (cell.HasCellFormulaOrColumnFormula)
                                {
                                    if (onlySelectedFormulaArea)
                                    {
                                        cell.IsExistManualInputValue = true;
                                        cell.UpdateValue(string.Empty);
                                    }
                                }
                                else
                                {
                                    cell.UpdateValue(string.Empty);
                                }
                            }
                        }

                    if (actualRowToCutCount > 1)
                        content.Append("\r\n");
                }
            Table.EndBatchUpdateValue();

            var str = content.ToString();
            try
            {
                // An empty result clears the clipboard instead of setting empty text. Clipboard
                // access failures are shown to the user and not rethrown.
                if (string.IsNullOrEmpty(str))
                    System.Windows.Forms.Clipboard.Clear();
                else
                    System.Windows.Forms.Clipboard.SetText(str);
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                MessageBox.Show(MessageBoxIcon.None, e.Message);
            }

            // SetClipboard runs after the text is placed, whether or not placing it failed.
            this.SetClipboard();

            this._grid.Invalidate();
        }

        /// <summary>
        /// Turns a display value into one tab-separated field. Tabs become spaces so they cannot
        /// split the field. A value with a newline is quoted and has its quotes doubled, so a"b
        /// followed by a newline and c becomes "a""b, newline, c". Values without newlines are
        /// returned unquoted, even if they contain quotes.
        /// </summary>
        public static string GetValueForCopy(string s)
        {
            s = s.Replace("\t", " ");
            if (s.Contains("\n"))
                return "\"" + s.Replace("\"", "\"\"") + "\"";
            else
                return s;
        }

        /// <summary>
        /// Copies the selected cells to the clipboard.
        /// </summary>
        public void Copy()
        {
            // Builds the same tab- and CRLF-separated text as Cut and stores it with a custom
            // clipboard format. That format holds the table id and the current cell's id, so a
            // paste inside the application can find the source.
            var gridRange = _grid.BodySelection;
            StringBuilder content = new StringBuilder();
            try
            {
                var actualRowToCopyCount = gridRange.BottomRow - gridRange.TopRow + 1;
                // Hidden rows and columns are left out of the text. The row break is added only
                // when the selection spans more than one row.
                for (var rowIndex = gridRange.TopRow; rowIndex <= gridRange.BottomRow; rowIndex++)
                    if (this._grid.BodyGetRow(rowIndex).Visible)
                    {
                        for (var colIndex = gridRange.LeftCol; colIndex <= gridRange.RightCol; colIndex++)
                            if (this._grid.BodyGetCol(colIndex).Visible)
                            {
                                content.Append(GetValueForCopy(Table[rowIndex, colIndex].GetDisplayValue()));
                                if (colIndex < gridRange.RightCol)
                                    content.Append("\t");
                            }

                        if (actualRowToCopyCount > 1)
                            content.Append("\r\n");
                    }
            }
            catch (ArgumentOutOfRangeException e)
            {
            }
            var str = content.ToString();

            DataObject dataObj = new DataObject();
            // Empty text is not set on the data object, but the cell reference is still added.
            if (!string.IsNullOrEmpty(str))
            {
                dataObj.SetText(str);
            }
            try
            {
                // If the current cell index is out of range, the reference is skipped and the data
                // object holds text only.
                dataObj.SetData("LeqiClipboardCell",
                    new ClipboardCell()
                    {
                        TableId = Table.Id.Value,
                        CellId = Table[this._grid.BodyRow, this._grid.BodyCol].Id.Value
                    });
            }
            catch (ArgumentOutOfRangeException e)
            {

            }

            try
            {
                System.Windows.Forms.Clipboard.SetDataObject(dataObj);
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                MessageBox.Show(MessageBoxIcon.None, e.Message);
            }
            this.SetClipboard();
        }

        /// <summary>
        /// Counts the visible grid rows from the given body row to the end. The body index is
        /// shifted by the fixed rows, so with one fixed row, body row 3 starts at grid row 4.
        /// </summary>
        private int GetVisibleRowsCountAfterRow(int gridBodyStartRowIndex)
        {
            int bodyRowCount = 0;
            for (int i = _grid.Rows.Count, j = gridBodyStartRowIndex + _grid.Rows.Fixed; j < i; j++)
                if (_grid.Rows[j].Visible)
                    ++bodyRowCount;
            return bodyRowCount;
        }

        /// <summary>
        /// Does the same for columns: counts the visible grid columns from the given body column to
        /// the end, starting after the fixed columns.
        /// </summary>
        private int GetVisibleColsCountAfterCol(int gridBodyStartColIndex)
        {
            var bodyColCount = 0;
            for (int i = _grid.Cols.Count, j = gridBodyStartColIndex + _grid.Cols.Fixed; j < i; j++)
                if (_grid.Cols[j].Visible)
                    ++bodyColCount;
            return bodyColCount;
        }

        /// <summary>
        /// Expects grid coordinates, fixed columns included. Returns false if the range runs past
        /// the grid's columns, or if any visible body column in it does not allow manual input over
        /// its formula. Fixed and hidden columns are ignored, so a range of only those returns
        /// true.
        /// </summary>
        private bool IsSelectedRangeOnlyContainsFormulaArea(CellRange gridRange)
        {
            if(gridRange.LeftCol<0 || gridRange.RightCol>= _grid.Cols.Count)
            {
                return false;
            }
            var cols = _grid.Cols.Fixed;
            for (var i = gridRange.LeftCol; i <= gridRange.RightCol; i++)
            {
                if (i >= cols)
                {
                    // The grid column index minus the fixed columns gives the model column index.
                    int colIndex = i - cols;
                    var c = Table.Columns[colIndex];
                    if (_grid.Cols[i].Visible && !c.IsAllowManualInputValueFormulaColumn) // 填充列
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Pastes clipboard content at the current body cell inside a progress dialog, then
        /// recalculates the table.
        /// </summary>
        public async Task PasteValue()
        {
            if (_grid.BodyRow < 0)
                return;
            if (_grid.BodyCol < 0)
                return;
            if (IsTableLocked)
                return;

            var newValues = new List<Tuple<Model.Cell, object>>();
            // The reentrancy check is outside the try, so a rejected second call neither resets
            // _isInPasting nor calls EndUpdate on the first paste's grid update.
            if (_isInPasting) return; // potential reentrancy
            try
            {
                _isInPasting = true;
                // This is checked before drawing is suspended, using the grid selection with fixed
                // columns, and is passed on to decide how formula cells take pasted values.
                var isOnlySelectFormulaArea = this.IsSelectedRangeOnlyContainsFormulaArea(this._grid.Selection);

                this.pnlGrid.SuspendDrawing();
                this._grid.BeginUpdate();
                // The target cell is captured before the dialog opens, so the paste goes to the
                // cell that was current at the start.
                var row = _grid.BodyRow;
                var col = _grid.BodyCol;

                ProgressForm2 f = new ProgressForm2(new ProgressDisplayValueConverter_SmoothByTime(0.1f));
                var progressRuntimeData = new ProgressRuntimeData();
                progressRuntimeData.NextStep("正在进行粘贴准备，可能时间较长，请耐心等待…");
                progressRuntimeData.UpdateProgress(0.5f);

                Tuple<string, List<Tuple<Model.Cell, object>>> ret = null;
                await f.ShowDialog(progressRuntimeData, async () =>
                {
                    // 公共部分的提取
                    var tmpStr = this.Clipboard == null ?
                        await Task.Run(() => Program.MainForm.GetFromClipboard(Table, row, col)) :
                        await this.Clipboard.Item2.Table.BeginLoadAsync(Program.MainForm.GetFromClipboard(Table, row, col));
                    // Content starting with the cell-body header is not pasted here; the lambda
                    // returns with ret still null.
                    if (tmpStr.StartsWith(TableExcelApi.CELL_BODY_HEAD))
                        return;
                    // FixContent returns the content to use and whether data may have been lost.
                    // The user must confirm to go on; declining shows a failure message and pastes
                    // nothing.
                    var (s, showError) = Service.Current.FixContent(tmpStr);
                    if (showError == true)
                    {
                        var result = MessageBox.Show(MessageBoxIcon.Warning, "粘贴表格是否丢失数据？", MessageBoxButtons.YesNo);
                        if (result != DialogResult.Yes)
                        {
                            MessageBox.Show(MessageBoxIcon.Warning, "操作失败。");
                            return;
                        }
                    }
                    // s is passed by ref, so PrepareForPaste_Rich can change the content. The
                    // second argument tells it whether the source was external.
                    ret = Model.Table.PrepareForPaste_Rich(ref s, this.Clipboard == null, Table, row, col,
                        isOnlySelectFormulaArea);
                    // A null Item1 means there is nothing to apply. Otherwise the prepared
                    // cell-value pairs are merged where needed, written in one batch with progress
                    // reporting, and the calculation engine repopulates the table.
                    if (ret.Item1 != null)
                    {
                        MergeServiceRetIfNeeded(ref ret);
                        newValues = ret.Item2;
                        await Model.Table.BatchPopulateValue(ret.Item2, progressRuntimeData);
                        TableCalcEngine.Handler.Populate(Table, progressRuntimeData);
                    }
                }, 1000);
                return;
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                MessageBox.Show(MessageBoxIcon.None, e.Message);
                return;
            }
            catch (TableModelException e)
            {
                MessageBox.Show(MessageBoxIcon.None, e.Message);
                return;
            }
            finally
            {
                // This runs after both successful and failed pastes, so the flag is cleared, the
                // grid update ends, layout is redone and drawing resumes.
                _isInPasting = false;
                this._grid.EndUpdate();
                DoLayout();
                this.pnlGrid.ResumeDrawing();
            }
        }
    }
}
