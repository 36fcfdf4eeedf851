/*
 * Editing commands for the table editor that connect the grid's cursor and selection to the table
 * model. They paste formats and formulas, copy and paste header-cell and column formulas, build
 * and remove group subtotals and sum rows, run consolidation, and change indentation, alignment
 * and row or column sizes. Most commands first read the grid's body cursor (BodyRow, BodyCol and
 * the selection extent) and return early when there is no cursor or the table is locked. They then
 * change cells, rows or columns in Table and refresh the grid with Populate methods inside
 * BeginUpdate/EndUpdate. Copy commands store a cell or columns in editor state that the matching
 * paste command reads later. The row roles Subtotal and Total and the column flags GroupBy and
 * Total mark generated content, so CancelSubtotal can find and remove it.
 */
using System;
using Galtetro.Model;
using System.Windows.Forms;
using Galtetro.UI.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using C1.Win.C1SplitContainer;
using CellRange = C1.Win.C1FlexGrid.CellRange;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        // 粘贴格式
        public void PasteFormat()
        {
            // Applies the styles of the copied block to the area that starts at the cursor.
            // Clipboard holds the block's top-left cell as Item1 and its bottom-right cell as
            // Item2. The method needs a body cursor, both clipboard corners reporting IsExisting,
            // and an unlocked table.
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            if (this.Clipboard == null || !(this.Clipboard.Item1.IsExisting && this.Clipboard.Item2.IsExisting))
            {
                return;
            }

            if (this.IsTableLocked)
            {
                return;
            }

            var clipboardTable = Clipboard.Item1.Row.Table;

            int rowIndexFrom = Clipboard.Item1.Row.Index;
            int columnIndexFrom = this.Clipboard.Item1.Column.Index;
            // Block size comes from the two corners: corners at (2,1) and (3,3) give rowSpan 2 and
            // colSpan 3.
            int rowSpan = this.Clipboard.Item2.Row.Index - rowIndexFrom + 1;
            int colSpan = this.Clipboard.Item2.Column.Index - columnIndexFrom + 1;

            int rowIndexTo = this._grid.BodyRow;
            // The target is at least the size of the copied block, grows to the selection when the
            // selection is larger, and is cut at the table edge. Example: rowSpan 2, selection
            // rows 4 to 8, 10 table rows gives min(max(2, 5), 10 - 4) = 5 rows.
            int rowRepeatCount = Math.Min(Math.Max(rowSpan, this._grid.BodyRowSel - rowIndexTo + 1), this.Table.Rows.Count - rowIndexTo);
            int columnIndexTo = this._grid.BodyCol;
            int colRepeatCount = Math.Min(Math.Max(colSpan, this._grid.BodyColSel - columnIndexTo + 1), this.Table.Columns.Count - columnIndexTo);

            for (int i = 0; i < rowRepeatCount; i++)
            {
                for (int j = 0; j < colRepeatCount; j++)
                {
                    // The modulo tiles the copied block across a larger target. With rowSpan 2,
                    // target offsets 0 to 4 read source offsets 0, 1, 0, 1, 0. Because % binds
                    // before +, only the offset is wrapped.
                    Cell srcCell = clipboardTable[rowIndexFrom + i % rowSpan, columnIndexFrom + j % colSpan];
                    Cell destCell = this.Table[rowIndexTo + i, columnIndexTo + j];

                    // Cells in columns or rows the editor does not allow to be edited keep their
                    // style, and the loop moves on.
                    if (!this.CanEditColumn(destCell.Column) || !this.CanEditRow(destCell.Row))
                    {
                        continue;
                    }
                    // Inside one table the source style object is passed straight to UpdateStyle.
                    // In the other branch, a null source style passes null.
                    if (object.ReferenceEquals(this.Table, clipboardTable))
                    {
                        destCell.UpdateStyle(srcCell.Style);
                    }
                    else
                    {
                        // 复制样式到另一张表时，需要把样式添加到目标表的样式列表中。
                        CellStyle newStyle =
                            srcCell.Style == null
                            ? null
                            : Table.CellStyles.MutateAndGet(null, cs => cs.CopyFrom(srcCell.Style));
                        destCell.UpdateStyle(newStyle);
                    }
                }
            }

            // The grid is repainted once, after every target cell has been handled.
            this._grid.Invalidate();
        }

        // 粘贴公式
        public void PasteFormula()
        {
            // Pastes the formula of the clipboard's first cell into each visible cell of the grid
            // selection. Only Item1 is read, so a multi-cell copy pastes that one formula
            // everywhere.
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }
            if (this.IsTableLocked)
            {
                return;
            }

            try
            {
                if (this.Clipboard == null)
                {
                    return;
                }

                Cell clipboardCell = this.Clipboard.Item1;
                string clipboardFormula = clipboardCell.Formula;

                // 如果剪贴板中只是一个空白单元格，则不做任何其它的事。
                if (string.IsNullOrWhiteSpace(clipboardFormula))
                {
                    return;
                }

                // Rows hidden in the grid are skipped. Each target cell has its own try, so a cell
                // that fails is left as it was and the remaining cells are still processed.
                CellRange range = this._grid.BodySelection;
                for (int i = range.TopRow; i <= range.BottomRow; i++)
                {
                    if (!this._grid.BodyGetRow(i).IsVisible)
                    {
                        continue;
                    }

                    for (int j = range.LeftCol; j <= range.RightCol; j++)
                    {
                        try
                        {
                            // Example: with the source at (2,3), target (2,5) gets references
                            // rewritten by the evaluator, while target (4,5) gets the formula text
                            // unchanged.
                            bool isRelativeRaw = clipboardCell.Row.Index == i; // 是否和原始公式同一行
                            bool isRelativeColumn = clipboardCell.Column.Index == j; // 是否和原始公式同一列

                            Cell dst = this.Table[i, j];

                            {
                                // A new evaluator and resolver are built for each cell from the
                                // original text. Each paste therefore starts from the source
                                // formula, not from an earlier target's result.
                                FormulaEvaluator evaluator = new FormulaEvaluator(clipboardFormula);
                                FormulaReferenceModelResolver resolver = new FormulaReferenceModelResolver(Model.Project.Current);

                                if (isRelativeRaw || isRelativeColumn)
                                {
                                    // 仅相同行或相同列时才进行相对引用，其它情况直接使用原公式
                                    string formula = evaluator.PasteFormula(resolver, clipboardCell, dst);
                                    dst.UpdateFormula(formula);
                                }
                                else
                                {
                                    dst.UpdateFormula(clipboardFormula);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // The formula context is refreshed once, after the whole selection is written.
                this.SetFormulaContext();
            }
            catch (ArgumentOutOfRangeException) // 选择了超过表格范围的区域
            {
            }
        }

        // 复制表头单元格公式
        public void CopyHeaderCellFormula()
        {
            // Stores the cursor cell as the source that PasteHeaderCellFormula reads later.
            this.CopiedHeaderCell = this.Table[this._grid.BodyRow, this._grid.BodyCol];
        }

        // 粘贴表头单元格公式
        public void PasteHeaderCellFormula()
        {
            // Applies the stored cell's header formula to each selected column in the cursor row,
            // rewritten by the evaluator for each target. Errors are handled per column: a message
            // is shown, or nothing for a wildcard-without-row error, and the loop continues with
            // the next column.
            if (!this.CopiedHeaderCell.HasHeaderFormula)
            {
                return;
            }

            for (int i = this._grid.BodySelection.LeftCol; i <= this._grid.BodySelection.RightCol; i++)
            {
                Cell dst = this.Table[this._grid.BodyRow, i];

                FormulaReferenceModelResolver resolver = new FormulaReferenceModelResolver(Project.Current);
                try
                {
                    FormulaEvaluator evaluator = new FormulaEvaluator(this.CopiedHeaderCell.HeaderFormula);

                    string formula = evaluator.PasteHeaderCellFormula(resolver, this.CopiedHeaderCell, dst);
                    dst.UpdateHeaderFormula(formula);
                    // The table is repopulated after every successful column, so N selected
                    // columns can trigger up to N repopulations.
                    this.PopulateTable();
                }
                catch (FormulaBadReferenceException)
                {
                    MessageBox.Show(MessageBoxIcon.None, "引用不存在", MessageBoxButtons.OK);
                }
                catch (FormulaColumnWildcardNoRowException)
                {
                }
                catch (FormulaTypeMismatchException)
                {
                    MessageBox.Show(MessageBoxIcon.None, "参数类型错误", MessageBoxButtons.OK);
                }
                catch (FormulaException ex)
                {
                    MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK);
                }
            }
        }

        // 复制若干个列
        public void CopyColumns()
        {
            // Replaces the previous copy with the columns whose index lies between the selection's
            // left and right bounds, kept in table order.
            this.CopiedColumns.Clear();
            this.CopiedColumns.AddRange(this.Table.Columns.Where(c => c.Index >= this._grid.BodySelection.LeftCol && c.Index <= this._grid.BodySelection.RightCol));
        }

        // 复制列公式
        public void CopyColumnFormula()
        {
            // Only the leftmost selected column is stored as the source for PasteColumnFormula.
            this.CopiedColumn = this.Table.Columns[this._grid.BodySelection.LeftCol];
        }

        // 粘贴列公式
        public void PasteColumnFormula()
        {
            // Works like PasteHeaderCellFormula, but on column formulas for every selected column.
            // Any other exception is also caught here, logged and shown, so one failing column
            // does not stop the others.
            if (!CopiedColumn.HasFormula)
            {
                return;
            }

            for (int i = this._grid.BodySelection.LeftCol; i <= this._grid.BodySelection.RightCol; i++)
            {
                Column dst = this.Table.Columns[i];

                FormulaReferenceModelResolver resolver = new FormulaReferenceModelResolver(Project.Current);
                try
                {
                    FormulaEvaluator evaluator = new FormulaEvaluator(this.CopiedColumn.Formula);

                    string formula = evaluator.PasteColumnFormula(resolver, this.CopiedColumn, dst);
                    dst.UpdateFormula(formula);
                    this.PopulateTable();
                }
                catch (FormulaBadReferenceException)
                {
                    MessageBox.Show(MessageBoxIcon.None, "引用不存在", MessageBoxButtons.OK);
                }
                catch (FormulaColumnWildcardNoRowException)
                {
                }
                catch (FormulaTypeMismatchException)
                {
                    MessageBox.Show(MessageBoxIcon.None, "参数类型错误", MessageBoxButtons.OK);
                }
                catch (FormulaException ex)
                {
                    MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK);
                }
                catch (Exception ex)
                {
                    LogWriter.Log(ex);
                    MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK);
                }
            }
        }

        // 合并报表
        public async Task EditConsolidateSettings()
        {
            // 检查授权文件是否有合并报表功能以及合并报表是否允许。
            if (SoftwareLicenseManager.IsConsolidateOutOfLicenseLimit())
            {
                return;
            }

            if (IsTableLocked)
            {
                return;
            }

            // The dialog edits this table's consolidation settings. Consolidation runs only when
            // the dialog closes with OK, and then with showDataCols set to true.
            ConsolidateSettingsEditor editor = new ConsolidateSettingsEditor { Table = this.Table };
            DialogResult result = await editor.ShowDialog();

            if (result != DialogResult.OK)
            {
                return;
            }
            await ExecuteConsolidate(true);
        }

        // 执行合并报表域中的合并操作
        public async Task ExecuteConsolidate(bool showDataCols)
        {
            // 检查授权文件是否有合并报表功能以及合并报表是否允许。
            if (SoftwareLicenseManager.IsConsolidateOutOfLicenseLimit())
            {
                return;
            }

            // The progress display is set once to a single step message at 0.8. Consolidate on the
            // current table is then run as the work delegate of the progress dialog.
            ProgressForm2 progressForm = new ProgressForm2(new ProgressDisplayValueConverter_SmoothByTime(0.1f));
            ProgressRuntimeData progressRuntimeData = new ProgressRuntimeData();
            progressRuntimeData.NextStep("正在执行合并报表，请稍候...");
            progressRuntimeData.UpdateProgress(0.8f);
            await progressForm.ShowDialog(
                progressRuntimeData,
                async () => { await this.Consolidate(this.Table, showDataCols, progressRuntimeData); },
                1000);
        }

        // 分组统计
        public void Subtotal()
        {
            // Groups by the selected column range. Earlier subtotal rows and GroupBy flags are
            // cleared first, then columns BodyCol through BodyColSel are flagged GroupBy, and then
            // SubtotalImpl builds the rows. Columns flagged Total keep that flag, because
            // CancelSubtotal resets only GroupBy.
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }
            if (this.IsTableLocked)
            {
                return;
            }

            CancelSubtotal();
            
            for (int i = _grid.BodyCol; i <= _grid.BodyColSel; i++)
                this.Table.Columns[i].UpdateSubtotalAttribs(ColumnSubtotal.GroupBy);

            SubtotalImpl();
        }

        // 分组统计实现，这个方法被导出插件代码所调用。
        public void SubtotalImpl()
        {
            // An empty table returns here, before BeginUpdate and BeginBatchUpdateValue, so no
            // update scope is left open.
            if (this.Table.Rows.Count == 0)
            {
                return;
            }

            this._grid.BeginUpdate();
            BeginBatchUpdateValue();

            // Rows are sorted before grouping, and all later index arithmetic works on the sorted
            // order.
            this.SortAscending();

            CellStyle centerAlignStyle = this.Table.CellStyles.MutateAndGet(this.Table.DefaultStyle, cs => { cs.Align = CellTextAlign.MiddleCenter; });

            List<Column> orderedSubtotalGroupByColumns = this.Table.Columns.Where(c => c.SubtotalAttributes == ColumnSubtotal.GroupBy).ToList();
            List<int> groupByIndexes = orderedSubtotalGroupByColumns.Select(gb => gb.Index).ToList();

            // Rows are grouped by the list of their group-by cells, compared by value through
            // CellListByValueEqualsComparer. LINQ GroupBy keeps groups in order of first
            // appearance and keeps each group's rows in table order, so Last() is the group's
            // bottom row.
            List<IGrouping<List<Cell>, Row>> subtotalGroups =
                this.Table.Rows
                        .GroupBy(row => groupByIndexes.Select(i => this.Table[row.Index, i]).ToList(), CellListByValueEqualsComparer.Instance)
                        .ToList();

            IEnumerable<int> sumColumnIndexes = this.Table.Columns.Where(c => c.SubtotalAttributes == ColumnSubtotal.Total).Select(c => c.Index);

            // add subtotal row for each group
            Cell firstAffectedCell;
            // Each group gets one Subtotal row inserted directly after its last row, copying that
            // row's height. Row indexes are read from the row objects when the loop reaches each
            // group, which is after the inserts for earlier groups.
            foreach (IGrouping<List<Cell>, Row> subtotalGroup in subtotalGroups)
            {
                Row lastRow = subtotalGroup.Last();

                int subtotalRowIndex = lastRow.Index + 1;

                this.Table.Rows.Insert(subtotalRowIndex, 1);

                this.Table.Rows[subtotalRowIndex].UpdateRole(RowRole.Subtotal);
                this.Table.Rows[subtotalRowIndex].UpdateHeight(this.Table.Rows[subtotalRowIndex - 1].Height);
                // subtotal onlt group by cell
                firstAffectedCell = this.Table[subtotalRowIndex, orderedSubtotalGroupByColumns.First().Index];

                // With several group-by columns, the merge covers every column from the first
                // group-by column to the last. The label is a string formula joining the key
                // values: keys A and X give "A X 小计", and a null value adds an empty part.
                if (orderedSubtotalGroupByColumns.Count > 1)
                {
                    this.Table.MergeCells(subtotalRowIndex, orderedSubtotalGroupByColumns[0].Index, subtotalRowIndex, orderedSubtotalGroupByColumns.Last().Index);
                }
                firstAffectedCell.UpdateFormula("\"" + string.Join(" ", subtotalGroup.Key.Select(c => c.Value?.ToString())) + " 小计\"");
                firstAffectedCell.UpdateStyle(centerAlignStyle);
            }

            // The last existing Total row is reused as the grand-total row; if there is none, a
            // row is appended at the bottom. When called from Subtotal, CancelSubtotal has already
            // removed the Total rows, so a new row is appended.
            Row bottomRow = this.Table.Rows.LastOrDefault(r => r.Role == RowRole.Total);

            if (bottomRow == null)
            {
                this.Table.Rows.Append(1);
                bottomRow = this.Table.Rows[this.Table.Rows.Count - 1];
            }
            int bottomRowIndex = bottomRow.Index;

            this.Table.Rows[bottomRowIndex].UpdateRole(RowRole.Total);
            // total only group by cell
            firstAffectedCell = this.Table[bottomRowIndex, orderedSubtotalGroupByColumns.First().Index];
            if (orderedSubtotalGroupByColumns.Count > 1)
            {
                this.Table.MergeCells(bottomRowIndex, orderedSubtotalGroupByColumns[0].Index, bottomRowIndex, orderedSubtotalGroupByColumns.Last().Index);
            }
            firstAffectedCell.UpdateFormula("\"总计\"");
            firstAffectedCell.UpdateStyle(centerAlignStyle);

            // Each Total-flagged column gets a Sum over the whole column. With RowOwnerLoad, the
            // reference names that column's cells in the first and last rows instead of the column
            // id. The row count read here already includes the inserted subtotal and total rows.
            foreach (int sumColumnIndex in sumColumnIndexes)
            {
                string formula = null;

                // SUM([总计列值])
                if (this.Table.RowOwnerLoad)
                {
                    formula = string.Format("Sum([3:{0}:{1}:{2}])", this.Table.Id, this.Table[0, sumColumnIndex].Id, this.Table[this.Table.Rows.Count - 1, sumColumnIndex].Id);
                }
                else
                {
                    formula = string.Format("Sum([2:{0}:{1}])", this.Table.Id, this.Table.Columns[sumColumnIndex].Id);
                }
                this.Table[bottomRowIndex, sumColumnIndex].UpdateFormula(formula);
            }

            // subtotal group row, update formula after cell added
            foreach (IGrouping<List<Cell>, Row> subtotalGroup in subtotalGroups)
            {
                Row firstRow = subtotalGroup.First();
                Row lastRow = subtotalGroup.Last();
                // Each subtotal is a SumIf whose condition compares every group-by column with
                // that column's cell in the group's first row, joined with AND. Two group-by
                // columns give "<refA>=<cellA>AND<refB>=<cellB>". The row index uses the same
                // lastRow.Index + 1 expression as the first pass.
                int subtotalRowIndex = lastRow.Index + 1;
                foreach (int sumColumnIndex in sumColumnIndexes)
                {
                    string total = string.Join("AND", orderedSubtotalGroupByColumns.Select(gb =>
                    {
                        string leftHand = null;
                        if (this.Table.RowOwnerLoad)
                        {
                            leftHand = string.Format("[3:{0}:{1}:{2}]", this.Table.Id, this.Table[0, gb.Index].Id, this.Table[this.Table.Rows.Count - 1, gb.Index].Id);
                        }
                        else
                        {
                            leftHand = string.Format("[2:{0}:{1}]", this.Table.Id, gb.Id);
                        }
                        string rightHand = string.Format("[1:{0}:{1}]", this.Table.Id, this.Table[firstRow.Index, gb.Index].Id);
                        return string.Format("{0}={1}", leftHand, rightHand);
                    }));
                    string formula = string.Format("SumIf({0},[2:{1}:{2}])", total, this.Table.Id, this.Table.Columns[sumColumnIndex].Id);
                    this.Table[subtotalRowIndex, sumColumnIndex].UpdateFormula(formula);
                }
            }

            // The batch is closed before calculation, so all new formulas are in place. Rows and
            // merges are repopulated from the calculated table, and EndUpdate comes last so the
            // grid redraws once.
            EndBatchUpdateValue();
            // The labels and sums are formulas: the table is calculated so that they show.
            CalcCurrentTable();
            PopulateRows();
            PopulateMerges();

            this._grid.EndUpdate();
            this.DoLayout();
        }

        // 横向合计
        public void SumColumns()
        {
            // Delegates the horizontal sum to Table.SumColumns and passes it a label column. That
            // is the first column, unless its style type is double; then it is the first visible
            // column with no type or string type, falling back to the first column.
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }
            if (this.IsTableLocked)
            {
                return;
            }

            try
            {
                // Drawing is suspended inside the try. The finally therefore ends the grid update,
                // lays out and resumes drawing after a TableModelException is shown, and also when
                // another exception passes out.
                this.pnlGrid.SuspendDrawing();

                this._grid.BeginUpdate();
                Column firstColumn = this.Table.Columns[0];
                if (firstColumn.Style?.DataType == typeof(double))
                {
                    firstColumn = this.Table.Columns.FirstOrDefault(c => c.Visible && (c.Style == null || c.Style.DataType == null || c.Style.DataType == typeof(string))) ?? firstColumn;
                }
                this.Table.SumColumns(firstColumn);
                PopulateRows();
                PopulateMerges();
            }
            catch (TableModelException ex)
            {
                MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK);
            }
            finally
            {
                this._grid.EndUpdate();
                this.DoLayout();

                this.pnlGrid.ResumeDrawing();
            }
        }

        // 插入带有对下方列求和公式的行
        public void SumColumnsHeaderCell()
        {
            // Writes a 合计 row for the header block of the cursor row. GetHeaderLastRow on the
            // column-0 cell gives the block end. With cursor row 2 and block end 5,
            // Skip(3).Take(3) searches rows 3, 4 and 5 for the last Total row.
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }
            if (this.IsTableLocked)
            {
                return;
            }

            BeginBatchUpdateValue();

            // 总计行在当前字段行的下方
            int currentRowIndex = this._grid.BodyRow;
            int headerLastRow = this.Table[currentRowIndex, 0].GetHeaderLastRow();
            Row subtotalRow = this.Table.Rows.Skip(currentRowIndex + 1).Take(headerLastRow - currentRowIndex).LastOrDefault(r => r.Role == RowRole.Total);

            // 如果不存在对应的总计行，那么应该自动插入一行。
            if (subtotalRow == null)
            {
                // When no Total row is found, one is inserted right after the block (row 6 in the
                // example). Grid rows are repopulated before the new row is read back.
                this.Table.Rows.Insert(headerLastRow + 1, 1);
                PopulateRows();
                subtotalRow = this.Table.Rows[headerLastRow + 1];
            }

            int bodyColSelIndex = this._grid.BodyCol;
            int colIndex = this._grid.BodyColSel;

            // Column 0 of the total row gets the label. Its centered style is registered in the
            // table's style list through MutateAndGet.
            Cell c = this.Table[subtotalRow.Index, 0];
            c.UpdateFormula("\"合计\"");
            c.UpdateStyle(this.Table.CellStyles.MutateAndGet(this.Table.DefaultStyle, cs => { cs.Align = CellTextAlign.MiddleCenter; }));

            subtotalRow.UpdateRole(RowRole.Total);
            // The last detail-type row in the same range decides which columns get sums. Each sum
            // refers by id to the cursor-row cell of that column. Without such a row, only the
            // label and the Total role are set.
            Row dataRow = this.Table.Rows.Skip(currentRowIndex + 1).Take(headerLastRow - currentRowIndex).LastOrDefault(r => r.Role == RowRole.Detail || r.Role == RowRole.ListDetail || r.Role == RowRole.FillerDetail);
            if (dataRow != null)
            {
                for (int i = 0; i < this.Table.Columns.Count; i++)
                {
                    Column column = this.Table.Columns[i];
                    // format needed, becasue some number valued column, is fill in text like "略"
                    if (this.Table[dataRow.Index, column.Index].DisplayFormat.IsNumericFormat())
                    {
                        string formula = string.Format("SUM([6:{0}:{1}])", this.Table.Id, this.Table[currentRowIndex, i].Id);
                        this.Table[subtotalRow.Index, i].UpdateFormula(formula);
                    }
                }
            }

            // The value batch is closed before row heights are refreshed.
            EndBatchUpdateValue();
            PopulateRowsHeight();
        }

        // 取消分组统计
        public void CancelSubtotal()
        {
            // Removes every row with the Subtotal or Total role, whether made by SubtotalImpl or
            // SumColumnsHeaderCell. It then resets GroupBy flags to None and keeps Total flags, so
            // a later Subtotal sums the same columns.
            if (this.IsTableLocked)
            {
                return;
            }

            this._grid.BeginUpdate();
            // Rows are copied with ToList, so removing rows does not alter the sequence being
            // enumerated.
            foreach (Row row in this.Table.Rows.ToList())
            {
                if (row.Role == RowRole.Subtotal || row.Role == RowRole.Total)
                {
                    row.Remove();
                }
            }
            PopulateRows();
            this._grid.EndUpdate();

            foreach (Column column in this.Table.Columns)
            {
                if (column.SubtotalAttributes == ColumnSubtotal.GroupBy)
                {
                    column.UpdateSubtotalAttribs(ColumnSubtotal.None);
                }
            }

            // Merges and layout are refreshed after the flags change, outside the BeginUpdate
            // block.
            PopulateMerges();
            this.DoLayout();
        }

        // 取消横向合计
        public void CancelSumColumns()
        {
            if (this.IsTableLocked)
            {
                return;
            }

            this._grid.BeginUpdate();
            // Table.CancelSumColumns does the model work; the editor only repopulates rows and
            // lays out again.
            this.Table.CancelSumColumns();
            PopulateRows();
            this._grid.EndUpdate();
            this.DoLayout();
        }

        // 结束可能正在输入中的输入状态。对表格的各类单元格而言，
        // 必须在改变表格结构之前结束数据输入状态，否则在表格
        // 输入过程中对表格结构进行修改时容易出错。
        public void FinishEditorInputStatus(bool isCancel = false)
        {
            // Closes open input in a fixed order: title editor, foot editor, then the grid's cell
            // editor. When FinishEditing(false) returns false, the edit is cancelled with
            // FinishEditing(true) so the editor still closes. Errors are logged, not thrown.
            if (this.Table == null)
            {
                return;
            }
            this.TitleEditor.FinishEditorInputStatus(isCancel);
            this.FootEditor.FinishEditorInputStatus(isCancel);

            try
            {
                if (this._grid.Editor != null)
                {
                    if (isCancel)
                    {
                        this._grid.FinishEditing(true);
                    }
                    else
                    {
                        if (!this._grid.FinishEditing(false))
                        {
                            this._grid.FinishEditing(true); // 使得ComboBox下拉框可以收起
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, "结束表格的编辑输入状态时发生了未预期的异常");
            }
        }

        /// <summary>
        /// 打开查找替换对话框
        /// </summary>
        public void Find()
        {
            // Opens the dialog with false and, unlike Replace, without the cursor or lock checks.
            this.ShowReplaceForm(false);
        }

        public void Replace()
        {
            // Replace needs a body cursor and an unlocked table before it opens the dialog with
            // true.
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }
            if (this.IsTableLocked)
            {
                return;
            }
            this.ShowReplaceForm(true);
        }

        public void Indent()
        {
            if (this.IsTableLocked)
            {
                return;
            }
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            // In a HeaderDetail row, unless a header cell is being selected, the margin is read
            // from the next row. The new margin is the old one plus MAX_ROW_CONVERT_NUM, applied
            // through MutateCellStyle.
            int rowIndex = this._grid.BodyRow;
            if (!this._isSelectingHeaderCell && this.Table.Rows[rowIndex].Role == RowRole.HeaderDetail)
            {
                rowIndex++;
            }

            int originIndent = Table[rowIndex, this._grid.BodyCol].DisplayMargin;
            this.MutateCellStyle(cs => cs.Margin, originIndent + MAX_ROW_CONVERT_NUM);
        }

        public void Unindent()
        {
            if (this.IsTableLocked)
            {
                return;
            }
            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            // Mirrors Indent, except that the margin drops by the same step and stops at 0, so a
            // margin smaller than the step becomes 0.
            int rowIndex = this._grid.BodyRow;
            if (!this._isSelectingHeaderCell && this.Table.Rows[rowIndex].Role == RowRole.HeaderDetail)
            {
                rowIndex++;
            }

            int originIndent = Table[rowIndex, this._grid.BodyCol].DisplayMargin;
            this.MutateCellStyle(cs => cs.Margin, Math.Max(0, originIndent - MAX_ROW_CONVERT_NUM));
        }

        #region 格式top

        /// <summary>
        /// Each alignment handler passes one fixed CellTextAlign to SetAlign; none of them checks
        /// the lock or the cursor here.
        /// </summary>
        public void RibbonTopLeftClicked()
        {
            SetAlign(CellTextAlign.TopLeft);
        }

        public void RibbonTopCenterClicked()
        {
            SetAlign(CellTextAlign.TopCenter);
        }

        public void RibbonTopRightClicked()
        {
            SetAlign(CellTextAlign.TopRight);
        }

        public void RibbonMiddleLeftClicked()
        {
            SetAlign(CellTextAlign.MiddleLeft);
        }

        public void RibbonMiddleCenterClicked()
        {
            SetAlign(CellTextAlign.MiddleCenter);
        }

        public void RibbonMiddleRightClicked()
        {
            SetAlign(CellTextAlign.MiddleRight);
        }

        public void RibbonBottomLeftClicked()
        {
            SetAlign(CellTextAlign.BottomLeft);
        }

        public void RibbonBottomCenterClicked()
        {
            SetAlign(CellTextAlign.BottomCenter);
        }

        public void RibbonBottomRightClicked()
        {
            SetAlign(CellTextAlign.BottomRight);
        }

        public void RibbonIncreaseRowHeightClicked()
        {
            if (this.IsTableLocked)
            {
                return;
            }

            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            // 改变选中行的高度
            int height = this.Table.Rows[this._grid.BodyRow].Height;
            // Height goes up by 5 from the cursor row's current height, and SetRowHeight receives
            // the new value.
            SetRowHeight(height + 5);
        }

        public void RibbonDecreaseRowHeightClicked()
        {
            if (this.IsTableLocked)
            {
                return;
            }

            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            // 改变选中行的高度
            int height = this.Table.Rows[this._grid.BodyRow].Height;
            // Same step of 5, downward from the cursor row's current height.
            SetRowHeight(height - 5);
        }

        public void RibbonIncreaseColumnWidthClicked()
        {
            if (this.IsTableLocked)
            {
                return;
            }

            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            // 改变选中列的宽度
            int width = this.Table.Columns[this._grid.BodyCol].Width;
            // Width changes by 5 from the cursor column's current width, and SetColumnWidth
            // receives the new value.
            this.SetColumnWidth(width + 5);
        }

        public void RibbonDecreaseColumnWidthClicked()
        {
            if (this.IsTableLocked)
            {
                return;
            }

            if (this._grid.BodyRow < 0)
            {
                return;
            }
            if (this._grid.BodyCol < 0)
            {
                return;
            }

            // 改变选中列的宽度
            int width = this.Table.Columns[this._grid.BodyCol].Width;
            // Same step of 5, downward from the cursor column's current width.
            this.SetColumnWidth(width - 5);
        }

        #endregion 格式top
    }
}
