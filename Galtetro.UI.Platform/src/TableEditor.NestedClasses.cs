/*
 * Holds the small scope and helper classes that TableEditor uses to carry state into delegates and
 * background tasks for pasting, consolidation, recalculation, style edits, ledger formulas and
 * validation tooltips. Each class keeps the editor and per-operation values in public fields,
 * which the editor fills in before handing a method of the class to a task, LINQ query or UI call.
 * The async methods give up the UI thread first, do the heavy work on the thread pool, and send
 * every grid update back through Program.MainForm.View.Invoke. The paste flow is the longest:
 * ClipboardPasteState reads and sizes the clipboard table, grows the table if allowed, collects
 * converted values into the shared PasteScope, selects the pasted area through PasteSelection and
 * then commits and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using C1.Win.C1Ribbon;
using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        private sealed partial class StyleLambdas
        {
            /// <summary>
            /// Turns off IsAllowEditOnExistFormula in the style's format. A format is written back
            /// even when the style had none: in that case it starts from a default DataFormat.
            /// </summary>
            internal void DisallowEditOnExistFormula(Galtetro.Model.CellStyle cs)
            {
                Galtetro.Model.DataFormat dataFormat;
                // DataFormat is a value type held in a Nullable, so it cannot be changed in place;
                // it is taken out, changed and assigned back at the end.
                System.Nullable<Galtetro.Model.DataFormat> nullable = cs.Format;

                if (!nullable.HasValue)
                {
                    dataFormat = default(Galtetro.Model.DataFormat);
                }
                else
                {
                    dataFormat = nullable.GetValueOrDefault().Clone();
                }

                dataFormat.IsAllowEditOnExistFormula = false;
                cs.Format = new System.Nullable<Galtetro.Model.DataFormat>(dataFormat);
                return;
            }

            /// <summary>
            /// Reports whether the column's style has a numeric data format. A missing style or a
            /// missing format counts as not numeric.
            /// </summary>
            internal bool IsNumericColumn(Galtetro.Model.Column c)
            {
                // Columns marked MergedSubtotalDivide are never treated as numeric, whatever their
                // format says.
                if (c.SubtotalAttributes != Galtetro.Model.ColumnSubtotal.MergedSubtotalDivide)
                {
                    Galtetro.Model.CellStyle columnStyle = c.Style;
                    System.Nullable<bool> isNumeric;

                    if (columnStyle == null)
                    {
                        isNumeric = default(System.Nullable<bool>);
                    }
                    else
                    {
                        System.Nullable<Galtetro.Model.DataFormat> format = columnStyle.Format;

                        if (!format.HasValue)
                        {
                            isNumeric = default(System.Nullable<bool>);
                        }
                        else
                        {
                            isNumeric = new System.Nullable<bool>(format.GetValueOrDefault().IsNumericFormat());
                        }
                    }

                    // Nullable<bool> with no value gives false here, so both the null-style and
                    // the null-format branches end up non-numeric.
                    return isNumeric.GetValueOrDefault();
                }

                return false;
            }
        }

        /// <summary>
        /// Carries the editor and two lazily built ledger virtual tables into the column-resolving
        /// lambdas of a ledger evaluation context.
        /// </summary>
        private sealed class LedgerEvaluatorScope
        {
            public TableEditor editor;
            public Galtetro.Model.LedgerVirtualTable balanceVirtualTable;
            public Galtetro.Model.LedgerVirtualTable voucherVirtualTable;

            public LedgerEvaluatorScope()
            {
                return;
            }

            /// <summary>
            /// Builds an evaluator for one formula evaluated at one row of the editor's table.
            /// Reference resolution, the data reference manager and the tree-node context all come
            /// from the table's project.
            /// </summary>
            internal Galtetro.Model.FormulaEvaluator CreateEvaluator(string formula, int tableRowIndex)
            {
                Galtetro.Model.FormulaReferenceModelResolver dataReferenceResolver;
                dataReferenceResolver = new Galtetro.Model.FormulaReferenceModelResolver(editor.Table.Project);

                Galtetro.Model.FormulaEvaluationEnvironment env;
                env = new Galtetro.Model.FormulaEvaluationEnvironment
                {
                    Resolver = dataReferenceResolver,
                    RowIndex = tableRowIndex,
                    HostTable = editor.Table,
                    RefManager = editor.Table.Project.DataReferenceManager,
                    RefEvalContext = new Galtetro.Model.DataReferenceEvaluationContext
                    {
                        Project = editor.Table.Project,
                        CurrentTreeNode = editor.Table.TreeNode
                    }
                };
                // The environment is attached after construction, so the formula text and its
                // evaluation context are set separately.
                return new Galtetro.Model.FormulaEvaluator(formula)
                {
                    Env = env
                };
            }

            /// <summary>
            /// Returns a context whose two resolvers map a column id to a column operand of the
            /// balance or voucher virtual table. Each table is built on first use and then cached
            /// in this scope's fields.
            /// </summary>
            internal Galtetro.Model.LedgerVirtualTableEvalContext CreateLedgerEvalContext()
            {
                Galtetro.Model.LedgerVirtualTableEvalContext context;
                context = new Galtetro.Model.LedgerVirtualTableEvalContext();
                context.BalanceTable_ResolveColumn = new Func<Galtetro.DTO.Id64, Galtetro.Model.CellsOperand>(
                    (Galtetro.DTO.Id64 colId) =>
                    {
                        // Only the first lookup builds the empty balance table; later lookups
                        // through this scope reuse the cached instance.
                        if (balanceVirtualTable == null)
                        {
                            balanceVirtualTable = BalanceVirtualTableBuilder.GetEmtpyTable();
                        }

                        // 翻译 DTO ID64 到列业务对象
                        int iCol;
                        // The id value is taken directly as a zero-based column index; for
                        // example, id 3 on a table with 3 columns is out of range and resolves to
                        // null.
                        iCol = (int)colId.Value;
                        Galtetro.Model.Table table = balanceVirtualTable;

                        if (iCol >= 0 && iCol < table.Columns.Count)
                        {
                            return new Galtetro.Model.LedgerVirtualTableColumnOperand(table.Columns[iCol]);
                        }

                        return null;
                    }
                );
                context.VoucherTable_ResolveColumn = new Func<Galtetro.DTO.Id64, Galtetro.Model.CellsOperand>(
                    (Galtetro.DTO.Id64 colId) =>
                    {
                        // Same lazy build and caching as the balance resolver, kept in its own
                        // field.
                        if (voucherVirtualTable == null)
                        {
                            voucherVirtualTable = VoucherVirtualTableBuilder.GetEmtpyTable();
                        }

                        // 翻译 DTO ID64 到列业务对象
                        int iCol;
                        iCol = (int)colId.Value;
                        Galtetro.Model.Table table = voucherVirtualTable;

                        if (iCol >= 0 && iCol < table.Columns.Count)
                        {
                            return new Galtetro.Model.LedgerVirtualTableColumnOperand(table.Columns[iCol]);
                        }

                        return null;
                    }
                );
                return context;
            }
        }

        /// <summary>
        /// Shared between the clipboard paste task and the UI thread: it gathers the (cell, value)
        /// pairs to write and keeps the refresh delegate once it has been created.
        /// </summary>
        private sealed class PasteScope
        {
            public TableEditor editor;
            public List<System.Tuple<Galtetro.Model.Cell, object>> newValues;
            public System.Action refreshAction;

            public PasteScope()
            {
                return;
            }

            /// <summary>
            /// Runs on the UI thread after the batch update. It forces a redraw and rebuilds merged
            /// regions, because the pasted values may change what is shown.
            /// </summary>
            internal void RefreshAfterPaste()
            {
                this.editor.ForceRefresh();
                this.editor.PopulateMerges();
                return;
            }
        }

        /// <summary>
        /// State of one clipboard paste. row and col start as the paste anchor used to size the
        /// table and are then reused as loop counters while values are mapped to cells.
        /// </summary>
        private sealed class ClipboardPasteState
        {
            public List<List<object>> ret;
            public int row;
            public int col;
            public ProgressRuntimeData progressRuntimeData;
            public bool isOnlySelectFormulaArea;
            public TableEditor.PasteScope pasteScope;

            public ClipboardPasteState()
            {
                return;
            }

            /// <summary>
            /// Reads the clipboard into a table of rows, grows the editor's table when the data
            /// reaches past the visible area, converts each value to its target cell's display
            /// type, then commits all values as one command and refreshes on the UI thread.
            /// </summary>
            internal async Task PasteClipboardAsync()
            {
                await System.Threading.Tasks.Task.Delay(1).ConfigureAwait(false);   // 加上配置为false后，才不会切换回原线程

                try
                {
                    // Clipboard parsing runs on a pool thread; any failure shows a message, is
                    // logged and ends the paste with nothing changed.
                    ret = await System.Threading.Tasks.Task.Run<List<List<object>>>(
                        new Func<List<List<object>>>(Galtetro.UI.Controls.ClipboardUtil.GetClipboardAsTable));
                }
                catch (System.Exception e)
                {
                    Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.None,
                        "复制粘贴的数据存在异常，请尝试重新复制粘贴。\r\n异常信息描述: " + e.Message);
                    Galtetro.UI.Controls.LogWriter.Log(e, "解析剪切板上的数据时发生了未预期的异常");
                    return;
                }

                TableEditor editor = pasteScope.editor;

                if (ret != null && ret.Count > 0)
                {
                    // 按授权限制，最大可以扩展的行数
                    int maxExtendRows;
                    // The license sets how many rows may be pasted; for example, 500 copied rows
                    // with a limit of 100 keeps only the first 100.
                    maxExtendRows = SoftwareLicenseManager.GetCurrentLicenseAllowPasteTableRowsCount(ret.Count);

                    // 提前对行做截断，避免在下面逻辑中截断行时却忘了处理列
                    if (maxExtendRows < ret.Count)
                    {
                        List<List<object>> newRet;
                        newRet = new List<List<object>>();

                        for (int i1 = 0; i1 < maxExtendRows; i1++)
                        {
                            newRet.Add(ret[i1]);
                        }

                        ret = newRet;
                    }

                    int extraRows;
                    // Rows needed beyond the visible rows after the anchor; for example, 10 pasted
                    // rows with 6 visible rows after the anchor need 4 new rows, and a negative
                    // result is clamped to 0.
                    extraRows = ret.Count - editor.GetVisibleRowsCountAfterRow(row);

                    if (extraRows < 0)
                    {
                        extraRows = 0;
                    }

                    int extraColumns;
                    // The width of the first clipboard row is taken as the width of the whole
                    // pasted block.
                    extraColumns = (ret[0].Count - editor.GetVisibleColsCountAfterCol(col));

                    if (extraColumns < 0)
                    {
                        extraColumns = 0;
                    }

                    if (extraRows > 0 || extraColumns > 0)
                    {
                        // 行数扩展检查授权和结构调整权限
                        if (extraRows > 0 && !SoftwareLicenseManager.IsAllowAddTableRows(true))
                        {
                            // When row growth is refused, the whole paste stops here, so no column
                            // is added and no value is written.
                            return;
                        }

                        // 列数扩展检查授权和结构调整权限
                        if (extraColumns > 0 && !SoftwareLicenseManager.IsAllowAddColumn(true))
                        {
                            // When column growth is refused, the paste continues without new
                            // columns, and the data that would need them is dropped later by the
                            // column loop bound.
                            extraColumns = 0;
                        }

                        // The total size after growth is checked against the license; going over
                        // it cancels the paste.
                        if (SoftwareLicenseManager.IsTableRowsAndColsOutOfLicenseLimit(
                                editor.Table.Rows.Count + extraRows, editor.Table.Columns.Count + extraColumns))
                        {
                            return;
                        }

                        // Adding rows or columns is a schema change, so a user without schema
                        // permission gets a message and the paste stops.
                        if (!editor.HasSchemaPermission())
                        {
                            Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.None,
                                "您没有表格的结构调整权限，无法通过粘贴生成新的列");
                            return;
                        }
                    }

                    // 先提前对列进行扩展
                    if (extraColumns > 0)
                    {
                        // The existing comment's refresh is marshalled with Invoke because this
                        // code no longer runs on the UI thread after ConfigureAwait(false).
                        editor.Table.Columns.Append(extraColumns);
                        // 不刷新的话，后续代码在使用 grid 时会越界
                        Program.MainForm.View.Invoke(new Action(editor.PopulateColumns));
                    }

                    // 再扩展行
                    if (extraRows > 0)
                    {
                        editor.Table.Rows.Append(extraRows);
                        // 不刷新的话，后续代码在使用 grid 时会越界
                        Program.MainForm.View.Invoke(new Action(editor.PopulateRows));
                    }
                }

                // Progress jumps to 90% once clipboard reading and any table growth are done.
                progressRuntimeData.UpdateProgress(0.9f);

                List<List<object>> pasteData;
                pasteData = ret;

                if (pasteData != null && pasteData.Count > 0)
                {
                    // Records the area to select after pasting; its end indexes default to the
                    // table's last row and column and are tightened when the loops break early.
                    PasteSelection selection = new PasteSelection();
                    selection.pasteState = this;
                    int rowCount;
                    rowCount = pasteData.Count;
                    int innerCount;
                    innerCount = pasteData[0].Count;
                    selection.startRow = editor._grid.BodyRow;
                    selection.startCol = editor._grid.BodyCol;
                    int effectiveRowIndex;
                    effectiveRowIndex = 0;
                    int totalHiddenRowsCount;
                    totalHiddenRowsCount = 0;

                    int rowsCount;
                    rowsCount = editor.Table.Rows.Count;
                    int colsCount;
                    colsCount = editor.Table.Columns.Count;

                    selection.pasteEndRowIndex = rowsCount - 1;
                    selection.pasteEndColIndex = colsCount - 1;

                    // 处理筛选的情况
                    int effectiveEndRowIndex = editor._grid.BodyRowSel; // 选中区域的底行
                    int effectiveEndColIndex = editor._grid.BodyColSel; // 选中区域的右列

                    // 添加检查可编辑属性的逻辑，避免粘贴到ProjectCell
                    bool tableExistFillFormula = editor.IsTableExistFillFormula();

                    // Walks table rows from the anchor. It stops only when every clipboard row has
                    // been used and the current row lies past the selection. A 2-row block pasted
                    // into a 5-row selection is therefore repeated until the selection is filled.
                    for (row = selection.startRow; row < rowsCount; row++)
                    {
                        // 如果 (剪切板数据都已粘贴完毕) 并且 (行索引已经超出了选中区域) 才允许跳出
                        if ((effectiveRowIndex >= rowCount) && (row > effectiveEndRowIndex))
                        {
                            selection.pasteEndRowIndex = row - 1;
                            break;
                        }

                        // Hidden rows, for example rows hidden by a filter, receive no data and
                        // are counted so that they do not use up clipboard rows.
                        if (!editor._grid.BodyGetRow(row).Visible)
                        {
                            totalHiddenRowsCount++;
                            continue;
                        }

                        effectiveRowIndex++;

                        int colcount = 0;
                        // The hidden-column count is reset for each row, because column visibility
                        // does not depend on the row.
                        int totalHiddenColsCount = 0;

                        for (col = selection.startCol; col < colsCount; col++)
                        {
                            if ((colcount >= innerCount) && (col > effectiveEndColIndex))
                            {
                                selection.pasteEndColIndex = col - 1;
                                break;
                            }

                            if (!editor.Table.Columns[col].Visible)
                            {
                                totalHiddenColsCount++;
                                continue;
                            }

                            colcount++;

                            // 剪切板rowIndex
                            int cellItemRow;
                            // Maps the table row to a clipboard row, skipping hidden rows and
                            // wrapping around. For example, with start row 5, row 6 hidden and 2
                            // clipboard rows, table row 7 gives (7-5-1)%2 = 1.
                            cellItemRow = (row - selection.startRow - totalHiddenRowsCount) % rowCount;

                            // 剪切板colIndex
                            int cellItemCol;
                            // The column index is mapped the same way; with start column 2, no
                            // hidden columns and 3 clipboard columns, column 6 gives (6-2-0)%3 =
                            // 1.
                            cellItemCol = (col - selection.startCol - totalHiddenColsCount) % innerCount;

                            Cell cell;
                            cell = editor.Table[row, col];

                            // 添加检查可编辑属性的逻辑，避免粘贴到ProjectCell
                            if (!editor.CanEditCell(cell, tableExistFillFormula, false))
                            {
                                continue;
                            }

                            // Cells inside a merged region other than its top-left cell are not
                            // written.
                            if (editor.Table.MergedCells.Any(m => m.ContainsAndNotTopLeft(cell)))
                            {
                                continue;
                            }

                            // Cells driven by a cell or column formula are left alone unless the
                            // paste was started on a formula-only selection.
                            if (!cell.HasCellFormulaOrColumnFormula || isOnlySelectFormulaArea)
                            {
                                try
                                {
                                    object readObj;
                                    readObj = pasteData[cellItemRow][cellItemCol];

                                    string readObjString;
                                    readObjString = readObj as string;
                                    object readTargetValue;

                                    // Text such as "12.5%" going into a double cell becomes 0.125.
                                    // Percent text going into other cell types goes through the
                                    // normal conversion instead.
                                    if ((readObjString != null) && readObjString.EndsWith("%") &&
                                        double.TryParse(readObjString.TrimEnd('%'), out double percentValue) && cell.DisplayDataType == typeof(double))
                                    {
                                        readTargetValue = percentValue / 100;
                                    }
                                    else if (cell.DisplayDataType == typeof(bool))
                                    {
                                        // For boolean cells only the check-mark string counts as
                                        // true; any other value becomes false.
                                        readTargetValue = ("√".Equals(readObj));
                                    }
                                    else
                                    {
                                        readTargetValue = Cell.ChangeDataTypeImpl(readObj, cell.DisplayDataType);
                                    }

                                    // Any exception while reading or converting a value leaves
                                    // that cell out of the batch, and the paste goes on with the
                                    // next cell.
                                    pasteScope.newValues.Add(Tuple.Create(cell, readTargetValue));
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    // 粘贴后，选中粘贴后的单元格
                    Program.MainForm.View.Invoke(new Action(selection.SelectPastedRange));

                    // All collected values are applied as one command through the table's commands
                    // manager rather than cell by cell.
                    Galtetro.Model.BatchCellUpdateValueCommand updateCommand = new Galtetro.Model.BatchCellUpdateValueCommand(editor.Table,
                        pasteScope.newValues)
                    {
                        IsExistManualInputValue = true
                    };
                    editor.Table.CommandsManager.ExecuteCommand(updateCommand);

                    C1RibbonForm mainView;
                    mainView = Program.MainForm.View;
                    System.Action action;
                    action = pasteScope.refreshAction;

                    // The refresh delegate is created on first use and kept in the paste scope, so
                    // later calls reuse the same instance.
                    if (action == null)
                    {
                        action = new System.Action(pasteScope.RefreshAfterPaste);
                        pasteScope.refreshAction = action;
                    }

                    mainView.Invoke(action);
                }
            }
        }

        /// <summary>
        /// Holds the bounds of the pasted area so the UI thread can select exactly the rows and
        /// columns the paste loops covered.
        /// </summary>
        private sealed class PasteSelection
        {
            public int startRow;
            public int startCol;
            public int pasteEndRowIndex;
            public int pasteEndColIndex;
            public TableEditor.ClipboardPasteState pasteState;

            public PasteSelection()
            {
                return;
            }

            internal void SelectPastedRange()
            {
                this.pasteState.pasteScope.editor.Select(startRow, startCol, this.pasteEndRowIndex, this.pasteEndColIndex);
                return;
            }
        }

        /// <summary>
        /// Used as a predicate over merged regions: it matches regions that cover the cell without
        /// starting at it, which are the cells paste skips.
        /// </summary>
        private sealed class MergeCellMatcher
        {
            public Cell cell;

            public MergeCellMatcher()
            {
                return;
            }

            internal bool IsCoveredByMerge(CellMerge m)
            {
                return m.ContainsAndNotTopLeft(this.cell);
            }
        }

        /// <summary>
        /// Runs a consolidation: settings are validated off the UI thread, then the consolidation
        /// itself runs on the UI thread.
        /// </summary>
        private sealed class ConsolidateScope
        {
            public TableEditor editor;
            public ProgressRuntimeData progressRuntimeData;
            public bool showDataCols;
            public Action consolidateAction;

            public ConsolidateScope()
            {
                return;
            }

            internal async Task ConsolidateAsync()
            {
                await System.Threading.Tasks.Task.Delay(1).ConfigureAwait(false);   // 加上配置为false后，才不会切换回原线程

                // Nothing happens when validation fails; the consolidate delegate is created and
                // cached only on success.
                if (await editor.ValidateConsolidateSettings())
                {
                    C1RibbonForm mainView;
                    mainView = Program.MainForm.View;
                    Action action;
                    action = consolidateAction;

                    if (action == null)
                    {
                        action = new Action(ExecuteConsolidate);
                        consolidateAction = action;
                    }

                    mainView.Invoke(action);
                }
            }

            /// <summary>
            /// Runs on the UI thread through Invoke. It updates progress, runs the consolidation,
            /// and rebuilds the whole grid only if the column count no longer matches the table.
            /// </summary>
            internal void ExecuteConsolidate()
            {
                progressRuntimeData.UpdateProgress(0.9f);
                editor.ExecuteConsolidateImpl(showDataCols);

                if (editor._grid.BodyColsCount != editor.Table.Columns.Count)
                {
                    editor.PopulateTable();
                }
            }
        }

        private sealed class CalculateAllTablesScope
        {
            public TableEditor editor;
            public TaskProgressValueUpdater updater;

            public CalculateAllTablesScope()
            {
                return;
            }

            /// <summary>
            /// Recalculates every table of the current project off the UI thread, then repopulates
            /// the editor's grid on the UI thread.
            /// </summary>
            internal async Task CalculateAllTablesAsync()
            {
                try
                {
                    await Task.Delay(1).ConfigureAwait(false);   // 加上配置为false后，才不会切换回原线程

                    Galtetro.Model.FormulaManagerTransitional fmt = new Galtetro.Model.FormulaManagerTransitional(Galtetro.Model.Project.Current);
                    await fmt.CalculateAllTables(this.updater);

                    Program.MainForm.View.Invoke(new Action(this.editor.PopulateTable));
                }
                finally
                {
                    // The calculating flag on the main form is cleared in finally, so it is reset
                    // even when recalculation or repopulation throws.
                    Program.MainForm.IsInCalculatingAllTable = false;
                }
            }
        }

        private sealed class ConsolidateTableMatcher
        {
            public ConsolidateAttributes attributes;

            public ConsolidateTableMatcher()
            {
                return;
            }

            /// <summary>
            /// Matches the tree node whose id equals the table id stored in the consolidation
            /// attributes.
            /// </summary>
            internal bool IsConsolidateTable(TreeTableNode t)
            {
                return (t.Id == this.attributes.TableId);
            }
        }

        /// <summary>
        /// Sets one style property by reflection, then calls RollBackFormatStyle with the
        /// manual-input flag captured before the change.
        /// </summary>
        private sealed class StyleValueSetter<T>
        {
            public PropertyInfo pi;
            public T value;
            public bool? oldIsAllowManualInput;

            public StyleValueSetter()
            {
                return;
            }

            internal void SetValueAndRestore(CellStyle s)
            {
                this.pi.SetValue(s, this.value);
                // The restore must come after SetValue, so that the old manual-input flag is put
                // back on the style that has just been changed.
                TableEditor.RollBackFormatStyle(s, this.oldIsAllowManualInput);
            }
        }

        /// <summary>
        /// Holds a reflected style property and its new value for a style change, plus the
        /// delegates that set or clear it on cell, column and row styles.
        /// </summary>
        private sealed class StylePropertyScope<T>
        {
            public TableEditor editor;
            public PropertyInfo pi;
            public T value;
            public Action<CellStyle> setValueAction;
            public Action<CellStyle> setColumnValueAction;
            public Action<CellStyle> clearValueAction;
            public Action<CellStyle> clearColumnValueAction;

            public StylePropertyScope()
            {
                return;
            }

            /// <summary>
            /// Checks only the cell in column 0 of the row; the row counts as formula-free when
            /// that cell should not get a column formula.
            /// </summary>
            internal bool HasNoColumnFormula(Row r)
            {
                return (this.editor.Table[r.Index, 0].ShouldApplyColumnFormula() == false);
            }

            internal void ApplyValue(CellStyle s)
            {
                this.pi.SetValue(s, this.value);
                return;
            }

            internal void ApplyColumnValue(CellStyle s)
            {
                this.pi.SetValue(s, this.value);
                return;
            }

            /// <summary>
            /// Clears the property by writing null through reflection.
            /// </summary>
            internal void ClearValue(CellStyle s)
            {
                this.pi.SetValue(s, null);
                return;
            }

            internal void ClearColumnValue(CellStyle s)
            {
                this.pi.SetValue(s, null);
                return;
            }

            internal void ApplyRowValue(CellStyle s)
            {
                this.pi.SetValue(s, this.value);
                return;
            }
        }

        /// <summary>
        /// Clears the property held by the outer scope, then puts back the manual-input flag
        /// captured before the clear.
        /// </summary>
        private sealed class StyleValueClearer<T>
        {
            public bool? oldIsAllowManualInput;
            public TableEditor.StylePropertyScope<T> outer;

            public StyleValueClearer()
            {
                return;
            }

            internal void ClearValueAndRestore(CellStyle s)
            {
                this.outer.pi.SetValue(s, null);
                TableEditor.RollBackFormatStyle(s, this.oldIsAllowManualInput);
            }
        }

        /// <summary>
        /// Writes the outer scope's value again, then puts back the manual-input flag captured
        /// before the write.
        /// </summary>
        private sealed class StyleValueRestorer<T>
        {
            public bool? oldIsAllowManualInput;
            public TableEditor.StylePropertyScope<T> outer;

            public StyleValueRestorer()
            {
                return;
            }

            internal void SetValueAndRestore(CellStyle s)
            {
                this.outer.pi.SetValue(s, this.outer.value);
                TableEditor.RollBackFormatStyle(s, this.oldIsAllowManualInput);
            }
        }

        /// <summary>
        /// Collects the state used to build a validation tooltip as an XML body: the evaluation
        /// context, the table-name filter, the resolver, the index of the current result, and the
        /// map from link hrefs to the references they point to.
        /// </summary>
        private sealed class ValidationTooltipScope
        {
            public TableEditor editor;
            public DataReferenceEvaluationContext drec;
            public string trimmedTableName;
            public XElement xBody;
            public FormulaReferenceModelResolver resolver;
            public int i;
            public Dictionary<string, object> linkDic;

            public ValidationTooltipScope()
            {
                return;
            }

            /// <summary>
            /// Returns a red paragraph whose text has data references replaced in the context drec.
            /// </summary>
            internal XElement CreateRedParagraph(string s)
            {
                return (new XElement("p", new XAttribute("style", "color:red"),
                    this.editor.Table.Project.DataReferenceManager.ReplaceString(s, drec)));
            }


            internal XElement CreateRedNoteParagraph(string s)
            {
                return (new XElement("p", new XAttribute("style", "color:red"),
                    this.editor.Table.Project.DataReferenceManager.ReplaceString(s, drec)));
            }

            /// <summary>
            /// Name match is a plain substring test against the stored trimmed table name.
            /// </summary>
            internal bool NameContainsTableName(TreeTableNode t)
            {
                return t.Name.Contains(this.trimmedTableName);
            }

            /// <summary>
            /// Matches a validation result whose cell is the same object as the grid's current body
            /// cell.
            /// </summary>
            internal bool IsCurrentCell(Tuple<Cell, ValidationResult> t)
            {
                return (ReferenceEquals(t.Item1, this.editor.Table[this.editor._grid.BodyRow, this.editor._grid.BodyCol]));
            }

            internal bool RangeContainsCurrentCell(Tuple<RangeOperand, ValidationResult> t)
            {
                // Inclusive on all four sides, so a range from (2,1) to (4,3) contains the current
                // cell (4,3).
                return t.Item1.TopLeft.Row.Index <= this.editor._grid.BodyRow && t.Item1.TopLeft.Column.Index <= this.editor._grid.BodyCol && this.editor._grid.BodyRow <= t.Item1.BottomRight.Row.Index && this.editor._grid.BodyCol <= t.Item1.BottomRight.Column.Index;
            }

            internal bool IsCurrentColumn(Tuple<Column, ValidationResult> t)
            {
                return t.Item1.Index == this.editor._grid.BodyCol;
            }

            internal bool IsHeaderAboveCurrentCell(Tuple<Cell, ValidationResult> t)
            {
                // Matches a header cell in the current column that starts above the current row
                // and reaches down to it or below, so its header covers the current cell.
                return t.Item1.Column.Index == this.editor._grid.BodyCol && t.Item1.Row.Index < this.editor._grid.BodyRow && t.Item1.GetHeaderLastRow() >= this.editor._grid.BodyRow;
            }

            /// <summary>
            /// Adds the rule note, the equation with one link per reference on each side, and a
            /// coloured pass/fail line with both values, followed by a rule.
            /// </summary>
            internal void AppendValidationResult(ValidationResult vf, string anchorPrefix)
            {
                xBody.Add(new XElement("p", "公式说明：" + vf.Source.Note));
                FormulaEvaluator evaluator;
                evaluator = new FormulaEvaluator(vf.Source.LeftExpr);
                XElement leftop;
                leftop = new XElement("p", "校验等式：");
                Tuple<List<TooltipListener.FormulaTooltipSegment>, string> formulatTooltipSegments;
                formulatTooltipSegments = evaluator.GetFormulaTooltipSegments(resolver, null, vf);

                foreach (var tooltipSegment in formulatTooltipSegments.Item1)
                {
                    leftop.Add(tooltipSegment.PreText);
                    string href;
                    // Left-side hrefs join "l", the prefix, the result index and the anchor
                    // number; for example prefix "c", i 2 and anchor 5 give "lc25".
                    href = string.Format("l{0}{1}{2}", anchorPrefix, i, tooltipSegment.AnchorNumber);
                    leftop.Add(new XElement("a", new XAttribute("href", href), tooltipSegment.Display));
                    // Dictionary.Add throws on a duplicate key, so every href built for one
                    // tooltip must be different.
                    linkDic.Add(href, tooltipSegment.Ref);
                }

                // Item2 is text that comes after the last linked segment and is appended as it is.
                leftop.Add(formulatTooltipSegments.Item2);
                leftop.Add(vf.Source.Operator.Display);
                evaluator = new FormulaEvaluator(vf.Source.RightExpr);
                formulatTooltipSegments = evaluator.GetFormulaTooltipSegments(resolver, null, vf);

                foreach (var tooltipSegment in formulatTooltipSegments.Item1)
                {
                    leftop.Add(tooltipSegment.PreText);
                    string str;
                    // Right-side links start with "r", so they cannot collide with left-side links
                    // that have the same index and anchor.
                    str = string.Format("r{0}{1}{2}", anchorPrefix, i, tooltipSegment.AnchorNumber);
                    leftop.Add(new XElement("a", new XAttribute("href", str), tooltipSegment.Display));
                    linkDic.Add(str, tooltipSegment.Ref);
                }

                leftop.Add(formulatTooltipSegments.Item2);
                xBody.Add(leftop);
                string leftstr;
                leftstr = null;
                string rightstr;
                rightstr = null;

                // A 0 compared with an empty string is shown as 0 on both sides, instead of
                // printing the empty value.
                if (vf.LeftValue.Equals(0d) && vf.RightValue.Equals(string.Empty) || vf.LeftValue.Equals(string.Empty) && vf.RightValue.Equals(0d))
                {
                    leftstr = "0";
                    rightstr = "0";
                }
                else
                {
                    leftstr = ValidationResult.ValueToString(vf.LeftValue);
                    rightstr = ValidationResult.ValueToString(vf.RightValue);
                }

                // Colour and verdict both follow vf.Passed: green for a passed check and red for a
                // failed one.
                xBody.Add(new XElement("p", new XAttribute("style", "color:" + (vf.Passed ? "green" : "red")), "校验" + (vf.Passed ? "正确" : "错误") + "：",
                    leftstr, vf.Source.Operator.Display, rightstr));
                xBody.Add(new XElement("hr"));
            }
        }
    }
}
