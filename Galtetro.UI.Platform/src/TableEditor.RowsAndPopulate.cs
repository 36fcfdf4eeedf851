/*
 * Editor actions on the body rows of the table grid, plus the routines that load a table into the
 * view and keep the navigation tree and ribbon in step with it. Each row action first changes the
 * Table model (Rows, MergedCells, Columns) and then brings the grid `_grid` back into line with
 * it. It does this by repopulating rows or merges, re-running the active filter, and clearing the
 * FormulaEvaluator cache, because row positions feed formula results. Table locks, license limits,
 * permissions and formula references are checked before any data changes. PopulateTable is the
 * full load path; the row actions rely on the grid's body rows matching Table.Rows index for
 * index.
 */
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1FlexGrid.Util.BaseControls;
using C1.Win.C1Input;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Column = Galtetro.Model.Column;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// Fills each empty cell in the selected block with the nearest non-empty value above it in
        /// the same column. Rows hidden by a filter are skipped and do not change the carried
        /// value. Every fill goes into one batch command, so the whole fill runs through the
        /// table's command manager as a single command.
        /// </summary>
        public void BlankFill()
        {
            if (IsTableLocked) return;
            if (_grid.BodyRow < 0 || _grid.BodyCol < 0) return;

            // Scans forward from the selection's top row to the first visible row. If no row from
            // there down is visible, the start is past BodyRowSel and the loop below adds nothing.
            int firstvisible = _grid.BodyRow;
            for (; firstvisible < _grid.BodyRowsCount; firstvisible++)
            {
                if (_grid.BodyGetRow(firstvisible).Visible)
                {
                    break;
                }
            }

            bool isTableExistFillFormula = IsTableExistFillFormula();

            // Holds one carried value per selected column, indexed by ci - BodyCol, so columns
            // 2..4 use slots 0..2. Each slot starts as "", so empty cells above the first value
            // get an empty string converted to the cell's type.
            object[] lastValues = Enumerable.Repeat<object>("", _grid.BodyColSel - _grid.BodyCol + 1).ToArray();
            var commands = new List<Tuple<Cell, object>>();
            for (int ri = firstvisible; ri <= _grid.BodyRowSel; ri++)
            {
                var row = _grid.BodyGetRow(ri);
                if (row.Visible == false) continue;

                for (int ci = _grid.BodyCol; ci <= _grid.BodyColSel; ci++)
                {
                    var value = lastValues[ci - _grid.BodyCol];
                    var cell = Table[ri, ci];

                    // Only cells whose value equals "" are candidates. Any other cell becomes the
                    // new carried value, whether or not it is editable. For a column reading "A",
                    // "", "", "B", "" the three blanks receive A, A and B.
                    if ("".Equals(cell.Value))
                    {
                        if (CanEditCell(cell, isTableExistFillFormula, false))
                        {
                            try
                            {
                                // Convert.ChangeType throws when the carried value does not fit
                                // the display type, for example "" into a numeric type. Such cells
                                // are simply left out of the batch.
                                var val = Convert.ChangeType(value, cell.DisplayDataType);
                                commands.Add(Tuple.Create(cell, val));
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        lastValues[ci - _grid.BodyCol] = cell.Value;
                    }
                }
            }

            var initialAssignmentCommand = new BatchCellUpdateValueCommand(Table, commands)
            {
                IsExistManualInputValue = true,
            };
            // Runs the collected updates through the command manager; the batch is built and
            // executed even when the list is empty.
            Table.CommandsManager.ExecuteCommand(initialAssignmentCommand);

            _grid.Invalidate();
        }

        /// <summary>
        /// Validator for the count dialogs. It accepts only text that parses as an int greater than
        /// zero, so "0", "-3" and "1.5" all fail. It shows the error box itself before returning
        /// false.
        /// </summary>
        public static bool CheckIsInputValidInt_BigThanZero(string strExp)
        {
            int val;
            if (int.TryParse(strExp, out val) && val > 0) return true;
            UI.Controls.MessageBox.Show(MessageBoxIcon.Error, "不是有效的数值！", MessageBoxButtons.OK, "错误");
            return false;
        }

        /// <summary>
        /// Inserts a user-chosen number of rows at the current row. The checks run in this order: a
        /// current row exists, the table is unlocked, the license allows adding rows, the
        /// per-action maximum, and then the license row limit for the new total.
        /// </summary>
        public void InsertRows()
        {
            int defaultRowNums = 1;
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;
            if (!SoftwareLicenseManager.IsAllowAddTableRows(true)) return;
            var countWhatYouWant = InputForm.Numeric("插入多行", "请输入行数：", defaultRowNums, CheckIsInputValidInt_BigThanZero);
            if (countWhatYouWant.HasValue)
            {
                if (countWhatYouWant.Value > MAX_ADD_ROWS_ONCE)
                {
                    UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: $"一次新增行数不得超过 {MAX_ADD_ROWS_ONCE}");
                    return;
                }

                if (SoftwareLicenseManager.IsTableRowsCountOutOfLicenseLimit(Table, (int)countWhatYouWant.Value)) return;

                pnlGrid.SuspendDrawing();
                try
                {
                    // The same count is inserted into the model and the grid at the same position,
                    // so indices stay paired. Each new grid row is then filled from its model row;
                    // for pos 5 and count 3 that means rows 5, 6 and 7.
                    int pos = _grid.BodyRow;
                    int insertCount = (int)countWhatYouWant.Value;
                    Table.Rows.Insert(pos, insertCount);
                    _grid.QuickInsertRows(pos, insertCount);
                    for (int i = pos; i < pos + countWhatYouWant.Value; i++)
                    {
                        PopulateRow(Table.Rows[i], _grid.BodyGetRow(i));
                    }
                    // Merges, the navigation tree and the layout depend on row positions, so they
                    // are refreshed after every row is in place.
                    PopulateMerges();
                    ReBuildTableNavTree();
                    DoLayout();
                }
                catch (TableModelException ex)
                {
                    UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: ex.Message);
                }
                finally
                {
                    // Runs whether or not the model rejected the insert, so cached formula results
                    // never survive a change in row positions and drawing is always resumed.
                    FormulaEvaluator.ClearCache();
                    pnlGrid.ResumeDrawing();
                }
            }

        }

        /// <summary>
        /// Deletes the selected row range after checking permissions and warning about formula
        /// references. It then trims merges that overlap the range, removes the rows, and rebuilds
        /// the rows, merges, filter and calculations.
        /// </summary>
        public void RemoveRows()
        {
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;
            int start = _grid.BodyRow, end = _grid.BodyRowSel;

            // Despite its name, this flag is true only when every row in the range can be removed.
            // Each row must be editable by the user, not locked, not locked by control, and
            // allowed by the table's control formula.
            var haveRowWithoutRm = Table.Rows.Where(r => r.Index >= start && r.Index <= end)
                                            .All(
                                                    r => CanEditRow(r) && !r.IsLocked && !Table.ControlLockRows.Contains(r) && Table.IsControlFormulaAllowEditRow(r)
                                                );
            if (!haveRowWithoutRm)
            {
                UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: $"要删除的行包含您无权删除的行");
                return;
            }

            var affectedCells = Table.Cells.Where(c => c.Row.Index >= start && c.Row.Index <= end);
            // Finds formulas in any table that refer to cells being deleted. Only the first
            // reference found is described in the confirmation.
            var refs = Table.Project.FormulaManager.GetCellsReferrer(Table.Id, affectedCells.Select(c => c.Id)).ToList();
            if (refs.Count > 0)
            {
                FormulaDependency first = refs[0];
                var strBuilder = new StringBuilder("要删除的行被");
                Table funcTable = null;
                // The host table is named as the current table, by its canonical name, or
                // generically when its id no longer resolves in the current project.
                if (first.HostTable == Table.Id)
                {
                    funcTable = Table;
                    strBuilder.Append(" 当前表 ");
                }
                else
                {
                    funcTable = Project.Current.GetTableById(first.HostTable);
                    if (funcTable == null)
                    {
                        strBuilder.Append("相关表");
                    }
                    else
                    {
                        strBuilder.Append(" {" + funcTable.GetCanonicalName() + "}");
                    }
                }
                // Adds the host cell's column formula name with its 1-based row number, the host
                // column's name, or a validation label. The generic wording is used when the host
                // cannot be found.
                if (first.HostKind == FormulaDependencyObjectKind.Cell)
                {
                    // funcTable is null here when the host table is not found.
                    Cell funcCell = funcTable?.GetCellById(first.HostObject);
                    if (funcCell == null)
                    {
                        strBuilder.Append("相关单元格的单元格运算");
                    }
                    else
                    {
                        strBuilder.Append($"[{funcCell.Column.GetUniqueFormulaName()},{funcCell.Row.Index + 1}] 的单元格运算");
                    }
                }
                else if (first.HostKind == FormulaDependencyObjectKind.Column)
                {
                    Column funcColumn = funcTable?.Columns.GetById(first.HostObject);
                    if (funcColumn == null)
                    {
                        strBuilder.Append("相关列的列运算");
                    }
                    else
                    {
                        strBuilder.Append("[" + funcColumn.GetUniqueFormulaName() + "] 的列运算");
                    }
                }
                else if (first.HostKind == FormulaDependencyObjectKind.Validation)
                {
                    strBuilder.Append("的校验");
                }
                strBuilder.Append("公式引用，删除后将导致该公式失效，确定要删除吗？");
                // Any answer other than OK cancels the whole deletion before anything has changed.
                if (UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None,
                                                    message: strBuilder.ToString(),
                                                    button: MessageBoxButtons.OKCancel)
                        != DialogResult.OK)
                {
                    return;
                }
            }

            // Works on a copied list, walking backwards, because unmerging and merging change
            // Table.MergedCells. Row indices here are still those from before the removal.
            List<CellMerge> mergedCells = Table.MergedCells.ToList();
            for (int i = mergedCells.Count - 1; i >= 0; i--)
            {
                CellMerge merge = mergedCells[i];
                int mergeTopRow = merge.TopLeft.Row.Index;
                int mergeBottomRow = merge.BottomRight.Row.Index;
                bool mergeAffected = false;
                // If the deleted range covers a merge's top row, the top moves below the range; if
                // it covers the bottom row, the bottom moves above it. For a merge over rows 3..8
                // with rows 5..9 deleted, the bottom becomes 4 and rows 3..4 are merged again. A
                // merge that fully encloses the range is left untouched.
                if (start <= mergeTopRow && end >= mergeTopRow)
                {
                    mergeTopRow = end + 1;
                    mergeAffected = true;
                }
                if (start <= mergeBottomRow && end >= mergeBottomRow)
                {
                    mergeBottomRow = start - 1;
                    mergeAffected = true;
                }
                if (mergeAffected)
                {
                    // Still spans more than one row, so it is re-created over the remaining rows
                    // with its original columns.
                    if (mergeBottomRow > mergeTopRow)
                    {
                        Table.UnmergeCells(mergeTopRow, merge.TopLeft.Column.Index);
                        Table.MergeCells(mergeTopRow, merge.TopLeft.Column.Index, mergeBottomRow, merge.BottomRight.Column.Index);
                    }
                    else if (mergeBottomRow == mergeTopRow)
                    {
                        // Exactly one row remains. A one-column merge would be a single cell, so
                        // it is only unmerged; a wider one becomes a one-row merge.
                        if (merge.TopLeft.Column.Index == merge.BottomRight.Column.Index)
                        {
                            Table.UnmergeCells(mergeTopRow, merge.TopLeft.Column.Index);
                        }
                        else
                        {
                            Table.UnmergeCells(mergeTopRow, merge.TopLeft.Column.Index);
                            Table.MergeCells(mergeTopRow, merge.TopLeft.Column.Index, mergeBottomRow, merge.BottomRight.Column.Index);
                        }
                    }
                    else
                    {
                        // The merge lay entirely inside the deleted range (the new bottom is above
                        // the new top), so it is only unmerged.
                        Table.UnmergeCells(mergeTopRow, merge.TopLeft.Column.Index);
                    }
                }
            }

            // When filtered-out rows lie in the range, only the visible ones are removed, one at a
            // time from the bottom up, so lower removals do not shift the indices still to be
            // visited. Otherwise the range goes in one call.
            if (AnyHiddenRow(start, end))
            {
                for (int i = end; i >= start; i--)
                {
                    if (_grid.BodyGetRow(i).Visible)
                    {
                        Table.Rows.Remove(i, 1);
                    }
                }
            }
            else
            {
                Table.Rows.Remove(start, end - start + 1);
            }

            FormulaEvaluator.ClearCache();
            // The grid is rebuilt wholesale from the model rather than having rows removed. The
            // active filter is run again so the visibility of the remaining rows matches the
            // filter.
            PopulateRows();
            PopulateMerges();

            if (_grid.FilterManager.IsFiltering)
            {
                _grid.FilterManager.Execute();
            }
            CalcCurrentTable();
            DoLayout();
        }

        /// <summary>
        /// Moves the selected row block up by one and shifts the selection with it. The scroll
        /// position is captured and restored so the view does not jump. The condition means nothing
        /// happens when the block already starts at row 0.
        /// </summary>
        public void MoveUpRows()
        {
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;
            if (_grid.BodyRow > 0)
            {
                var origSP = _grid.ScrollPosition;
                MoveRows(_grid.BodyRow, _grid.BodyRowSel - _grid.BodyRow + 1, _grid.BodyRow - 1);
                PopulateMerges();
                _grid.BodySelect(_grid.BodyRow - 1, _grid.BodyCol, _grid.BodyRowSel - 1, _grid.BodyColSel);
                _grid.ScrollPosition = origSP;

                FormulaEvaluator.ClearCache();
            }
        }

        public void MoveDownRows()
        {
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;
            if (_grid.BodyRowSel < _grid.BodyRowsCount - 1)
            {
                var origSP = _grid.ScrollPosition;
                // Passes BodyRowSel + 2 as the destination, which is the index just past the row
                // below the block; moving up passes BodyRow - 1. The selection then moves down one
                // row to follow the block.
                MoveRows(_grid.BodyRow, _grid.BodyRowSel - _grid.BodyRow + 1, _grid.BodyRowSel + 2);
                PopulateMerges();
                _grid.BodySelect(_grid.BodyRow + 1, _grid.BodyCol, _grid.BodyRowSel + 1, _grid.BodyColSel);
                _grid.ScrollPosition = origSP;

                FormulaEvaluator.ClearCache();
            }
        }

        /// <summary>
        /// Moves the selected block to the top; the selection becomes rows 0 to count - 1. Nothing
        /// happens when the block already starts at row 0.
        /// </summary>
        public void MoveRowsToTop()
        {
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;
            if (_grid.BodyRow > 0)
            {
                var origSP = _grid.ScrollPosition;
                int count = _grid.BodyRowSel - _grid.BodyRow + 1;
                MoveRows(_grid.BodyRow, count, 0);
                PopulateMerges();
                _grid.BodySelect(0, _grid.BodyCol, count - 1, _grid.BodyColSel);
                _grid.ScrollPosition = origSP;

                FormulaEvaluator.ClearCache();
            }
        }

        /// <summary>
        /// Moves the selected block to the end. With 10 rows and rows 2..4 selected, the
        /// destination is 10 and the selection becomes rows 7..9.
        /// </summary>
        public void MoveRowsToBottom()
        {
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;
            if (_grid.BodyRowSel < _grid.BodyRowsCount - 1)
            {
                var origSP = _grid.ScrollPosition;
                int count = _grid.BodyRowSel - _grid.BodyRow + 1;
                MoveRows(_grid.BodyRow, count, Table.Rows.Count);
                PopulateMerges();
                _grid.BodySelect(Table.Rows.Count - count, _grid.BodyCol, Table.Rows.Count - 1, _grid.BodyColSel);
                _grid.ScrollPosition = origSP;

                FormulaEvaluator.ClearCache();
            }
        }

        /// <summary>
        /// True only when a table is loaded, it has no ticket, and its title lists at least one
        /// navigation cell id.
        /// </summary>
        public bool IsNeedShowTableNavTree()
        {
            if (Table == null) return false;
            if (!Table.Ticket.IsEmpty()) return false;
            if (Table.Title.NavTreeCellIdList == null || Table.Title.NavTreeCellIdList.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// True when at least one listed id still resolves to a render cell in the title; this
        /// expects Table to be non-null.
        /// </summary>
        public bool IsExistValidNavTreeCell()
        {
            if (Table.Title.NavTreeCellIdList == null || Table.Title.NavTreeCellIdList.Count == 0) return false;
            foreach (var cellId in Table.Title.NavTreeCellIdList)
            {
                var cell = Table.Title.GetUIRenderCellByCellId(cellId);
                if (cell != null) return true;
            }
            return false;
        }

        public void SelectNavNodeByTableInputValue()
        {
            TableNavGrid.SelectNavNodeByTableInputValue();
        }

        /// <summary>
        /// Shows or hides the navigation panel for the current table. The tree's status data is
        /// saved before repopulating so it can be put back afterwards. With restore enabled,
        /// population, restore and node selection run inside a suspended, batched update that is
        /// always resumed.
        /// </summary>
        public void ReBuildNavTree(bool isRestoreNavTreeStatusData = true)
        {
            if (Table == null)
            {
                Program.MainForm.HideNavigationPanel();
            }
            else
            {
                TableNavTreeStatusDataCacher.SaveNavTreeStatusData(Table.Id, TableNavGrid);

                if (IsNeedShowTableNavTree())
                {
                    Program.MainForm.ShowNavigationPanel();
                    TableNavGrid.Table = Table;
                    TableNavGrid.Nav = Table.Title.NavTreeCellIdList;

                    if (isRestoreNavTreeStatusData == true)
                    {
                        Program.MainForm.SuspendNavPanelDrawing();
                        TableNavGrid.View.BeginUpdate();
                        try
                        {
                            TableNavGrid.Populate();
                            RestoreTableNavTreeStatusData();
                            SelectNavNodeByTableInputValue();
                        }
                        finally
                        {
                            TableNavGrid.View.EndUpdate();
                            Program.MainForm.ResumeNavPanelDrawing();
                        }
                    }
                    else
                    {
                        TableNavGrid.Populate();
                    }
                }
                else
                {
                    Program.MainForm.HideNavigationPanel();
                }

            }
        }

        /// <summary>
        /// Rebuilds the navigation tree after the rows or values it was built from changed, while
        /// it is this table's tree (not a ticket's list, nor another table's tree).
        /// </summary>
        private void ReBuildTableNavTree()
        {
            if (TableNavGrid.Table == Table && IsNeedShowTableNavTree())
            {
                ReBuildNavTree();
            }
        }

        /// <summary>
        /// A value typed, pasted, replaced, undone or redone in the table: the status bar's summary
        /// and the navigation tree follow it, and the title, the foot and the captions are drawn
        /// again (their formula values are calculated anew).
        /// </summary>
        private void Table_CommandsExecuted()
        {
            TitleEditor.View.Invalidate();
            FootEditor.View.Invalidate();
            PopulateEditingColumnHeaders();
            // Column captions are rebuilt only when some column has a caption formula and the
            // headers are not being edited.
            if (!_isEditingHeaders && Table.Columns.Any(c => !string.IsNullOrEmpty(c.CaptionFormula)))
                PopulateColumns();
            BodySelectionChanged_Stats();
            ReBuildTableNavTree();
        }

        /// <summary>
        /// Restores the cached status only when the navigation grid is showing this table, so
        /// another table's tree state is not applied here.
        /// </summary>
        public void RestoreTableNavTreeStatusData()
        {
            if (TableNavGrid.Table == Table)
            {
                TableNavTreeStatusDataCacher.RestoreNavTreeStatusData(Table.Id, TableNavGrid);
            }
        }

        /// <summary>
        /// Caches the tree status only when this table has navigation cells and owns the navigation
        /// grid.
        /// </summary>
        public void SaveTableNavTreeStatusData()
        {
            if (Table == null)
            {
                return;
            }

            if (Table.Title.NavTreeCellIdList != null
                && Table.Title.NavTreeCellIdList.Count > 0
                && TableNavGrid.Table == Table)
            {
                TableNavTreeStatusDataCacher.SaveNavTreeStatusData(Table.Id, TableNavGrid);
            }
        }

        /// <summary>
        /// Replaces the editor's table with a history version and reopens it in ticket mode. The
        /// formula editor context is repointed to the history table first. The three panel
        /// suspensions are released in reverse order, even if opening fails.
        /// </summary>
        public void RecoverHistoryTable(Table historyTable)
        {
            Program.MainForm.SuspendMainPanelDrawing();
            Program.MainForm.SuspendNavPanelDrawing();
            Program.MainForm.SuspendNavPanelVisible();

            try
            {
                Table = historyTable;

                if (FormulaEditor != null)
                {
                    FormulaEditor.Context.Table = historyTable;
                    FormulaEditor.Context.Kind = FormulaContextKind.Normal;
                }

                Program.MainForm.HideNavigationPanel();

                Program.MainForm.SetOpenModeToTicketMode(Table.TreeNode);

                Program.MainForm.OpenTable();
            }
            finally
            {
                Program.MainForm.ResumeNavPanelVisible();
                Program.MainForm.ResumeNavPanelDrawing();
                Program.MainForm.ResumeMainPanelDrawing();
            }
        }

        /// <summary>
        /// Loads the current table into every view: the grid body, title, foot, columns, merges,
        /// navigation tree, validation editor, ribbon, filter, and the cached scroll and selection.
        /// Drawing of the grid panel and the formula editor is suspended while this runs.
        /// </summary>
        public void PopulateTable()
        {
            if (Table == null)
            {
                return;
            }

            pnlGrid.SuspendDrawing();

            _isUpdatingView = true;

            FormulaEditor.View.SuspendDrawing();

            View.Enabled = true;

            _table.LoadAndReturn(false);

            // A table with no local data, or with corrupted data, is switched to the corrupted
            // view. A message is shown and loading stops at that point.
            if (_table.LocalExists == false)
            {
                SetCorruptedView();
                UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: $"表格 {_table.TreeNode.Name} 未同步到本地，请重新同步。\n若同步后仍无数据，则表格还未同步过，请联系该表格的创建人执行同步。");
                return;
            }

            if (_table.IsCorrupted == true)
            {
                SetCorruptedView();
                UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: $"表格 {_table.TreeNode.Name} 数据已损坏，请尝试删除此表格重新编辑。");
                return;
            }

            PopulateToolbar();

            _table.LoadFormulaDependencies();

            // Formulas are applied automatically only when the row count is at or below the
            // user-configured threshold.
            if (_table.Rows.Count <= UserConfig.RowsApplyFormulaAuto)
                _table.TryApplyFormula(true);

            _grid.Cols[0].StyleNew.TextAlign = TextAlignEnum.CenterCenter;

            _grid.MergedRanges.Clear();
            // The grid's body size, frozen columns and cleared merges are set from the model
            // before PopulateRows fills the rows.
            _grid.BodyRowsCount = Table.Rows.Count;
            _grid.BodyColsCount = Table.Columns.Count;
            _grid.Cols.Frozen = Table.FrozenCols;
            PopulateRows();
            _grid.Select(-1, -1);

            TitleEditor.Title = _table.Title;
            TitleEditor.Populate();

            FootEditor.Foot = _table.Foot;
            FootEditor.Populate();

            PopulateColumns();

            PopulateMerges();

            ValidationEditor.Enabled = !FormulaEditor.IsEditing;

            // Fills the navigation tree directly here only when no formula is being edited, the
            // title has navigation cells, and the table has no ticket.
            if (!Program.MainForm.IsInEditingFormula() &&
                (Table.Title.NavTreeCellIdList != null && Table.Title.NavTreeCellIdList.Count > 0 && Table.Ticket.IsEmpty()))
            {
                TableNavGrid.Table = Table;
                TableNavGrid.Nav = Table.Title.NavTreeCellIdList;
                TableNavGrid.Populate();
                RestoreTableNavTreeStatusData();
                SelectNavNodeByTableInputValue();
            }

            UpdateViewStateForLocker();

            ctxColumn.Enabled = true;

            PopulateRibbon();

            if (!HasSchemaPermission())
            {
                ValidationEditor.Enabled = false;
            }

            if (!ValidationEditor.IsEditing)
            {
                ValidationEditor.ContextTable = _table;
                ValidationEditor.PopulateGrid();
            }

            _grid.BeginUpdate();

            // Every row is made visible before the table's saved filter is deserialized and run
            // again, so visibility comes only from this table's filter.
            for (int i = 0; i < _grid.BodyRowsCount; i++)
            {
                var row = _grid.BodyGetRow(i);
                row.Visible = true;
            }

            _grid.EndUpdate();

            _grid.FilterManager.Filters.Deserialize(Table.FilterInfo);
            _grid.FilterManager.Execute();

            DoLayout();
            PopulateTopLeftCell();

            if (!FormulaEditor.IsEditing)
            {
                // A table opened before gets back its cached scroll position and selection. On
                // first open, its state is recorded and the view starts at cell 0,0 scrolled to
                // the top.
                if (TreeNodeStateCache.Contains(Table.Id))
                {
                    TreeNodeCacheState state = TreeNodeStateCache.Get(Table.Id);
                    state.Kind = TreeNodeCacheKind.Table;
                    _grid.ScrollPosition = state.ScrollPosition;
                    Select(state.Selection.Left, state.Selection.Top, state.Selection.Width, state.Selection.Height);
                }
                else
                {
                    TreeNodeStateCache.Set(Table.Id, new TreeNodeCacheState { Kind = TreeNodeCacheKind.Table });
                    Select(0, 0);
                    _grid.ScrollPosition = Point.Empty;
                }
            }
            else if (FormulaEditor.IsEditing && !FormulaEditor.IsFinishingEditing)
            {
                ((C1FlexGridBase)_grid).Select(-1, -1);
            }

            if (FormulaEditor.IsEditing)
            {
                FormulaEditor.View.Enabled = true;
            }

            // The updating flag is cleared before the formula context and the selection handlers
            // run, so those handlers see a finished view.
            _isUpdatingView = false;

            SetFormulaContext();
            BodySelectionChanged_CommentToolTip();
            BodySelectionChanged_Stats();

            FormulaEditor.View.ResumeDrawing();
            pnlGrid.ResumeDrawing();
        }

        /// <summary>
        /// Sets the row-owner buttons' enabled and pressed states from the table. It also enables
        /// or disables the column, data-format and auxiliary-edit groups according to schema
        /// permission.
        /// </summary>
        public void PopulateRibbon()
        {
            AppCommands.RowOwnerExclusive.Enabled = CanSetRowOwnerExclusive();
            AppCommands.RowOwnerExclusive.IsPressed = Table.RowOwnerExclusive;

            AppCommands.RowOwnerLoad.Enabled = CanSetRowOwnerExclusive();
            AppCommands.RowOwnerLoad.IsPressed = Table.RowOwnerLoad;

            AppCommands.GenerateBatchFormula.Enabled = HasSchemaPermission();

            SelectTableStyle();

            AppCommandGroups.Column.Enabled = true;
            AppCommandGroups.DataFormat.Enabled = true;
            AppCommandGroups.AuxEdit.Enabled = true;

            if (!HasSchemaPermission())
            {
                AppCommandGroups.Column.Enabled = false;
                AppCommandGroups.DataFormat.Enabled = false;
                AppCommandGroups.AuxEdit.Enabled = false;
            }
        }

        /// <summary>
        /// Enabled states are set even with no table; pressed states are set only when a table is
        /// loaded.
        /// </summary>
        public void RefreshTableLockShowStatus()
        {
            AppCommands.RowOwnerExclusive.Enabled = CanSetRowOwnerExclusive();
            AppCommands.RowOwnerLoad.Enabled = CanSetRowOwnerExclusive();
            if (Table != null)
            {
                AppCommands.RowOwnerExclusive.IsPressed = Table.RowOwnerExclusive;
                AppCommands.RowOwnerLoad.IsPressed = Table.RowOwnerLoad;
            }
        }

        internal bool HasSchemaPermission()
        {
            return Table.HasSchemaPermission();
        }

        /// <summary>
        /// Collects the ids of tables this table refers to and lists them in the toolbar's tables
        /// menu. A column or cell formula that fails to parse is skipped.
        /// </summary>
        private void PopulateRerredTables()
        {
            var tables = new HashSet<Id64>();
            foreach (var c in Table.Columns)
            {
                if (c.HasFormula)
                {
                    try
                    {
                        FormulaEvaluator evaluator = new FormulaEvaluator(c.Formula);
                        tables.UnionWith(evaluator.GetReferredTableIds());
                    }
                    catch (FormulaException) { }
                }
            }

            foreach (var c in Table.Cells)
            {
                if (c.HasFormula)
                {
                    try
                    {
                        FormulaEvaluator eval = new FormulaEvaluator(c.Formula);
                        tables.UnionWith(eval.GetReferredTableIds());
                    }
                    catch (FormulaException) { }
                }
            }

            List<TreeTableNode> allpTables = Table.Project.GetAllTableNodes().ToList();
            // A cell's display value is also split on "|" and new lines. Any piece equal to a
            // table node's Number counts as a reference, so "A01|B02" is checked as "A01" and as
            // "B02".
            foreach (var cell in Table.Cells)
            {
                string value = cell.GetDisplayValue(true);
                var numbers = value.Split(new string[] { "|", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < numbers.Length; i++)
                {
                    string number = numbers[i];
                    TreeTableNode table = allpTables.FirstOrDefault(n => n.Number == number);
                    if (table != null)
                    {
                        tables.Add(table.Id);
                    }
                }
            }
            // The table itself is dropped so it never appears in its own list.
            tables.Remove(Table.Id);

            cmdToolbarTables.Visible = tables.Count > 0;
            ctxToolbarTables.CommandLinks.Clear();
            var links = new List<C1CommandLink>();
            foreach (var id in tables)
            {
                var referredTable = Table.Project.GetTableById(id);
                if (referredTable != null)
                {
                    var cmd = new C1Command
                    {
                        Image = Resources.TreeTable,
                        Text = referredTable.TreeNode.Number + " " + referredTable.TreeNode.Name,
                    };
                    // Clicking an entry selects that table's node in the project hierarchy and
                    // opens it.
                    cmd.Click += (s, e) =>
                    {
                        _owner.ProjectHierarchy.FindAndSelectNode(referredTable.TreeNode);
                        _owner.OpenTable();
                    };
                    var link = new C1CommandLink(cmd);
                    links.Add(link);
                }
            }
            ctxToolbarTables.CommandLinks.AddRange(links);
        }

        /// <summary>
        /// Refreshes toolbar state: the ticket report is visible only when the team level, read as
        /// an int, is 1 or more. It also re-runs the collect-fill state query and rebuilds the
        /// referenced-tables menu.
        /// </summary>
        public void PopulateToolbar()
        {
            if (Table == null)
            {
                return;
            }
            AppCommands.TicketReport.Visible = ((int)UserTeam.Current.Level) >= 1;
            CmdCollectFill2_CommandStateQuery(cmdCollectFill2, null);
            PopulateRerredTables();
        }

        /// <summary>
        /// Appends a user-chosen number of columns to the end of the table. The count is checked
        /// against the per-action maximum and then against the license column limit before the
        /// model changes.
        /// </summary>
        public void AppendColumns()
        {
            int defaultColumnNums = 1;
            var countWhatYouWant = InputForm.Numeric("追加多列", "请输入列数：", defaultColumnNums, CheckIsInputValidInt_BigThanZero);
            if (countWhatYouWant.HasValue)
            {
                if (countWhatYouWant.Value > MAX_ADD_COLUMNS_ONCE)
                {
                    UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: $"一次新增列数不得超过 {MAX_ADD_COLUMNS_ONCE}");
                    return;
                }

                if (SoftwareLicenseManager.IsTableColsCountOutOfLicenseLimit(Table, (int)countWhatYouWant.Value)) return;

                pnlGrid.SuspendDrawing();
                try
                {
                    Table.Columns.Append((int)countWhatYouWant.Value);
                    PopulateColumns();
                }
                catch (TableModelException ex)
                {
                    UI.Controls.MessageBox.Show(icon: MessageBoxIcon.None, message: ex.Message);
                }
                finally
                {
                    pnlGrid.ResumeDrawing();
                    FormulaEvaluator.ClearCache();
                }

            }

        }
    }
}
