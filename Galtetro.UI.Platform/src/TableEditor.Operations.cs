using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using C1.Win.C1Command;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using CellRange = C1.Win.C1FlexGrid.CellRange;
using CellStyle = Galtetro.Model.CellStyle;
using Column = Galtetro.Model.Column;
using MessageBox = Galtetro.UI.Controls.MessageBox;
using Row = Galtetro.Model.Row;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The members the other TableEditor files call on the editor itself.
    /// </summary>
    public partial class TableEditor
    {
        /// <summary>
        /// The side of the column header icons (edit caption, more menu) and the gap around them.
        /// </summary>
        private const int ColHeaderIconSize = 16;
        private const int ColHeaderIconGap = 2;

        /// <summary>
        /// The user's table colours (formula, row roles, locks, check results).
        /// </summary>
        private TableStyle TableStyle
        {
            get { return UserSet.Config.TableStyle; }
        }

        #region 选择

        /// <summary>
        /// Selects body cells, in body coordinates (row, column, last row, last column).
        /// </summary>
        public void Select(int r1, int c1, int r2, int c2)
        {
            if (r1 < 0 || c1 < 0 || r2 < 0 || c2 < 0)
                return;
            _grid.BodySelect(r1, c1, r2, c2);
        }

        public void Select(int row, int col)
        {
            Select(row, col, row, col);
        }

        /// <summary>
        /// Selects the whole body column.
        /// </summary>
        public void SelectColumn(int col)
        {
            if (Table == null || Table.Rows.Count == 0 || col < 0 || col >= Table.Columns.Count)
                return;
            Select(0, col, Table.Rows.Count - 1, col);
        }

        /// <summary>
        /// Remembers the selected block as the source of a later paste of formulas or formats.
        /// </summary>
        public void SetClipboard()
        {
            var r = _grid.BodySelection;
            if (Table == null || r.TopRow < 0 || r.LeftCol < 0)
                return;
            Clipboard = Tuple.Create(Table[r.TopRow, r.LeftCol], Table[r.BottomRow, r.RightCol]);
        }

        /// <summary>
        /// Whether the selection holds a total or subtotal row. converted is the selection in body
        /// coordinates; includeOverlappingBoundary widens it to the merges it cuts, and export also
        /// counts rows hidden by a filter.
        /// </summary>
        private bool IsSelectedRangeContainsSunTotalRow(out CellRange converted, bool export, bool includeOverlappingBoundary)
        {
            var range = _grid.BodySelection;
            converted = range;
            if (Table == null || range.TopRow < 0)
                return false;
            if (includeOverlappingBoundary)
            {
                foreach (var m in Table.MergedCells.Where(m => m.TopLeft.Row.Index <= range.BottomRow && m.BottomRight.Row.Index >= range.TopRow
                    && m.TopLeft.Column.Index <= range.RightCol && m.BottomRight.Column.Index >= range.LeftCol).ToList())
                {
                    range.r1 = Math.Min(range.TopRow, m.TopLeft.Row.Index);
                    range.r2 = Math.Max(range.BottomRow, m.BottomRight.Row.Index);
                }
                converted = range;
            }
            for (int i = range.TopRow; i <= range.BottomRow && i < Table.Rows.Count; i++)
            {
                if (!export && !_grid.BodyGetRow(i).Visible)
                    continue;
                var role = Table.Rows[i].Role;
                if (role == RowRole.Total || role == RowRole.SubTotal)
                    return true;
            }
            return false;
        }

        #endregion

        #region 批量更新

        /// <summary>
        /// Holds the table's change notices and the grid's repaint until EndBatchUpdateValue.
        /// </summary>
        public void BeginBatchUpdateValue()
        {
            Table.BeginBatchUpdateValue();
            _grid.BeginUpdate();
        }

        public void EndBatchUpdateValue()
        {
            Table.EndBatchUpdateValue();
            _grid.EndUpdate();
        }

        /// <summary>
        /// Recalculates the formulas of the current table and repaints it (with the captions
        /// being edited).
        /// </summary>
        public void CalcCurrentTable()
        {
            if (Table == null)
                return;
            FormulaEvaluator.ClearCache();
            Table.TryApplyFormula(true);
            Table.EvalControlFormula();
            PopulateEditingColumnHeaders();
            _grid.Invalidate();
            TitleEditor.View.Invalidate();
            FootEditor.View.Invalidate();
            BodySelectionChanged_Stats();
        }

        /// <summary>
        /// Recalculates every table of the project behind a progress window, then rebuilds the
        /// grid (CalculateAllTablesScope).
        /// </summary>
        public async Task CalculateAllTables()
        {
            if (Program.MainForm.IsInCalculatingAllTable)
                return;
            Program.MainForm.IsInCalculatingAllTable = true;
            var data = new ProgressRuntimeData();
            data.NextStep("计算所有表格");
            var scope = new CalculateAllTablesScope { editor = this, updater = new TaskProgressValueUpdater(data) };
            await new ProgressForm2(new ProgressDisplayValueConverter_SmoothByTime(0.1f)).ShowDialog(data, scope.CalculateAllTablesAsync, 500);
        }

        #endregion

        #region 公式模式

        /// <summary>
        /// Enters formula mode: clicks on cells of any table now insert references.
        /// </summary>
        public void BeginFormula()
        {
            _owner.SwitchStateTo(MainFormView.EditingFormula);
        }

        public void EndFormula()
        {
            _owner.SwitchStateTo(MainFormView.Table);
        }

        internal Galtetro.Model.FormulaEvaluator NewFormulaEvaluator(string formula, int tableRowIndex)
        {
            return new LedgerEvaluatorScope { editor = this }.CreateEvaluator(formula, tableRowIndex);
        }

        internal Galtetro.Model.LedgerVirtualTableEvalContext LedgerVirtualTableEvalContext()
        {
            return new LedgerEvaluatorScope { editor = this }.CreateLedgerEvalContext();
        }

        /// <summary>
        /// Puts back the "allow manual input on formula" flag of a format that a style change
        /// replaced, so changing a colour or font does not drop it.
        /// </summary>
        private static void RollBackFormatStyle(CellStyle s, bool? oldIsAllowManualInput)
        {
            bool keep = oldIsAllowManualInput ?? false;
            if (s.Format == null || s.Format.Value.IsAllowEditOnExistFormula == keep)
                return;
            var format = s.Format.Value.Clone();
            format.IsAllowEditOnExistFormula = keep;
            s.Format = format;
        }

        #endregion

        #region 合并报表、粘贴

        /// <summary>
        /// Runs the consolidation of the table's sources: the settings are checked first, then the
        /// columns are rebuilt on the UI thread.
        /// </summary>
        internal Task Consolidate(Table table, bool showDataCols, ProgressRuntimeData progressRuntimeData)
        {
            return new ConsolidateScope { editor = this, showDataCols = showDataCols, progressRuntimeData = progressRuntimeData }.ConsolidateAsync();
        }

        /// <summary>
        /// A pasted block over merged cells can give one cell several values; only the last one
        /// is kept, so each cell is written once.
        /// </summary>
        private static void MergeServiceRetIfNeeded(ref Tuple<string, List<Tuple<Cell, object>>> ret)
        {
            var values = ret.Item2;
            if (values == null || values.Select(t => t.Item1).Distinct().Count() == values.Count)
                return;
            var last = new Dictionary<Cell, object>();
            var order = new List<Cell>();
            foreach (var t in values)
            {
                if (!last.ContainsKey(t.Item1))
                    order.Add(t.Item1);
                last[t.Item1] = t.Item2;
            }
            ret = Tuple.Create(ret.Item1, order.Select(c => Tuple.Create(c, last[c])).ToList());
        }

        #endregion

        #region 移动行列

        /// <summary>
        /// Moves count rows from position so that they come before the row that was at
        /// destination (indexes counted before the move).
        /// </summary>
        public void MoveRows(int position, int count, int destination)
        {
            _grid.BeginUpdate();
            try
            {
                Table.Rows.Move(position, count, destination);
                PopulateRows();
            }
            catch (TableModelException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, ex.Message);
            }
            finally
            {
                _grid.EndUpdate();
            }
        }

        public void MoveColumns(int position, int count, int destination)
        {
            pnlGrid.SuspendDrawing();
            try
            {
                Table.Columns.Move(position, count, destination);
                PopulateColumns();
                PopulateMerges();
            }
            catch (TableModelException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, ex.Message);
            }
            finally
            {
                pnlGrid.ResumeDrawing();
            }
        }

        #endregion

        #region 锁定

        private IEnumerable<Row> SelectedRows()
        {
            var r = _grid.BodySelection;
            return Table.Rows.Where(row => row.Index >= r.TopRow && row.Index <= r.BottomRow);
        }

        private IEnumerable<Column> SelectedColumns()
        {
            var r = _grid.BodySelection;
            return Table.Columns.Where(c => c.Index >= r.LeftCol && c.Index <= r.RightCol);
        }

        private void SetCellsLocked(bool locked)
        {
            var r = _grid.BodySelection;
            if (Table == null || r.TopRow < 0 || r.LeftCol < 0 || !HasSchemaPermission())
                return;
            foreach (Cell cell in Table.EnumerateCellRange(r.TopRow, r.LeftCol, r.BottomRow, r.RightCol))
                cell.UpdateLocked(locked);
            _grid.Invalidate();
        }

        public void LockCells()
        {
            SetCellsLocked(true);
        }

        public void UnlockCells()
        {
            SetCellsLocked(false);
        }

        private void SetRowsLocked(bool locked)
        {
            if (Table == null || _grid.BodyRow < 0 || !HasSchemaPermission())
                return;
            foreach (var row in SelectedRows().ToList())
                row.UpdateLocked(locked);
            PopulateRows();
            _grid.Invalidate();
        }

        public void LockRows()
        {
            SetRowsLocked(true);
        }

        public void UnlockRows()
        {
            SetRowsLocked(false);
        }

        private void SetColumnsLocked(bool locked)
        {
            if (Table == null || _grid.BodyCol < 0 || !HasSchemaPermission())
                return;
            foreach (var column in SelectedColumns().ToList())
                column.UpdateLocked(locked);
            _grid.Invalidate();
        }

        public void LockColumns()
        {
            SetColumnsLocked(true);
        }

        public void UnlockColumns()
        {
            SetColumnsLocked(false);
        }

        public void LockTable()
        {
            SetTableLocked(true);
        }

        public void UnlockTable()
        {
            SetTableLocked(false);
        }

        private void SetTableLocked(bool locked)
        {
            if (Table == null)
                return;
            // Only those who may change the table's structure lock or unlock it; the toggle
            // command goes back to the table's state otherwise.
            if (HasSchemaPermission())
                Table.UpdateLocked(locked);
            UpdateViewStateForLocker();
            PopulateTopLeftCell();
            RefreshTableLockShowStatus();
            _grid.Invalidate();
        }

        /// <summary>
        /// Exclusive row ownership (each row editable by its creator) is set by the project
        /// creator or its owners, on an unlocked table.
        /// </summary>
        private bool CanSetRowOwnerExclusive()
        {
            if (Table == null || IsTableLocked || _owner.CurrentProject == null)
                return false;
            var project = _owner.CurrentProject;
            if (project.Creator != null && project.Creator.Id == User.Current.Id)
                return true;
            return project.Users.Any(kv => kv.Key.Id == User.Current.Id && kv.Value == UserRole.ProjectOwner);
        }

        #endregion

        #region 列头编辑

        /// <summary>
        /// Turns the caption rows into one editable row of the captions and starts editing the
        /// caption of body column col.
        /// </summary>
        public void BeginEditColHeaders(int col)
        {
            if (Table == null || col < 0 || col >= Table.Columns.Count || IsTableLocked)
                return;
            _isEditingHeaders = true;
            _owner.SwitchStateTo(MainFormView.EditingColHeader);
            _grid.BeginUpdate();
            for (int i = _grid.MergedRanges.Count - 1; i >= 0; i--)
            {
                if (_grid.MergedRanges[i].TopRow < _grid.Rows.Fixed)
                    _grid.MergedRanges.RemoveAt(i);
            }
            _grid.Rows.RemoveRange(0, _grid.Rows.Fixed);
            _grid.Rows.InsertRange(0, 1);
            _grid.Rows.Fixed = 0;
            PopulateEditingColumnHeaders();
            _grid.EndUpdate();
            _grid.Select(0, col + _grid.Cols.Fixed);
            AfterSelChange_ColHeaderFormula();
            if (CanEditColumn(Table.Columns[col]) && string.IsNullOrEmpty(Table.Columns[col].CaptionFormula))
                _grid.StartEditing(0, col + _grid.Cols.Fixed);
        }

        /// <summary>
        /// Writes the captions and their styles into the editable caption row (grid row 0).
        /// </summary>
        private void PopulateEditingColumnHeaders()
        {
            if (!_isEditingHeaders)
                return;
            _grid.Rows[0].Height = Table.SumHeaderHeight(Table.GetNumCaptionRows());
            _grid.Rows[0].StyleNew.WordWrap = true;
            foreach (Column column in Table.Columns)
            {
                int c = column.Index + _grid.Cols.Fixed;
                _grid[0, c] = column.Caption;
                var style = _grid.GetCellRange(0, c).StyleNew;
                style.ForeColor = column.CaptionStyle.ForeColor.Value;
                style.Font = column.GetCaptionFont();
                style.TextAlign = C1FlexGridEx.ToTextAlign(column.CaptionStyle.Align.Value);
            }
            _grid.Invalidate();
        }

        public void EndEditColHeaders()
        {
            if (!_isEditingHeaders)
                return;
            _grid.FinishEditing(false);
            _isEditingHeaders = false;
            // The caption row goes back to fixed rows, rebuilt from the captions.
            _grid.Rows.RemoveRange(0, 1);
            _grid.Rows.Fixed = 0;
            _owner.SwitchStateTo(MainFormView.Table);
            FormulaEditor.Context.Kind = FormulaContextKind.Normal;
            PopulateColumns();
            PopulateMerges();
            ValidationEditor.PopulateGrid();
            SetFormulaContext();
        }

        /// <summary>
        /// Fixed names show the column letters, custom names the captions typed by the user.
        /// </summary>
        private void SetHeaderMode(TableHeaderMode mode)
        {
            if (Table == null || IsTableLocked)
                return;
            EndEditColHeaders();
            Table.UpdateHeaderMode(mode);
            PopulateColumns();
        }

        #endregion

        #region 列头图标

        /// <summary>
        /// The caption area of grid column col, over all caption rows.
        /// </summary>
        private Rectangle GetColHeaderRectangle(int col)
        {
            return _grid.GetCellRangeRectUnclipped(0, col, Math.Max(_grid.Rows.Fixed - 1, 0), col);
        }

        /// <summary>
        /// The edit-caption icon, at the right of the column header.
        /// </summary>
        private Rectangle GetEditColHeaderImageRectangle(int col)
        {
            var r = GetColHeaderRectangle(col);
            return new Rectangle(r.Right - ColHeaderIconSize - ColHeaderIconGap, r.Top + (r.Height - ColHeaderIconSize) / 2,
                ColHeaderIconSize, ColHeaderIconSize);
        }

        /// <summary>
        /// The more-menu icon, left of the edit-caption icon.
        /// </summary>
        private Rectangle GetColHeaderShowMoreMenuImageRectangle(int col)
        {
            var r = GetEditColHeaderImageRectangle(col);
            r.Offset(-(ColHeaderIconSize + 2 * ColHeaderIconGap), 0);
            return r;
        }

        /// <summary>
        /// The highlight behind the more-menu icon, which is also where it takes clicks.
        /// </summary>
        private Rectangle GetColHeaderShowMoreMenuImageShadowRectangle(int col)
        {
            var r = GetColHeaderShowMoreMenuImageRectangle(col);
            r.Inflate(ColHeaderIconGap, ColHeaderIconGap);
            return r;
        }

        /// <summary>
        /// A column narrower than this shows no header icons: both icons and their gaps, plus
        /// room for some caption text.
        /// </summary>
        private int GetColumnMinWidthForShowColumnHeaderIcon()
        {
            return 2 * (ColHeaderIconSize + 2 * ColHeaderIconGap) + ColHeaderIconSize;
        }

        /// <summary>
        /// The range's rectangle cut to the grid's client area widened by a few pixels, so an
        /// outline of a range larger than the view still shows its visible edges.
        /// </summary>
        private static Rectangle GetCellRangeRectUnclippedJustContainsViewport(C1FlexGridEx grid, int r1, int c1, int r2, int c2)
        {
            var rect = grid.GetCellRangeRectUnclipped(r1, c1, r2, c2);
            var view = grid.ClientRectangle;
            view.Inflate(4, 4);
            return Rectangle.Intersect(rect, view);
        }

        private void SetNavTreeTitlePanelBackgroundBrush()
        {
            _navTreeTitleBrush.Color = _navTreeTitleBackgroundColor;
            _navTreeTitlePanelBackgroundBrush = _navTreeTitleBrush;
            _navTreeTitlePanel?.Invalidate();
        }

        #endregion

        #region 查找替换

        /// <summary>
        /// Finds the next cell after the current one (by rows, wrapping round) whose display value
        /// matches, and selects it.
        /// </summary>
        private void Frf_FindNextHandler(object sender, TableFindEventArgs e)
        {
            string findWhat = e.FindWhat;
            if (Table == null || string.IsNullOrEmpty(findWhat) || Table.Rows.Count == 0 || Table.Columns.Count == 0)
                return;
            int cols = Table.Columns.Count;
            int total = Table.Rows.Count * cols;
            int start = Math.Max(_grid.BodyRow, 0) * cols + Math.Max(_grid.BodyCol, 0);
            for (int k = 1; k <= total; k++)
            {
                int n = (start + k) % total;
                int row = n / cols, col = n % cols;
                if (!_grid.BodyGetRow(row).Visible || !_grid.BodyGetCol(col).Visible)
                    continue;
                if (FindImpl(Table[row, col].GetDisplayValue(), findWhat, e.Mode, e.CaseSensitive))
                {
                    Select(row, col);
                    _grid.ShowCell(row + _grid.Rows.Fixed, col + _grid.Cols.Fixed);
                    e.Found = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Replaces the matching value of the current cell (or of every editable cell with all)
        /// and moves on to the next match.
        /// </summary>
        private void Frf_ReplaceHandler(object sender, TableFindEventArgs e)
        {
            string findWhat = e.FindWhat, replaceWith = e.ReplaceWith;
            MatchMode mode = e.Mode;
            bool caseSensitive = e.CaseSensitive, all = e.ReplaceAll;
            if (Table == null || IsTableLocked || string.IsNullOrEmpty(findWhat))
                return;
            bool fill = IsTableExistFillFormula();
            var cells = all
                ? Table.EnumerateCellRange(0, 0, Table.Rows.Count - 1, Table.Columns.Count - 1)
                : (_grid.BodyRow < 0 || _grid.BodyCol < 0 ? Enumerable.Empty<Cell>() : new[] { Table[_grid.BodyRow, _grid.BodyCol] });
            var values = new List<Tuple<Cell, object>>();
            foreach (Cell cell in cells)
            {
                if (cell.HasCellFormulaOrColumnFormula || !CanEditCell(cell, fill, false))
                    continue;
                string text = cell.GetDisplayValue();
                if (FindImpl(text, findWhat, mode, caseSensitive))
                    values.Add(Tuple.Create(cell, (object)(mode == MatchMode.Equals ? replaceWith : ReplaceText(text, findWhat, replaceWith, caseSensitive))));
            }
            if (values.Count > 0)
            {
                Table.CommandsManager.ExecuteCommand(new BatchCellUpdateValueCommand(Table, values));
                _grid.Invalidate();
            }
            if (!all)
                Frf_FindNextHandler(sender, e);
            else if (e.Found = values.Count > 0)
                MessageBox.Show(MessageBoxIcon.None, "已替换 " + values.Count + " 处。");
        }

        private static string ReplaceText(string text, string findWhat, string replaceWith, bool caseSensitive)
        {
            var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var result = new System.Text.StringBuilder();
            int from = 0, at;
            while ((at = text.IndexOf(findWhat, from, comparison)) >= 0)
            {
                result.Append(text, from, at - from).Append(replaceWith);
                from = at + findWhat.Length;
            }
            return result.Append(text.Substring(from)).ToString();
        }

        #endregion

        #region 签名、采账

        public void MakerSign()
        {
            FootEditor.MakerSign();
            DoLayout();
        }

        public void CheckerSign()
        {
            FootEditor.CheckerSign();
            DoLayout();
        }

        private void CmdCellCollect_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = _grid.BodyRow >= 0 && _grid.BodyCol >= 0 && _grid.Selection.RightCol == _grid.Selection.LeftCol
                && _grid.Selection.BottomRow == _grid.Selection.TopRow;
            e.Enabled = !IsTableLocked;
        }

        private void CmdCellCollect_Click(object sender, ClickEventArgs e)
        {
            _owner.CellCollectSet();
        }

        private void CmdCollectFill_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCollectFill.Text = "采账填充";
            cmdCollectFill.Image = Galtetro.UI.Platform.Properties.ContextResources.CollectFill;
            cmdCollectFill.Enabled = !IsTableLocked;
        }

        private void CmdCollectFill2_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCollectFill2.Text = "采账填充";
            cmdCollectFill2.Enabled = Table != null && !IsTableLocked;
        }

        private async void CmdCollectFill_Click(object sender, ClickEventArgs e)
        {
            await _owner.AutoImport();
        }

        #endregion

        #region 表头单元格公式

        private void CmdCopyHeaderCellFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Enabled = _grid.BodyRow >= 0 && _grid.BodyCol >= 0 && Table[_grid.BodyRow, _grid.BodyCol].HasHeaderFormula;
        }

        private void CmdCopyHeaderCellFormula_Click(object sender, ClickEventArgs e)
        {
            CopyHeaderCellFormula();
        }

        private void CmdPasteHeaderCellFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Enabled = CopiedHeaderCell != null && CopiedHeaderCell.IsExisting && CopiedHeaderCell.HasHeaderFormula
                && !IsTableLocked && HasSchemaPermission();
        }

        private void CmdPasteHeaderCellFormula_Click(object sender, ClickEventArgs e)
        {
            PasteHeaderCellFormula();
        }

        private void CmdRemoveHeaderCellFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Enabled = !IsTableLocked && HasSchemaPermission();
        }

        private void CmdRemoveHeaderCellFormula_Click(object sender, ClickEventArgs e)
        {
            var range = _grid.BodySelection;
            if (range.TopRow < 0 || IsTableLocked)
                return;
            for (int col = range.LeftCol; col <= range.RightCol; col++)
            {
                var cell = Table[range.TopRow, col];
                if (cell.HasHeaderFormula && CanEditColumn(cell.Column))
                    cell.UpdateHeaderFormula(string.Empty);
            }
            CalcCurrentTable();
            SetFormulaContext();
        }

        #endregion

        #region 行转换、行性质

        private void CmdRowRole_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdRowRole.Text = "行性质";
            e.Enabled = _grid.BodyRow >= 0 && !IsTableLocked && HasSchemaPermission();
        }

        private void CmdRowConvertToColHeader_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // The rows become part of the column header, so they must be the table's first rows.
            e.Enabled = _grid.BodyRow == 0 && !IsTableLocked && HasRowConvertPermission();
        }

        /// <summary>
        /// The selected first rows become caption rows: each column's caption gets the rows'
        /// values joined by '_', one caption row each, and the rows are removed.
        /// </summary>
        private void CmdRowConvertToColHeader_Click(object sender, ClickEventArgs e)
        {
            var top = _grid.BodySelection.TopRow;
            var bottom = _grid.BodySelection.BottomRow;
            if (top != 0 || !HasRowConvertPermission())
                return;
            if (bottom - top + 1 > MAX_ROW_CONVERT_NUM)
            {
                MessageBox.Show(MessageBoxIcon.None, $"此操作最多选定{MAX_ROW_CONVERT_NUM}行。", MessageBoxButtons.OK, "");
                return;
            }
            foreach (Column column in Table.Columns)
            {
                var parts = new List<string>();
                for (int i = top; i <= bottom; i++)
                    parts.Add(Table[i, column.Index].GetDisplayValue(true).Replace("_", " "));
                column.UpdateCaption(string.Join("_", parts));
            }
            RemoveRows();
            PopulateColumns();
            ValidationEditor.PopulateGrid();
        }

        /// <summary>
        /// The selected rows become subtitle rows of the title, one title row a table row, their
        /// non-empty values left to right.
        /// </summary>
        private void CmdRowConvertToSubtitle_Click(object sender, ClickEventArgs e)
        {
            if (!HasRowConvertPermission())
            {
                MessageBox.Show(MessageBoxIcon.None,
                    "因您没有当前表格的【" + Table.TreeNode.GetDontHavePermissionString() + "】权限，因此，无法将选定行次内容转换为表格副标题。",
                    MessageBoxButtons.OK, "");
                return;
            }
            var top = _grid.BodySelection.TopRow;
            var bottom = _grid.BodySelection.BottomRow;
            if (bottom - top + 1 > MAX_ROW_CONVERT_NUM)
            {
                MessageBox.Show(MessageBoxIcon.None, $"此操作最多选定{MAX_ROW_CONVERT_NUM}行。", MessageBoxButtons.OK, "");
                return;
            }
            for (var i = top; i <= bottom; i++)
            {
                var titleRow = new TableFootRow();
                foreach (var cell in Table.Rows[i].GetCells().Where(c => !string.IsNullOrWhiteSpace(c.GetDisplayValue(true))))
                {
                    var titleCell = new TableTitleCell();
                    CopyToTitleCell(cell, titleCell);
                    titleRow.Cells.Add(titleCell);
                }
                if (titleRow.Cells.Count > 0)
                    Table.Title.Rows.Add(titleRow);
            }
            Table.TagTitleDirty();
            RemoveRows();
            TitleEditor.Populate();
            DoLayout();
        }

        #endregion

        #region 行列权限

        /// <summary>
        /// The roles whose write access a row or column can be set for: every role of the project's
        /// users but those that may always write.
        /// </summary>
        private List<UserRole> GetAccessRoles()
        {
            return _owner.CurrentProject.Users.Values
                .Where(r => r != UserRole.ProjectOwner && r != UserRole.Written)
                .Distinct().OrderBy(r => r).ToList();
        }

        private static string RoleName(UserRole role)
        {
            switch (role)
            {
                case UserRole.Manager: return StringConstBase.Current.Manager;
                case UserRole.Assistant: return StringConstBase.Current.Assistant;
                case UserRole.Reviewer: return "复核人";
                default: return role.ToString();
            }
        }

        /// <summary>
        /// Rebuilds an access submenu: the "all" entry, then one checkable entry a role, checked
        /// when every target grants that role write access.
        /// </summary>
        private void PopulateAccessMenu(C1CommandMenu menu, C1CommandLink allLink, List<ObjectPermissions> targets)
        {
            menu.CommandLinks.Clear();
            menu.CommandLinks.Add(allLink);
            foreach (var role in GetAccessRoles())
            {
                var r = role;
                var cmd = new C1Command
                {
                    Text = RoleName(r) + "可编辑",
                    Checked = targets.Count > 0 && targets.All(p => p.ByRole.TryGetValue(r, out var k) ? (k & PermissionKind.Write) != 0 : true)
                };
                cmd.Click += (s, e) =>
                {
                    bool grant = !cmd.Checked;
                    foreach (var p in targets)
                        p.ByRole[r] = grant ? PermissionKind.Read | PermissionKind.Write : PermissionKind.Read;
                    Table.TagStructureDirty();
                    PopulateRows();
                    PopulateColumns();
                };
                menu.CommandLinks.Add(new C1CommandLink(cmd));
            }
        }

        private void SetAccessAll(List<ObjectPermissions> targets)
        {
            foreach (var p in targets)
                p.ByRole.Clear();
            Table.TagStructureDirty();
            PopulateRows();
            PopulateColumns();
        }

        private void MnuRowAccess_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            mnuRowAccess.Text = "行编辑权限";
            e.Visible = _grid.BodyRow >= 0 && HasSchemaPermission();
            e.Enabled = !IsTableLocked;
        }

        private void MnuRowAccess_Popup(object sender, EventArgs e)
        {
            PopulateAccessMenu(mnuRowAccess, lnkRowAccessAll, SelectedRows().Select(r => r.Permissions).ToList());
        }

        private void CmdRowAccessAll_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdRowAccessAll.Text = "所有人可编辑";
            e.Checked = SelectedRows().All(r => r.Permissions.ByRole.Count == 0);
        }

        private void CmdRowAccessAll_Click(object sender, ClickEventArgs e)
        {
            SetAccessAll(SelectedRows().Select(r => r.Permissions).ToList());
        }

        private void MnuColumnAccess_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            mnuColumnAccess.Text = "列编辑权限";
            e.Visible = _grid.BodyCol >= 0 && HasSchemaPermission();
            e.Enabled = !IsTableLocked;
        }

        private void MnuColumnAccess_Popup(object sender, EventArgs e)
        {
            PopulateAccessMenu(mnuColumnAccess, lnkColumnAccessAll, SelectedColumns().Select(c => c.Permissions).ToList());
        }

        private void CmdColumnAccessAll_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdColumnAccessAll.Text = "所有人可编辑";
            e.Checked = SelectedColumns().All(c => c.Permissions.ByRole.Count == 0);
        }

        private void CmdColumnAccessAll_Click(object sender, ClickEventArgs e)
        {
            SetAccessAll(SelectedColumns().Select(c => c.Permissions).ToList());
        }

        private void mnuRowOwnerShare_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // Sharing only means something for rows the current user owns exclusively.
            e.Visible = Table != null && Table.RowOwnerExclusive && _grid.BodyRow >= 0;
            e.Enabled = !IsTableLocked;
        }

        /// <summary>
        /// Lists the other project users; a checked user may edit the rows the current user
        /// created, and a click shares or stops sharing them.
        /// </summary>
        private void MnuRowOwnerShare_Popup(object sender, EventArgs e)
        {
            mnuRowOwnerShare.CommandLinks.Clear();
            var me = User.Current.Id;
            foreach (var user in _owner.CurrentProject.Users.Keys.Where(u => u.Id != me))
            {
                var u = user;
                var cmd = new C1Command { Text = u.Name, Checked = Table.RowOwnerLoadShare.Exists(me, u.Id) };
                cmd.Click += (s, a) =>
                {
                    Table.RowOwnerLoadShare.Share(me, u.Id, !Table.RowOwnerLoadShare.Exists(me, u.Id));
                    Table.TagSettingsDirty();
                    PopulateRows();
                };
                mnuRowOwnerShare.CommandLinks.Add(new C1CommandLink(cmd));
            }
        }

        #endregion

        #region 附件

        private void CmdExportAttachment_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = Table != null && Table.CellPropManager.DicCellAttachments.Count > 0;
        }

        /// <summary>
        /// Adds the files the user picks to the current cell's attachments; each file goes into
        /// the project's file cache.
        /// </summary>
        private async Task AddAttachment()
        {
            if (Table == null || _grid.BodyRow < 0 || _grid.BodyCol < 0 || IsTableLocked)
                return;
            var cell = Table[_grid.BodyRow, _grid.BodyCol];
            if (!CanEditCell(cell, IsTableExistFillFormula(), true))
                return;
            using (var dialog = new OpenFileDialog { Title = "插入单元格附件", Multiselect = true })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                foreach (var path in dialog.FileNames)
                {
                    Guid fileId = Table.Project.FileCacheManager.Add(path);
                    Table.CellPropManager.AddAttachment(cell, new CellAttachment { FileId = fileId, Name = Path.GetFileName(path) });
                }
            }
            _grid.Invalidate();
            ShowCommentTooltip();
        }

        /// <summary>
        /// Exports every attachment of the current cell into a folder the user picks.
        /// </summary>
        private async Task ExportAllAttachment()
        {
            if (Table == null || _grid.BodyRow < 0 || _grid.BodyCol < 0)
                return;
            if (!Table.CellPropManager.TryGetAttachments(Table[_grid.BodyRow, _grid.BodyCol], out CellAttachments cas) || cas.Attachments.Count == 0)
                return;
            using (var dialog = new FolderBrowserDialog { Description = "请选择保存附件的文件夹位置：" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    await ExportAttachmentsToFolder(cas.Attachments.ToList(), dialog.SelectedPath);
            }
        }

        /// <summary>
        /// Copies the attachments from the file cache into folder; a name already taken gets a
        /// number, "a.txt" then "a (2).txt".
        /// </summary>
        private async Task ExportAttachmentsToFolder(List<CellAttachment> attachments, string folder)
        {
            foreach (var ca in attachments)
            {
                await Table.Project.FileCacheManager.DownloadIfNotExist(ca.FileId);
                string name = Path.GetFileNameWithoutExtension(ca.Name), ext = Path.GetExtension(ca.Name);
                string target = Path.Combine(folder, ca.Name);
                for (int n = 2; File.Exists(target); n++)
                    target = Path.Combine(folder, name + " (" + n + ")" + ext);
                Table.Project.FileCacheManager.DuplicateTo(ca.FileId, target);
            }
            MessageBox.Show(MessageBoxIcon.None, "已导出 " + attachments.Count + " 个附件。");
        }

        #endregion

        #region 批注提示

        /// <summary>
        /// Shows the current cell's tooltip: its comment, the validation results that touch it and
        /// its attachments, with links the tooltip hands back to _ttpComment_LinkClicked.
        /// </summary>
        private void ShowCommentTooltipImpl()
        {
            _ttpComment.LinkClicked -= _ttpComment_LinkClicked;
            _ttpComment.Hide();
            if (Table == null || IsNotShowComment || _grid.BodyRow < 0 || _grid.BodyCol < 0
                || _grid.BodyRow >= Table.Rows.Count || _grid.BodyCol >= Table.Columns.Count)
                return;
            var cell = Table[_grid.BodyRow, _grid.BodyCol];
            var scope = new ValidationTooltipScope
            {
                editor = this,
                drec = new DataReferenceEvaluationContext { Project = Table.Project, CurrentTreeNode = Table.TreeNode },
                xBody = new XElement("div"),
                resolver = new FormulaReferenceModelResolver(Table.Project),
                linkDic = new Dictionary<string, object>()
            };
            var xBody = scope.xBody;

            string comment = cell.DisplayComment;
            if (!string.IsNullOrWhiteSpace(comment))
            {
                xBody.Add(new XElement("b", "填表提示"));
                xBody.Add(comment.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None).Select(scope.CreateRedParagraph));
                xBody.Add(new XElement("hr"));
            }

            if (Program.MainForm.ShowHelperTooltip && Program.MainForm.TableValidationResults.TryGetValue(Table.TreeNode, out TableValidationInfo info))
            {
                var results = info.Cells.Where(scope.IsCurrentCell).Select(t => t.Item2)
                    .Concat(info.Ranges.Where(scope.RangeContainsCurrentCell).Select(t => t.Item2))
                    .Concat(info.Columns.Where(scope.IsCurrentColumn).Select(t => t.Item2))
                    .Concat(info.HeaderCells.Where(scope.IsHeaderAboveCurrentCell).Select(t => t.Item2)).ToList();
                if (results.Count > 0)
                {
                    xBody.Add(new XElement("b", "校验公式"));
                    try
                    {
                        foreach (var vr in results)
                        {
                            scope.AppendValidationResult(vr, "c");
                            scope.i++;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWriter.Log(ex, null);
                        xBody.Add(new XElement("p", new XAttribute("style", "color:red"), "生成校验公式提示时发生错误，请尝试重新校验。"));
                        xBody.Add(new XElement("hr"));
                    }
                }
            }

            if (Table.CellPropManager.TryGetAttachments(cell, out CellAttachments cas) && cas.Attachments.Count > 0)
            {
                xBody.Add(new XElement("b", "单元格附件"));
                bool canEdit = !IsTableLocked && CanEditCell(cell, IsTableExistFillFormula(), true);
                for (int i = 0; i < cas.Attachments.Count; i++)
                {
                    var p = new XElement("p", cas.Attachments[i].Name, " ");
                    AddTooltipLink(p, scope.linkDic, "openAttachment" + i, "打开", i);
                    AddTooltipLink(p, scope.linkDic, "exportAttachment" + i, "导出", i);
                    if (canEdit)
                    {
                        AddTooltipLink(p, scope.linkDic, "renameAttachment" + i, "重命名", i);
                        AddTooltipLink(p, scope.linkDic, "removeAttachment" + i, "删除", i);
                    }
                    xBody.Add(p);
                }
                var all = new XElement("p");
                if (canEdit)
                    AddTooltipLink(all, scope.linkDic, "addAttachment", "添加附件", null);
                AddTooltipLink(all, scope.linkDic, "exportAllAttachment", "导出全部", null);
                xBody.Add(all);
                xBody.Add(new XElement("hr"));
            }

            if (!xBody.HasElements)
                return;
            // The trailing separator goes, and the first heading becomes the tooltip's title.
            xBody.LastNode.Remove();
            var header = xBody.Element("b");
            header.Remove();
            _ttpComment.SetText(header.Value, xBody.ToString(), true);
            _ttpComment.SetTagDic(scope.linkDic);
            _ttpComment.LinkClicked += _ttpComment_LinkClicked;
            var rect = _grid.GetCellRect(_grid.Row, _grid.Col);
            _ttpComment.Show(_grid, new Point(rect.Right, rect.Top));
        }

        private static void AddTooltipLink(XElement parent, Dictionary<string, object> linkDic, string href, string text, object tag)
        {
            parent.Add(new XElement("a", new XAttribute("href", href), text), " ");
            linkDic[href] = tag;
        }

        #endregion
    }
}
