/*
 * Implements the column, row-size, data-type, display-format and text-colour commands of the table
 * editor. Each command works from the grid's current body selection (BodyCol/BodyColSel,
 * BodyRow/BodyRowSel) and returns early when nothing is selected or the table is locked. It then
 * changes the Table model and rebuilds the affected grid parts, such as PopulateColumns or
 * PopulateMerges, between SuspendDrawing and ResumeDrawing. Commands that shift column positions
 * also clear the FormulaEvaluator cache. The format setters call SetDataType<T> before
 * MutateCellStyle, and most of them carry the combo-list settings and ledger collect formula over
 * from the active cell's display format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1Input;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1FlexGrid.Editor;
using MessageBox = Galtetro.UI.Controls.MessageBox;
using Column = Galtetro.Model.Column;
using CellStyle = Galtetro.Model.CellStyle;


namespace Galtetro.UI.Platform
{
    public partial class TableEditor : UserControl, ISetTheme
    {
        /// <summary>
        /// Asks the user how many columns to insert and inserts them into the model at the index of
        /// the current body column, then rebuilds columns, merges and the formula context from the
        /// model.
        /// </summary>
        public void InsertColumns()
        {
            int count = 1;

            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            // The loop body runs at most once and works like an if. A cancelled dialog returns
            // null and skips it, and the break at the end leaves after one pass.
            for (decimal? range = InputForm.Numeric("插入多列", "请输入列数：", count, CheckIsInputValidInt_BigThanZero); range != null; )
            {
                // Counts above MAX_ADD_COLUMNS_ONCE are refused outright, with a notice, rather
                // than capped.
                if (range.Value > MAX_ADD_COLUMNS_ONCE)
                {
                    MessageBox.Show(MessageBoxIcon.None, string.Format("一次新增列数不得超过 {0}", MAX_ADD_COLUMNS_ONCE), MessageBoxButtons.OK);
                    return;
                }

                // Returns without inserting when the licence check reports that the new column
                // count is over the limit.
                if (SoftwareLicenseManager.IsTableColsCountOutOfLicenseLimit(this.Table, (int)range.Value)) return;

                // Drawing stays suspended while the model and grid are rebuilt. The finally block
                // resumes it even when the model throws TableModelException.
                pnlGrid.SuspendDrawing();

                try
                {
                    Table.Columns.Insert(_grid.BodyCol, (int)range.Value);
                    PopulateColumns();
                    PopulateMerges();
                    this.SetFormulaContext();
                }
                catch (TableModelException e)
                {
                    MessageBox.Show(MessageBoxIcon.None, e.Message, MessageBoxButtons.OK);
                }
                finally
                {
                    pnlGrid.ResumeDrawing();
                    // Runs in finally, so cached formula results are dropped even when the insert
                    // failed part way.
                    FormulaEvaluator.ClearCache();
                }
                break;
            }
        }

        /// <summary>
        /// Deletes the selected column block after checking edit rights. It asks for confirmation
        /// when formulas refer to the block, trims merged regions that overlap it and resets frozen
        /// columns when needed.
        /// </summary>
        public void RemoveColumns()
        {
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            // 将要删除的列含有LockColumn IsLock的列
            int start = this._grid.BodyCol, end = _grid.BodyColSel;
            // The whole delete is refused if any column in start..end is not editable by this user
            // or is locked.
            if(!Table.Columns.Where(c=>c.Index >= start && c.Index <= end).All(c=> CanEditColumn(c) && !c.IsLocked))
            {
                MessageBox.Show(MessageBoxIcon.None, "要删除的列包含您无权删除的列", MessageBoxButtons.OK);
                return;
            }

            IEnumerable<Cell> removingCells = Table.Cells.Where(c => c.Column.Index >= start && c.Column.Index <= end);
            // Collects formulas that refer either to single cells of the block or to the block's
            // columns as a whole.
            List<FormulaDependency> deps = Table.Project.FormulaManager
                .GetCellsReferrer(Table.Id, removingCells.Select(c => c.Id))
                .Concat(
                    Table.Project.FormulaManager.GetColumnsReferrer(Table.Id, Table.Columns
                    .Where(c => c.Index >= start && c.Index <= end).Select(c => c.Id)
                    )
                ).ToList();

            // Only the first dependency is described. The message names its host table and its
            // host object. For example, a cell formula in the current table at row index 2 gives
            // "[name,3] 的单元格运算", with the row shown 1-based.
            if (deps.Count > 0)
            {
                FormulaDependency d = deps[0];
                StringBuilder sb = new StringBuilder("要删除的列被");
                Table reference = null;
                if (d.HostTable == this.Table.Id)
                {
                    reference = this.Table;
                    sb.Append(" 当前表 ");
                }
                else
                {
                    // A host table that cannot be found, or a host cell or column that cannot be
                    // found, falls back to generic wording in the message.
                    reference = Project.Current.GetTableById(d.HostTable);
                    if (reference == null)
                        sb.Append(@"相关表");
                    else
                        sb.Append(" {" + reference.GetCanonicalName() + "}");
                }
                if (d.HostKind == FormulaDependencyObjectKind.CellFormula)
                {
                    Cell cell = reference?.GetCellById(d.HostObject);
                    if (cell == null)
                        sb.Append(@"相关单元格的单元格运算");
                    else
                        sb.Append($"[{cell.Column.GetUniqueFormulaName()},{cell.Row.Index + 1}] 的单元格运算");
                }
                else if (d.HostKind == FormulaDependencyObjectKind.ColumnFormula)
                {
                    Column col = reference?.Columns.GetById(d.HostObject);
                    if (col == null)
                        sb.Append(@"相关列的列运算");
                    else
                        sb.Append($"[{col.GetUniqueFormulaName()}] 的列运算");
                }
                else if (d.HostKind == FormulaDependencyObjectKind.TableValidation)
                    sb.Append(@"的校验");
                sb.Append("公式引用，删除后将导致该公式失效，确定要删除吗？");

                // Anything other than OK aborts before the model is changed.
                if (MessageBox.Show(MessageBoxIcon.None, sb.ToString(), MessageBoxButtons.OKCancel) != DialogResult.OK)
                    return;
            }

            // Works on a snapshot list because UnmergeCells and MergeCells change
            // Table.MergedCells while the loop runs.
            List<CellMerge> merges = Table.MergedCells.ToList();
            for (int i = merges.Count - 1; i >= 0; i--)
            {
                CellMerge merge = merges[i];
                // s and e are the merge's first and last columns. An edge inside the deleted range
                // moves just outside it. For a merge over 2..6 with 4..8 deleted, e becomes 3 and
                // the merge is redone as 2..3. A merge that strictly contains the deleted range is
                // left unchanged here.
                int s = merge.TopLeft.Column.Index, e = merge.BottomRight.Column.Index;
                bool changed = false;
                if (start <= s && end >= s)
                {
                    s = end + 1;
                    changed = true;
                }
                if (start <= e && end >= e)
                {
                    e = start - 1;
                    changed = true;
                }
                if (changed)
                {
                    // The merge is rebuilt over the trimmed columns. UnmergeCells is addressed
                    // through the new s, which still lies inside the old merge.
                    if (e > s)
                    {
                        Table.UnmergeCells(merge.TopLeft.Row.Index, s);
                        Table.MergeCells(merge.TopLeft.Row.Index, s,
                            merge.BottomRight.Row.Index, e);
                    }
                    else if (e == s)
                    {
                        if (merge.TopLeft.Row.Index == merge.BottomRight.Row.Index)
                            Table.UnmergeCells(merge.TopLeft.Row.Index, s);
                        else
                        {
                            Table.UnmergeCells(merge.TopLeft.Row.Index, s);
                            Table.MergeCells(merge.TopLeft.Row.Index, s,
                                merge.BottomRight.Row.Index, e);
                        }
                    }
                    else
                        Table.UnmergeCells(merge.TopLeft.Row.Index, merge.TopLeft.Column.Index);
                }
            }

            // If the first deleted column lies within the frozen area, the frozen count is reset
            // to 0 in both the model and the grid.
            if (start < Table.FrozenCols)
            {
                MessageBox.Show(MessageBoxIcon.None, "由于删除的列中包含有冻结列，冻结列已重置。", MessageBoxButtons.OK);
                Table.UpdateFrozenCols(0);

                this._grid.Cols.Frozen = 0;
            }

            pnlGrid.SuspendDrawing();
            // Removes end - start + 1 columns; a selection over 2..4 removes 3.
            Table.Columns.Remove(start, end - start + 1);
            PopulateColumns();
            PopulateMerges();
            pnlGrid.ResumeDrawing();
            SetFormulaContext();
            FormulaEvaluator.ClearCache();
        }

        /// <summary>
        /// Marks each selected column invisible in the model, then PopulateColumns rebuilds the
        /// grid from those flags.
        /// </summary>
        public void HideColumns()
        {
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            pnlGrid.SuspendDrawing();
            int start = _grid.BodyCol, end = _grid.BodyColSel;
            for (int i = start, s = end; i <= s; i++)
                Table.Columns[i].UpdateVisible(false);

            PopulateColumns();
            pnlGrid.ResumeDrawing();
        }

        /// <summary>
        /// Lets the user pick columns in a selector dialog and makes them visible. Cancelling
        /// changes nothing.
        /// </summary>
        public void ShowColumnsDialog()
        {
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            ShowColumnsSelector dlg = new ShowColumnsSelector();
            if (dlg.ShowDialog(this.Table) != DialogResult.OK) return;

            pnlGrid.SuspendDrawing();
            foreach (Column column in dlg.Selected)
                column.UpdateVisible(true);
            PopulateColumns();
            pnlGrid.ResumeDrawing();
        }

        /// <summary>
        /// Moves the selected column block one place left and shifts the selection with it. The
        /// scroll position is saved and restored so the view does not jump.
        /// </summary>
        public void MoveLeftColumns()
        {
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            // Column 0 has nothing to its left.
            if (_grid.BodyCol == 0) return;

            Point point = this._grid.ScrollPosition;
            // For block 3..5, this moves 3 columns to target index 2 and then selects 2..4.
            MoveColumns(_grid.BodyCol, _grid.BodyColSel - _grid.BodyCol + 1, _grid.BodyCol - 1);
            Select(_grid.BodyRow, _grid.BodyCol - 1, _grid.BodyRowSel, _grid.BodyColSel - 1);
            this._grid.ScrollPosition = point;
            FormulaEvaluator.ClearCache();
        }

        public void MoveRightColumns()
        {
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            // A block that already ends at the last column cannot move right.
            if (_grid.BodyColSel == Table.Columns.Count - 1) return;

            Point point = this._grid.ScrollPosition;
            // The target is BodyColSel + 2, one past the column the block jumps over. For block
            // 3..5 this is index 7, while a left move of the same block uses index 2.
            MoveColumns(_grid.BodyCol, _grid.BodyColSel - _grid.BodyCol + 1, _grid.BodyColSel + 2);
            Select(_grid.BodyRow, _grid.BodyCol + 1, _grid.BodyRowSel, _grid.BodyColSel + 1);
            this._grid.ScrollPosition = point;
            FormulaEvaluator.ClearCache();
        }

        /// <summary>
        /// Changes the stored data type of the selected cells to T. It skips rows hidden by an
        /// active filter and cells whose row or column the user may not edit, then records T as the
        /// DataType in the cell style.
        /// </summary>
        public void SetDataType<T>()
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            var filter = false;
            if (this._grid.FilterManager.Filters.Count > 0)
                filter = true;

            var selection = this._grid.BodySelection;
            // This is true when, for every selected row, the cell in column 0 reports
            // ShouldApplyColumnFormula as false. Rows are taken positionally through Skip and Take
            // from TopRow to BottomRow.
            var hasColFormula = Table.Rows.Skip(selection.TopRow).Take(selection.BottomRow- selection.TopRow +1).All(r => !Table[r.Index,0].ShouldApplyColumnFormula());

            // In this branch every permitted cell in the selection changes type. In the other
            // branch only cells whose ShouldApplyColumnFormula is true change.
            if (hasColFormula)
            {
                foreach (var cell in Table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol))
                {
                    // Visibility is tested only when some grid filter exists. Without filters,
                    // hidden-row checks are skipped.
                    if (filter && !IsGridRowVisible(cell))
                        continue;
                    if (!CanEditRow(cell.Row))
                        continue;
                    if (!CanEditColumn(cell.Column))
                        continue;
                    cell.ChangeDataType(typeof(T));
                }
            }
            else
            {
                foreach (var cell in Table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol))
                {
                    if (filter && !IsGridRowVisible(cell))
                        continue;
                    if (!CanEditColumn(cell.Column))
                        continue;
                    if (!CanEditRow(cell.Row))
                        continue;
                    if (cell.ShouldApplyColumnFormula())
                        cell.ChangeDataType(typeof(T));
                }
            }

            MutateCellStyle(cs => cs.DataType, typeof(T), false, true);
        }

        /// <summary>
        /// Switches the selection to plain text: it sets the data type to string and applies a
        /// RawString format. The format keeps the active cell's combo-list settings and ledger
        /// collect formula, and those values are applied to the whole selection.
        /// </summary>
        public void SetDataFormatText()
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            // Table[BodyRow, BodyCol] needs at least one row.
            if (Table.Rows.Count == 0) return;
            if (IsTableLocked) return;

            DataFormat fmt = Table[_grid.BodyRow, _grid.BodyCol].DisplayFormat;
            DataFormat newFmt = new DataFormat(DataFormatType.RawString);
            if (fmt.HasComboList)
            {
                newFmt.ComboList = fmt.ComboList;
                newFmt.IgnoreComboList = fmt.IgnoreComboList;
                newFmt.MultiComboList = fmt.MultiComboList;
            }
            if (fmt.HasLedgerCollectFormula)
            {
                newFmt.LedgerCollectFormula = fmt.LedgerCollectFormula;
            }
            this.SetDataType<string>();
            MutateCellStyle(cs => cs.Format, newFmt, true);
            ForceRefresh();
        }

        // 此接口是为了标识其它程序设置数据内容时，设置脏标志
        public void FlagSomeUserStayedCellChanged()
        {
            this.gridDecorator.SetDirty();
        }

        /// <summary>
        /// Turns off "allow edit on existing formula" for one column when the user may edit it. It
        /// then clears the manual-input marker on every row of that column. The table is
        /// recalculated only if some marker was set and isReCalcTable is true.
        /// </summary>
        public void ClearColumnAllowManualInputFlag(int colIndex, bool isReCalcTable)
        {
            // An out-of-range index returns silently instead of throwing.
            if (colIndex < 0 || colIndex >= Table.Columns.Count)
                return;

            bool hit = false;
            Column col = Table.Columns[colIndex];
            // The == true comparison treats a null Style or Format as "flag not set".
            if (CanEditColumn(col) && col.Style?.Format?.IsAllowEditOnExistFormula == true)
            {
                col.UpdateStyle(Table.CellStyles.MutateAndGet(col.Style, (cs) =>
                {
                    // The Format is cloned, or created when there is none, before the flag is
                    // changed, and the result goes back through MutateAndGet and UpdateStyle.
                    var fmt = cs.Format?.Clone() ?? new DataFormat();
                    fmt.IsAllowEditOnExistFormula = false;
                    cs.Format = fmt;
                }));
                hit = true;
            }

            if (hit)
            {
                bool needRecalc = false;
                int rowsCount = Table.Rows.Count;
                for (int r = 0; r < rowsCount; r++)
                {
                    Cell cell = Table[r, col.Index];
                    if (cell.IsExistManualInputValue)
                    {
                        cell.IsExistManualInputValue = false;
                        needRecalc = true;
                    }
                }
                if (needRecalc && isReCalcTable)
                    this.CalcCurrentTable();
            }
        }

        /// <summary>
        /// Same as the index overload, but for every column in range. Manual-input markers are
        /// cleared only in rows TopRow..BottomRow, and the range indices are not bounds-checked
        /// here.
        /// </summary>
        public void ClearColumnAllowManualInputFlag(CellRange range, bool isReCalcTable)
        {
            // The Lazy list is created only when the first column matches, so IsValueCreated shows
            // whether any column was changed.
            Lazy<List<Column>> hitCols = new Lazy<List<Column>>();
            for (int c = range.LeftCol; c <= range.RightCol; c++)
            {
                Column col = Table.Columns[c];
                if (CanEditColumn(col) && col.Style?.Format?.IsAllowEditOnExistFormula == true)
                {
                    col.UpdateStyle(Table.CellStyles.MutateAndGet(col.Style, (cs) =>
                    {
                        var fmt = cs.Format?.Clone() ?? new DataFormat();
                        fmt.IsAllowEditOnExistFormula = false;
                        cs.Format = fmt;
                    }));

                    hitCols.Value.Add(col);
                }
            }

            if (hitCols.IsValueCreated)
            {
                bool needRecalc = false;
                foreach (Column col in hitCols.Value)
                {
                    for (int r = range.TopRow; r <= range.BottomRow; r++)
                    {
                        Cell cell = Table[r, col.Index];
                        if (cell.IsExistManualInputValue)
                        {
                            cell.IsExistManualInputValue = false;
                            needRecalc = true;
                        }
                    }
                }
                if (needRecalc && isReCalcTable)
                    this.CalcCurrentTable();
            }
        }

        /// <summary>
        /// Sets the manual-input flag on selected formula columns that the user may edit. Allowing
        /// only updates the style. Disallowing also clears manual-input markers in the selected
        /// rows and recalculates when any were set, with no option to skip that.
        /// </summary>
        public void SetFormulaColumnAllowManualInput(bool isAllowManualInput)
        {
            // hitCols stays null when allowing; every later use is guarded by !isAllowManualInput.
            Lazy<List<Column>> hitCols = null;
            if (!isAllowManualInput)
                hitCols = new Lazy<List<Column>>();

            CellRange range = this._grid.BodySelection;
            for (int c = range.LeftCol; c <= range.RightCol; c++)
            {
                Column col = Table.Columns[c];
                if (col.HasFormula && CanEditColumn(col))
                {
                    col.UpdateStyle(Table.CellStyles.MutateAndGet(col.Style, (cs) =>
                    {
                        DataFormat fmt = cs.Format?.Clone() ?? new DataFormat();
                        fmt.IsAllowEditOnExistFormula = isAllowManualInput;
                        cs.Format = fmt;
                    }));

                    if (!isAllowManualInput)
                        hitCols.Value.Add(col);
                }
            }

            if (!isAllowManualInput && hitCols.IsValueCreated)
            {
                bool needRecalc = false;
                foreach (Column col in hitCols.Value)
                {
                    for (int r = range.TopRow; r <= range.BottomRow; r++)
                    {
                        Cell cell = Table[r, col.Index];
                        if (cell.IsExistManualInputValue)
                        {
                            cell.IsExistManualInputValue = false;
                            needRecalc = true;
                        }
                    }
                }
                if (needRecalc)
                    this.CalcCurrentTable();
            }
        }

        /// <summary>
        /// Switches the selection to the numeric format dft with 2 decimals and right alignment. It
        /// keeps the active cell's combo-list and ledger settings and sets the data type to double
        /// first.
        /// </summary>
        public void SetDataFormatNumeric(DataFormatType dft)
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            if (Table.Rows.Count == 0) return;
            if (IsTableLocked) return;

            this.SetDataType<double>();
            DataFormat fmt = Table[_grid.BodyRow, _grid.BodyCol].DisplayFormat;
            DataFormat newFmt = new DataFormat(dft) { DecimalLength = 2 };
            if (fmt.HasComboList)
            {
                newFmt.ComboList = fmt.ComboList;
                newFmt.IgnoreComboList = fmt.IgnoreComboList;
                newFmt.MultiComboList = fmt.MultiComboList;
            }
            if (fmt.HasLedgerCollectFormula)
            {
                newFmt.LedgerCollectFormula = fmt.LedgerCollectFormula;
            }
            MutateCellStyle(cs => cs.Format, newFmt, true);
            MutateCellStyle(cs => cs.Align, CellTextAlign.Right, true);
            ForceRefresh();
            // Only these five kinds get BlankFillZero. Any other dft leaves the zero format as it
            // was.
            switch (dft)
            {
                case DataFormatType.Double:
                case DataFormatType.Percent:
                case DataFormatType.WeightUnit:
                case DataFormatType.Monetary:
                case DataFormatType.Accounting:
                    SetZeroFormat(ZeroFormat.BlankFillZero);
                    break;
            }
        }

        /// <summary>
        /// Switches the selection to a boolean format with centred text. Unlike the other setters,
        /// it carries over no combo-list or ledger settings.
        /// </summary>
        public void SetDataFormatBoolean(DataFormatType dft)
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            if (Table.Rows.Count == 0) return;
            if (IsTableLocked) return;

            this.SetDataType<bool>();
            MutateCellStyle(cs => cs.Format, new DataFormat(dft), true);
            MutateCellStyle(cs => cs.Align, CellTextAlign.Center, true);
            ForceRefresh();
        }

        /// <summary>
        /// Switches the selection to DateTime with date format dft, keeping the active cell's
        /// combo-list and ledger settings. Alignment is not changed.
        /// </summary>
        public void SetDataFormatDate(DataFormatType dft)
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            if (Table.Rows.Count == 0) return;
            if (IsTableLocked) return;

            this.SetDataType<DateTime>();
            DataFormat fmt = Table[_grid.BodyRow, _grid.BodyCol].DisplayFormat;
            DataFormat newFmt = new DataFormat(dft);
            if (fmt.HasComboList)
            {
                newFmt.ComboList = fmt.ComboList;
                newFmt.IgnoreComboList = fmt.IgnoreComboList;
                newFmt.MultiComboList = fmt.MultiComboList;
            }
            if (fmt.HasLedgerCollectFormula)
            {
                newFmt.LedgerCollectFormula = fmt.LedgerCollectFormula;
            }
            MutateCellStyle(cs => cs.Format, newFmt, true);
            ForceRefresh();
        }

        /// <summary>
        /// Same as SetDataFormatDate, but the data type is DateYearMonth.
        /// </summary>
        public void SetDataFormatDateYearMonth(DataFormatType dft)
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            if (Table.Rows.Count == 0) return;
            if (IsTableLocked) return;

            this.SetDataType<DateYearMonth>();
            DataFormat fmt = Table[_grid.BodyRow, _grid.BodyCol].DisplayFormat;
            DataFormat newFmt = new DataFormat(dft);
            if (fmt.HasComboList)
            {
                newFmt.ComboList = fmt.ComboList;
                newFmt.IgnoreComboList = fmt.IgnoreComboList;
                newFmt.MultiComboList = fmt.MultiComboList;
            }
            if (fmt.HasLedgerCollectFormula)
            {
                newFmt.LedgerCollectFormula = fmt.LedgerCollectFormula;
            }
            MutateCellStyle(cs => cs.Format, newFmt, true);
            ForceRefresh();
        }

        /// <summary>
        /// Same as SetDataFormatDate, but the data type is TimeSpan.
        /// </summary>
        public void SetDataFormatTime(DataFormatType dft)
        {
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            if (Table.Rows.Count == 0) return;
            if (IsTableLocked) return;

            this.SetDataType<TimeSpan>();
            DataFormat fmt = Table[_grid.BodyRow, _grid.BodyCol].DisplayFormat;
            DataFormat newFmt = new DataFormat(dft);
            if (fmt.HasComboList)
            {
                newFmt.ComboList = fmt.ComboList;
                newFmt.IgnoreComboList = fmt.IgnoreComboList;
                newFmt.MultiComboList = fmt.MultiComboList;
            }
            if (fmt.HasLedgerCollectFormula)
            {
                newFmt.LedgerCollectFormula = fmt.LedgerCollectFormula;
            }
            MutateCellStyle(cs => cs.Format, newFmt, true);
            ForceRefresh();
        }

        /// <summary>
        /// Applies height to each selected row. If UpdateHeight throws ArgumentOutOfRangeException,
        /// its message is shown. Rows updated before the failure keep the new height in the model,
        /// but PopulateRowsHeight is skipped.
        /// </summary>
        public void SetRowHeight(int height)
        {
            if (_grid.BodyRow < 0) return;
            if (IsTableLocked) return;

            try
            {
                for (int r = _grid.BodyRow; r <= _grid.BodyRowSel; r++)
                    Table.Rows[r].UpdateHeight(height);
                PopulateRowsHeight();
            }
            catch (ArgumentOutOfRangeException e)
            {
                MessageBox.Show(MessageBoxIcon.None, e.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Applies width to each selected column, then rebuilds the grid columns. On
        /// ArgumentOutOfRangeException the message is shown and the grid is not rebuilt.
        /// SuspendDrawing comes after the loop, so a throw never leaves drawing suspended.
        /// </summary>
        public void SetColumnWidth(int width)
        {
            if (_grid.BodyCol < 0) return;
            if (IsTableLocked) return;

            try
            {
                for (int c = _grid.BodyCol; c <= _grid.BodyColSel; c++)
                    Table.Columns[c].UpdateWidth(width);

                pnlGrid.SuspendDrawing();
                PopulateColumns();
                pnlGrid.ResumeDrawing();
            }
            catch (ArgumentOutOfRangeException e)
            {
                MessageBox.Show(MessageBoxIcon.None, e.Message, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Picks the target by editing mode. While headers are edited, it sets caption styles of
        /// editable selected columns. Otherwise it goes to the title editor, the foot editor, or
        /// the selected body cells. The lock check comes before every mode.
        /// </summary>
        public void SetForeColor(Color color)
        {
            if (IsTableLocked) return;
            if (_isEditingHeaders)
            {
                for (int c = _grid.BodyCol; c <= _grid.BodyColSel; c++)
                {
                    Column col = Table.Columns[c];
                    if (CanEditColumn(col))
                    {
                        // The caption style is read, changed and written back through
                        // UpdateCaptionStyle, after which the header row is rebuilt.
                        CellStyle style = col.CaptionStyle;
                        style.ForeColor = color;
                        col.UpdateCaptionStyle(style);
                    }
                }

                PopulateEditingColumnHeaders();
            }
            else if (TitleEditor.IsEditing)
                TitleEditor.SetForeColor(color);
            else if (FootEditor.IsEditing)
                FootEditor.SetForeColor(color);
            else if (_grid.BodyRow < 0)
                return;
            else
            {
                if (_grid.BodyCol < 0) return;
                MutateCellStyle(cs => cs.ForeColor, color, true);
            }
        }
    }
}
