/*
 * Handles the click and state-query events for the table editor's toolbar and context-menu
 * commands. Each Click handler either delegates to an editor method or works directly on the
 * current grid selection and the Table model. Each CommandStateQuery handler sets the command's
 * text, image, visibility and enabled state. It decides from license checks, HasSchemaPermission,
 * row-owner settings and the shape of the current selection. Many queries hide a command when the
 * selection spans two or more columns. The subtotal command is the largest piece: it builds a new
 * sibling table whose columns are formulas over the current table, then adds that table to the
 * project hierarchy tree.
 */
using System;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1Command;
using Galtetro.Model;
using C1.Win.C1Input;
using Galtetro.UI.Controls;
using C1.Win.C1Editor;
using System.Web;
using System.Dynamic;
using System.Net.Http;
using System.IO.Compression;
using Newtonsoft.Json;
using Galtetro.PlatformResource;

using Dapper;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// Builds a summary table next to the current one. Column 0 holds a Distinct formula over
        /// the breakdown column, which is the column under the cursor. Each other column holds a
        /// SumIf formula for one double-typed source column. For example, a source with two double
        /// columns gets 1 + 2 = 3 appended columns. The new node is then inserted into the
        /// hierarchy tree and selected.
        /// </summary>
        void CmdSubtotalTable_Click(object sender, ClickEventArgs e)
        {
            // When the hierarchy node limit is reached, the handler returns before any table or
            // tree node is created.
            if (SoftwareLicenseManager.IsProjectHierarchyTreeNodesCountOutOfLimit(null))
            {
                return;
            }

            TreeTableNode node;
            // A root table gets its sibling through the group and a child table through its
            // parent. Both use Index + 1, so the new table lands directly after the current one.
            if (Table.TreeNode.IsRoot)
            {
                node = Table.TreeNode.Group.InsertRootTable(Table.TreeNode.Index + 1, InitTableMode.AntiBalance);
            }
            else
            {
                node = Table.TreeNode.Parent.InsertChildTable(Table.TreeNode.Index + 1, InitTableMode.AntiBalance);
            }
            // _grid.BodyCol is used directly as an index into Table.Columns, so the body column
            // under the cursor decides the grouping.
            var breakdownColumn = Table.Columns[_grid.BodyCol];
            node.Name = Table.TreeNode.Name + "分类汇总表（按" + breakdownColumn.CaptionDisplay + "）";
            // Every column whose style DataType is double is summed, and columns with a null Style
            // are skipped by the null-conditional. If the breakdown column is itself double, it
            // appears both as column 0 and as a summed column.
            var sumColumns = Table.Columns.Where(c => c.Style?.DataType == typeof(double)).ToList();

            var t = node.Table;

            t.Title.TitleCell.Value = node.Name;
            TableStyleBrushImpl(Table, t);
            // The summary table gets exactly one header row, sized at the table's default row
            // height.
            t.HeaderHeights = new[] { t.Rows.DefaultHeight };
            t.Columns.Append(1 + sumColumns.Count);

            var column = t.Columns[0];
            // The formula names the source column by table Id and column Id rather than by
            // position, so it keeps pointing at that column by identity.
            column.UpdateFormula($"Distinct([2:{Table.Id}:{breakdownColumn.Id}])");
            column.UpdateCaption(breakdownColumn.Caption);
            // Only DataType and Format are carried over, applied on top of the new table's
            // DefaultStyle. With no source style, column 0 keeps the default style.
            var oldStyle = breakdownColumn.Style;
            if (oldStyle != null)
            {
                t.Columns[0].UpdateStyle(t.CellStyles.MutateAndGet(t.DefaultStyle, cs =>
                {
                    cs.DataType = oldStyle.DataType;
                    cs.Format = oldStyle.Format;
                }));
            }

            for (int i = 0; i < sumColumns.Count; i++)
            {
                column = t.Columns[1 + i];
                // Each SumIf ties three things together: the source breakdown column, this table's
                // own column 0 (named by t.Id), and the i-th source sum column. The summed columns
                // therefore depend on the Distinct column created above.
                column.UpdateFormula($"SumIf([2:{Table.Id}:{breakdownColumn.Id}]=[4:{t.Id}:{t.Columns[0].Id}],[2:{Table.Id}:{sumColumns[i].Id}])");
                column.UpdateCaption(sumColumns[i].Caption);
                oldStyle = sumColumns[i].Style;
                if (oldStyle != null)
                {
                    column.UpdateStyle(t.CellStyles.MutateAndGet(t.DefaultStyle, cs =>
                    {
                        cs.DataType = oldStyle.DataType;
                        cs.Format = oldStyle.Format;
                        // Summed values are aligned top-right, while column 0 keeps the alignment
                        // of the default style.
                        cs.Align = CellTextAlign.TopRight;
                    }));
                }
            }

            var g = _owner.ProjectHierarchy._currentGroup;
            // Adds a tree row as the next sibling of the row currently selected in the group's
            // grid, carrying node as its data. It then moves the grid's current row to the new
            // row's index.
            g.Grid.Row = g.Grid.Rows[g.Grid.Row].Node.AddNode(NodeTypeEnum.NextSibling, node.Name, node, Galtetro.UI.Platform.Properties.Resources.TreeTable).Row.Index;
        }

        /// <summary>
        /// Note that this visibility check uses IsAddFileOutOfLicenseLimit, while the click handler
        /// checks IsProjectHierarchyTreeNodesCountOutOfLimit.
        /// </summary>
        void CmdSubtotalTable_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdSubtotalTable.Text = "生成分类汇总表";
            bool visible = !SoftwareLicenseManager.IsAddFileOutOfLicenseLimit();
            if (visible)
            {
                // The test uses the full grid Selection. A difference of 0 (for example, columns
                // 3..3) keeps the command visible. A difference of 1 or more (3..4) hides it, so
                // only single-column selections offer it.
                if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
                {
                    visible = false;
                }
            }
            cmdSubtotalTable.Visible = visible;
        }

        void CmdSortDescending_Click(object sender, ClickEventArgs e)
        {
            SortDescending();
        }

        /// <summary>
        /// The descending and ascending sort commands are shown only when the selection covers a
        /// single column.
        /// </summary>
        void CmdSortDescending_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdSortDescending.Text = "降序排序";
            cmdSortDescending.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxDescending;

            bool visible = true;
            if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
            {
                visible = false;
            }

            cmdSortDescending.Visible = visible;

        }

        void CmdSortAscending_Click(object sender, ClickEventArgs e)
        {
            SortAscending();
        }

        void CmdSortAscending_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdSortAscending.Text = "升序排序";
            cmdSortAscending.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxAscending;

            bool visible = true;
            if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
            {
                visible = false;
            }


            cmdSortAscending.Visible = visible;
        }

        /// <summary>
        /// Sorts through the model cell at the current body row and column, then PopulateRows
        /// rebuilds the grid rows from the model. BeginUpdate and EndUpdate surround both steps, so
        /// the grid redraws once after the rows are rebuilt.
        /// </summary>
        void CmdSortAscending2_Click(object sender, ClickEventArgs e)
        {
            _grid.BeginUpdate();
            Table[_grid.BodyRow, _grid.BodyCol].SortAscending();
            PopulateRows();
            _grid.EndUpdate();
        }

        void CmdSortDescending2_Click(object sender, ClickEventArgs e)
        {
            _grid.BeginUpdate();
            Table[_grid.BodyRow, _grid.BodyCol].SortDescending();
            PopulateRows();
            _grid.EndUpdate();
        }

        void CmdPasteFormula_Click(object sender, ClickEventArgs e)
        {
            PasteFormula();
        }

        /// <summary>
        /// Text and Enabled are only set when the formula-editing license allows it; otherwise the
        /// command is just hidden.
        /// </summary>
        void CmdPasteFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowEditFormula())
            {
                cmdPasteFormula.Visible = false;
                return;
            }
            cmdPasteFormula.Visible = true;
            cmdPasteFormula.Text = "粘贴公式";
            cmdPasteFormula.Enabled = HasSchemaPermission();
        }

        void CmdPasteFormat_Click(object sender, ClickEventArgs e)
        {
            PasteFormat();
        }

        void CmdPasteFormat_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdPasteFormat.Text = "粘贴格式";
        }

        /// <summary>
        /// The handler is async void so it can await PasteValue; under the WinForms synchronization
        /// context the continuation resumes on the UI thread.
        /// </summary>
        async void CmdPasteValue_Click(object sender, ClickEventArgs e)
        {
            await PasteValue();
        }

        void CmdPasteValue_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdPasteValue.Text = "粘贴值";
        }

        void CmdPaste_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdPaste.Text = "粘贴";
            cmdPaste.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxPaste;
        }

        void CmdCopy_Click(object sender, ClickEventArgs e)
        {
            Copy();
        }

        void CmdCopy_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCopy.Text = "复制";
            cmdCopy.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxCopy;
        }

        void CmdCut_Click(object sender, ClickEventArgs e)
        {
            Cut();
        }

        void CmdCut_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCut.Text = "剪切";
            cmdCut.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxCut;
        }

        void CmdBlankFill_Click(object sender, ClickEventArgs e)
        {
            BlankFill();
        }

        void CmdBlankFill_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdBlankFill.Text = "补空填充";
        }

        void CmdSequenceFill_Click(object sender, ClickEventArgs e)
        {
            SequenceFill();
        }

        void CmdSequenceFill_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdSequenceFill.Text = "序列填充";
        }

        void CmdCopyFill_Click(object sender, ClickEventArgs e)
        {
            CopyFill();
        }

        void CmdCopyFill_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCopyFill.Text = "复制填充";
        }

        /// <summary>
        /// Clears the caption formula of every column in the body selection. Unlike
        /// CmdRemoveFormula_Click, it makes no CanEditColumn check. It then calls
        /// AfterSelChange_ColHeaderFormula, the same handling used after a selection change.
        /// </summary>
        void CmdRemoveColHeaderFormula_Click(object sender, ClickEventArgs e)
        {
            var range = _grid.BodySelection;

            for (int col = range.LeftCol; col <= range.RightCol; col++)
            {
                Table.Columns[col].UpdateCaptionFormula(string.Empty);
            }

            AfterSelChange_ColHeaderFormula();
        }

        /// <summary>
        /// Walks every cell of the body selection row by row. A cell is skipped unless both its row
        /// and its column pass CanEditRow and CanEditColumn, so locked parts of a mixed selection
        /// keep their formulas. SetFormulaContext runs once at the end.
        /// </summary>
        void CmdRemoveFormula_Click(object sender, ClickEventArgs e)
        {
            var range = _grid.BodySelection;

            for (int row = range.TopRow; row <= range.BottomRow; row++)
            {
                for (int col = range.LeftCol; col <= range.RightCol; col++)
                {
                    var cell = _table[row, col];
                    if (CanEditRow(cell.Row) && CanEditColumn(cell.Column))
                    {
                        cell.UpdateFormula(string.Empty);
                    }
                }
            }

            SetFormulaContext();
        }

        void CmdPasteColumnFormula_Click(object sender, ClickEventArgs e)
        {
            PasteColumnFormula();
        }

        void CmdPasteColumnFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
            }
            else
            {
                // The command is shown only while a copied column exists and has not since been
                // marked Removed. Enabled is set regardless of which visibility branch ran.
                e.Visible = CopiedColumn != null && CopiedColumn.Status != SyncStatus.Removed;
            }
            e.Enabled = HasSchemaPermission();
        }

        void CmdCopyColumnFormula_Click(object sender, ClickEventArgs e)
        {
            CopyColumnFormula();
        }

        void CmdCopyColumnFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            bool isLicense = SoftwareLicenseManager.IsAllowModifyTableStruct();
            // Only the leftmost column of the body selection is checked, so a multi-column
            // selection is judged by its first column's HasFormula.
            var column = Table.Columns[_grid.BodySelection.LeftCol];
            e.Visible = isLicense && column.HasFormula;
        }


        /// <summary>
        /// Visibility follows the formula-editing license alone. Enabled, Text and Image are set in
        /// every case.
        /// </summary>
        void CmdRemoveFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowEditFormula())
            {
                cmdRemoveFormula.Visible = false;
            }
            else
            {
                cmdRemoveFormula.Visible = true;
            }
            cmdRemoveFormula.Enabled = HasSchemaPermission();
            cmdRemoveFormula.Text = "删除单元格公式";
            cmdRemoveFormula.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxDeleteFormula;
        }

        void CmdRemoveColumnFormula_Click(object sender, ClickEventArgs e)
        {
            // Iterates over the normalized selection columns, so a selection made in either
            // direction clears the same columns.
            for (int c = _grid.BodySelection.LeftCol; c <= _grid.BodySelection.RightCol; c++)
            {
                _table.Columns[c].UpdateFormula(string.Empty);
            }

            // After the formulas are cleared, the same body selection is passed to
            // ClearColumnAllowManualInputFlag with false. SetFormulaContext then runs last.
            ClearColumnAllowManualInputFlag(_grid.BodySelection, false);
            SetFormulaContext();
        }

        void CmdRemoveColumnFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdRemoveColumnFormula.Enabled = HasSchemaPermission();
            cmdRemoveColumnFormula.Text = "删除列公式";
            cmdRemoveColumnFormula.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxDeleteFormula;
            // Enabled, Text and Image are already set at this point. A negative BodyCol hides the
            // command before Table.Columns would be indexed with it.
            if (_grid.BodyCol < 0)
            {
                cmdRemoveColumnFormula.Visible = false;
                return;
            }
            var column = Table.Columns[_grid.BodyCol];
            // A locked column always hides the command. Otherwise it needs an editable column that
            // has a formula, and the license check below can still hide it.
            cmdRemoveColumnFormula.Visible = column.IsLocked ? false : CanEditColumn(column) && column.HasFormula;
            if (!SoftwareLicenseManager.IsAllowEditFormula())
            {
                cmdRemoveColumnFormula.Visible = false;
            }
        }

        void CmdEditFormula_Click(object sender, ClickEventArgs e)
        {
            EnterFormula();
        }

        void CmdEditFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdEditFormula.Text = "编辑公式";
        }


        void CmdMergeEveryHorizontalCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                cmdMergeEveryHorizontalCells.Visible = false;
                return;
            }
            cmdMergeEveryHorizontalCells.Enabled = HasSchemaPermission();
            cmdMergeEveryHorizontalCells.Text = "仅横向合并单元格";
        }

        void CmdMergeEveryHorizontalCells_Click(object sender, ClickEventArgs e)
        {
            MergeEveryHorizontalCells();
        }

        void CmdMergeCells_Click(object sender, ClickEventArgs e)
        {
            MergeCells();
        }

        void CmdMergeCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                cmdMergeCells.Visible = false;
                return;
            }
            cmdMergeCells.Visible = true;
            cmdMergeCells.Enabled = HasSchemaPermission();
            cmdMergeCells.Text = "合并单元格";
        }

        void CmdUnmergeCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                cmdUnmergeCells.Visible = false;
                return;
            }
            cmdUnmergeCells.Visible = true;
            cmdUnmergeCells.Enabled = HasSchemaPermission();
        }

        void CmdUnmergeCells_Click(object sender, ClickEventArgs e)
        {
            UnmergeCells();
        }

        void CmdLockCells_Click(object sender, ClickEventArgs e)
        {
            LockCells();
        }

        void CmdLockCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdLockCells.Enabled = HasSchemaPermission();
            cmdLockCells.Text = "锁定单元格";
            cmdLockCells.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxLockCell;
        }

        void CmdCancelSumColumns_Click(object sender, ClickEventArgs e)
        {
            CancelSumColumns();
        }

        /// <summary>
        /// The command appears only when at least one row has the AUTO_TOTAL role, that is, when
        /// there is a total row to cancel.
        /// </summary>
        void CmdCancelSumColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCancelSumColumns.Text = "取消合计行";
            // Only shown when at least one total row exists to remove.
            e.Visible = Table.Rows.Any(r => r.Role == RowRole.AUTO_TOTAL);

            // When rows are owner-loaded or owner-exclusive, only a manager may use the command.
            // In every other case it is enabled.
            if (Table.RowOwnerLoad || Table.RowOwnerExclusive)
            {
                if (!Table.IsManager())
                {
                    e.Enabled = false;
                    return;
                }
            }
            e.Enabled = true;
        }

        void CmdSumColumns_Click(object sender, ClickEventArgs e)
        {
            SumColumns();
        }

        void CmdSumColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdSumColumns.Text = "生成合计行";
            cmdSumColumns.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxTotal;


            // The same row-owner rule as for cancelling totals applies to generating them.
            if (Table.RowOwnerLoad || Table.RowOwnerExclusive)
            {
                if (!Table.IsManager())
                {
                    e.Enabled = false;
                    return;
                }
            }
            e.Enabled = true;
        }

        void CmdSumHeaderCells_Click(object sender, ClickEventArgs e)
        {
            SumColumnsHeaderCell();
        }

        void CmdLockRows_Click(object sender, ClickEventArgs e)
        {
            LockRows();
        }

        void CmdLockRows_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdLockRows.Text = "锁定行";
            cmdLockRows.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxLockCell;
        }

        void CmdLockColumns_Click(object sender, ClickEventArgs e)
        {
            LockColumns();
        }

        void CmdLockColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdLockColumns.Text = "锁定列";
            cmdLockColumns.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxLockCell;
            // Lock and unlock column visibility are opposites based on the current column's
            // IsLocked. A negative BodyCol hides the command before any lookup.
            if (_grid.BodyCol < 0)
            {
                e.Visible = false;
                return;
            }
            e.Visible = !Table.Columns[_grid.BodyCol].IsLocked;
        }

        void CmdShowColumns_Click(object sender, ClickEventArgs e)
        {
            ShowColumnsDialog();
        }

        void CmdShowColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdShowColumns.Text = "寻回列";
            // Visible whenever at least one column of the table is hidden, since only then is
            // there something to bring back.
            if (Table.Columns.Any(c => !c.Visible))
            {
                e.Visible = true;
            }
            else
            {
                e.Visible = false;
            }
        }


        void CmdHideColumns_Click(object sender, ClickEventArgs e)
        {
            HideColumns();
        }

        void CmdHideColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdHideColumns.Enabled = HasSchemaPermission();
            cmdHideColumns.Text = "隐藏列";
        }

        void CmdUnfreezeColumn_Click(object sender, ClickEventArgs e)
        {
            // The frozen count is reset in both the grid and the Table model, so the display and
            // the stored table stay in step.
            _grid.Cols.Frozen = 0;
            Table.UpdateFrozenCols(0);
        }

        void CmdUnfreezeColumn_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdUnfreezeColumn.Text = "解冻列";
            // Shown only while the current column lies inside the frozen region. With Frozen = 3,
            // BodyCol 1 shows the command, while BodyCol 3 hides it.
            if (_grid.BodyCol < _grid.Cols.Frozen)
            {
                e.Visible = true;
            }
            else
            {
                e.Visible = false;
            }
        }

        void CmdFreezeColumn_Click(object sender, ClickEventArgs e)
        {
            int col = _grid.BodyCol;
            // Freezing at col + 1 freezes the current column together with every column to its
            // left. For example, BodyCol 2 gives Frozen = 3. The Table model is updated with the
            // same value.
            _grid.Cols.Frozen = col + 1;
            Table.UpdateFrozenCols(col + 1);
        }

        void CmdFreezeColumn_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdFreezeColumn.Text = "冻结列";
            cmdFreezeColumn.Image = Galtetro.UI.Platform.Properties.Resources.ctxFreezeCol;
            // Freezing is offered only when BodyCol and BodyColSel are equal.
            if (_grid.BodyCol == _grid.BodyColSel)
            {
                e.Visible = true;
            }
            else
            {
                e.Visible = false;
            }
        }

        void CmdFixedColumnCaption_Click(object sender, ClickEventArgs e)
        {
            SetHeaderMode(TableHeaderMode.FixedNames);
        }

        void CmdFixedColumnCaption_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdFixedColumnCaption.Text = "字母序列头模式";
        }

        void CmdCustomColumnCaption_Click(object sender, ClickEventArgs e)
        {
            SetHeaderMode(TableHeaderMode.CustomNames);
        }

        void CmdCustomColumnCaption_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCustomColumnCaption.Text = "自定制列头模式";
        }


        void CmdUnlockColumns_Click(object sender, ClickEventArgs e)
        {
            UnlockColumns();
        }

        void CmdUnlockColumns_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdUnlockColumns.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxUnlockCell;
            cmdUnlockColumns.Text = "解锁列";
            if (_grid.BodyCol < 0)
            {
                e.Visible = false;
                return;
            }
            // Shown only for a locked current column; a negative BodyCol hides it first.
            e.Visible = Table.Columns[_grid.BodyCol].IsLocked;
        }

        void CmdUnlockRows_Click(object sender, ClickEventArgs e)
        {
            UnlockRows();
        }

        void CmdUnlockRows_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdUnlockRows.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxUnlockCell;
            cmdUnlockRows.Text = "解锁行";
        }

        void CmdUnlockCells_Click(object sender, ClickEventArgs e)
        {
            UnlockCells();
        }

        void CmdUnlockCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdUnlockCells.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxUnlockCell;
            cmdUnlockCells.Text = "解锁单元格";
            cmdUnlockCells.Enabled = HasSchemaPermission();
        }

        async void CmdCalculateTable_Click(object sender, ClickEventArgs e)
        {
            // Default values are filled before anything else. When consolidation sources exist,
            // their data is awaited before CalcCurrentTable runs, so the calculation sees the
            // loaded data.
            FillDefaultValues();
            if (Table.ConsolidateSettings.Sources.Count > 0)
            {
                //加载合并数据
                await ExecuteConsolidate(true);//加载合并数据
            }
            CalcCurrentTable();
        }

        void CmdCalculateTable_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCalculateTable.Text = "运算表格";
            cmdCalculateTable.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxCalculateTable;
        }

        void CmdAuxEdit_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // Enabled follows schema permission. Visibility requires a single-column selection and
            // the formula-editing license.
            cmdAuxEdit.Enabled = HasSchemaPermission();
            bool visible = true;
            if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
            {
                visible = false;
            }
            
            if (!SoftwareLicenseManager.IsAllowEditFormula())
            {
                visible = false;
            }
            
            cmdAuxEdit.Visible = visible;
        }

        void CmdAuxEdit_Click(object sender, ClickEventArgs e)
        {
            SetComboListDialog();
        }

        void CmdEditComment_Click(object sender, ClickEventArgs e)
        {
            SetEditCommentDialog();
        }

        void CmdEditComment_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdEditComment.Enabled = HasSchemaPermission();
            bool visible = true;
            if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
            {
                visible = false;
            }
            
            cmdEditComment.Visible = visible;
        }

        void CmdLedgerCollectFormulaEdit_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdLedgerCollectFormulaEdit.Enabled = HasSchemaPermission();
            // On the Manager platform the command is shown only to a system supporter; every other
            // platform shows it. A multi-column selection or a missing formula-editing license
            // then hides it in all cases.
            bool visible = (Program.ClientPlatformType != PlatformType.Manager);
            if (Program.ClientPlatformType == PlatformType.Manager && User.Current.IsSystemSupporter)
            {
                visible = true;
            }

            if (visible)
            {
                if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
                {
                    visible = false;
                }
            }

            if (!SoftwareLicenseManager.IsAllowEditFormula())
            {
                visible = false;
            }

            cmdLedgerCollectFormulaEdit.Visible = visible;
        }

        void CmdLedgerCollectFormulaEdit_Click(object sender, ClickEventArgs e)
        {
            SetEditLedgerCollectFormulaDialog();
        }
        async void CmdCalculateTable2_Click(object sender, ClickEventArgs e)
        {
            // Runs the same fill, consolidate, then calculate sequence as CmdCalculateTable_Click.
            FillDefaultValues();
            if (Table.ConsolidateSettings.Sources.Count > 0)
            {
                //加载合并数据
                await ExecuteConsolidate(true);//加载合并数据
            }
            CalcCurrentTable();
        }

        void CmdCalculateTable2_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCalculateTable2.Text = "运算表格";
        }

        async void CmdAutoCollect_Click(object sender, ClickEventArgs e)
        {
            await _owner.AutoImport();
        }

        void CmdAutoCollect_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdAutoCollect.Text = "采账填充";
            cmdAutoCollect.Image = Galtetro.UI.Platform.Properties.ContextResources.CollectFill;
        }

        void CmdValidateTable_Click(object sender, ClickEventArgs e)
        {
            Program.MainForm.ValidateCurrentTable();
        }

        void CmdValidateTable_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdValidateTable.Text = "校验表格";
            cmdValidateTable.Image = Galtetro.UI.Platform.Properties.ContextResources.ctxValidateTable;
        }

        void CmdValidateTable2_Click(object sender, ClickEventArgs e)
        {
            Program.MainForm.ValidateCurrentTable();
        }

        void CmdValidateTable2_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdValidateTable2.Text = "校验表格";
        }

        void CmdLockTable_Click(object sender, ClickEventArgs e)
        {
            // Reads cmdLockTable.Checked when clicked: checked locks the table, unchecked unlocks
            // it.
            if (cmdLockTable.Checked)
            {
                LockTable();
            }
            else
            {
                UnlockTable();
            }
        }

        void CmdLockTable_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }

        void CmdExportTable_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
        }

        void CmdExportTable_Click(object sender, ClickEventArgs e)
        {
            Program.MainForm.ExportExcelDialog();
        }

        void CmdForward_Click(object sender, ClickEventArgs e)
        {
            _owner.Forward();
        }

        void CmdBack_Click(object sender, ClickEventArgs e)
        {
            _owner.Back();
        }

        void CmdToolbarTables_Click(object sender, ClickEventArgs e)
        {
            // The cursor's screen position is converted to ToolBar client coordinates so the table
            // menu opens at the pointer.
            ctxToolbarTables.ShowContextMenu(ToolBar, ToolBar.PointToClient(Cursor.Position));
        }

        void CmdMakerSign_Click(object sender, ClickEventArgs e)
        {
            MakerSign();
        }

        void CmdMakerSign_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdMakerSign.Text = "编制签名";
            cmdMakerSign.Image = Galtetro.UI.Platform.Properties.Resources.MakerSign;
        }

        void CmdCheckerSign_Click(object sender, ClickEventArgs e)
        {
            CheckerSign();
        }

        void CmdCheckerSign_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCheckerSign.Text = "复核签名";
            cmdCheckerSign.Image = Galtetro.UI.Platform.Properties.Resources.CheckerSign;
        }
    }
}
