/*
 * Drives the table editor's context-menu commands for sort rules, manual input on formula columns,
 * row roles, data formats, alignment, row and column structure, and subtotals. Each
 * CommandStateQuery handler runs before its command is displayed. It sets text, image, visibility,
 * enabled or checked state from the grid selection (_grid) and the model Table. Each Click handler
 * forwards to an editing method such as SetAlign, MoveUpRows or Subtotal. Body coordinates
 * (BodyRow, BodyCol, BodySelection) index Table.Rows and Table.Columns directly, while header
 * alignment converts _grid.Col by subtracting the fixed column count. AddRowRoleCommand,
 * AddCommandMenu and AppendCommandMenu build commands at run time whose lambdas capture their
 * arguments.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1FlexGrid;
using Galtetro.UI.Platform.Properties;
using CC = C1.Win.C1Command;
using Column = Galtetro.Model.Column;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 表格编辑控件
    /// </summary>
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// 表格排序规则命令状态
        /// </summary>
        void CmdSortRule_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // Visible only for a single-column selection: LeftCol 3 and RightCol 3 give 0 and keep
            // it shown, while LeftCol 3 and RightCol 4 give 1 and hide it.
            bool visible = true;
            if (_grid.Selection.RightCol - _grid.Selection.LeftCol >= 1)
            {
                visible = false;
            }
            e.Visible = visible;
        }

        /// <summary>
        /// 打开表格排序规则对话框
        /// </summary>
        void CmdSortRule_Click(object sender, CC.ClickEventArgs e)
        {
            // The dialog receives the current Table and a close callback; ShowDialog blocks until
            // it closes, and sorting happens only through OnSortRuleDialogClose.
            FormSortRuleEditor f = new FormSortRuleEditor();
            f.Table = Table;
            f.OnFormClosed = OnSortRuleDialogClose;
            f.ShowDialog();
        }

        /// <summary>
        /// Runs when the sort rule dialog closes; a result other than OK, such as Cancel, leaves
        /// the row order untouched.
        /// </summary>
        private void OnSortRuleDialogClose(FormSortRuleEditor form, DialogResult closeResult)
        {
            if (closeResult != DialogResult.OK)
            {
                return;
            }
            SortBySortingRule();
        }

        #region 允许禁止手录值
        /// <summary>
        /// Both manual-input commands share SetFormulaColumnAllowManualInput: this one passes false
        /// and the allow command passes true, over the selected columns.
        /// </summary>
        void CmdForbiddenManualInputValue_Click(object sender, CC.ClickEventArgs e)
        {
            SetFormulaColumnAllowManualInput(false);
        }

        void CmdForbiddenManualInputValue_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // A negative BodyCol means the current cell is outside the body columns, so there is
            // nothing to act on and the command is hidden.
            if (_grid.BodyCol < 0)
            {
                e.Visible = false; return;
            }
            // Offered only when whole columns are selected, not for a partial cell range.
            if (!_grid.IsEntireColumnSelected)
            {
                e.Visible = false; return;
            }
            CellRange r = _grid.BodySelection;

            // The first selected column whose format already allows editing over its formula makes
            // the command visible, so a mixed selection still shows it. A null Style or Format
            // counts as not allowed because the ?. chain yields null and null == true is false.
            for (var colIndex = r.LeftCol; colIndex <= r.RightCol; colIndex++)
            {
                Column col = Table.Columns[colIndex];
                if (col.Style?.Format?.IsAllowEditOnExistFormula == true)
                {
                    cmdForbiddenManualInputValue.Text = "禁止手动录值";
                    e.Visible = true;
                    return;
                }
            }
            e.Visible = false;
        }

        void CmdAllowManualInputValue_Click(object sender, CC.ClickEventArgs e)
        {
            SetFormulaColumnAllowManualInput(true);
        }

        void CmdAllowManualInputValue_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // Same guards as the forbid command: there must be a body column and an entire-column
            // selection.
            if (_grid.BodyCol < 0)
            {
                e.Visible = false; return;
            }
            if (!_grid.IsEntireColumnSelected)
            {
                e.Visible = false; return;
            }
            CellRange r = _grid.BodySelection;

            for (var colIndex = r.LeftCol; colIndex <= r.RightCol; colIndex++)
            {
                Column col = Table.Columns[colIndex];
                // Visible when any selected column has a formula and passes CanEditColumn. The
                // current allow flag is not checked here, so this and the forbid command can both
                // be visible for the same column.
                if (col.HasFormula && CanEditColumn(col))
                {
                    cmdAllowManualInputValue.Text = "允许手动录值";
                    e.Visible = true;
                    return;
                }
            }
            e.Visible = false;
        }
        #endregion

        #region 创建行角色命令

        /// <summary>
        /// 创建行角色命令
        /// </summary>
        void AddRowRoleCommand(RowRole rr, String caption)
        {
            // CheckAutoToggle flips the check on click, but every state query recomputes Checked
            // from the row role, so the displayed check always follows the model.
            CC.C1Command cmd = new CC.C1Command { CheckAutoToggle = true };
            cmd.CommandStateQuery += (s, e) =>
            {
                cmd.Text = caption;
                // The check reflects only the first selected body row (BodyRow), even when several
                // rows are selected with different roles.
                e.Checked = (Table.Rows[_grid.BodyRow].Role == rr);
                // Visibility is decided only for these three roles; for any other role, Visible is
                // left as the event supplied it.
                if (rr == RowRole.LeftTopLeft || rr == RowRole.TopLeftSpan || rr == RowRole.RowSub)
                {
                    // Shown when row-owner loading is off, or when CanSetRowOwnerExclusive allows
                    // it.
                    if (!Table.RowOwnerLoad || CanSetRowOwnerExclusive())
                    {
                        e.Visible = true;
                    }
                    else
                    {
                        e.Visible = false;
                    }
                }
            };
            cmd.Click += (s, e) =>
            {
                // For TopLeftSpan, every column with a formula is parsed by FormulaEvaluator. If
                // any uses CrossTable, a message is shown and the handler returns before any row
                // is changed.
                if (rr == RowRole.TopLeftSpan)
                {
                    //应用了CrossTable函数的表格，禁止设置表头部分行
                    if (Table.Columns.Any(c =>
                    {
                        if (!c.HasFormula) return false;
                        FormulaEvaluator fe = new FormulaEvaluator(c.Formula);
                        return fe.HasLqCrossTable();
                    }))
                    {
                        Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.None, "表格应用了CrossTable函数，不能设置列头类行。", MessageBoxButtons.OK, "", false);
                        return;
                    }
                }
                // Applies the role to every row from BodyRow through BodyRowSel inclusive;
                // selecting body rows 2 to 4 updates three rows. If BodyRowSel were below BodyRow
                // the loop would run zero times.
                for (Int32 i = _grid.BodyRow; i <= _grid.BodyRowSel; i++)
                {
                    Table.Rows[i].UpdateRole(rr);
                }

                // Recalculation follows the role updates so that computed values reflect the new
                // row roles.
                CalcCurrentTable();
                Table.Ticket.IsCacheExpired = true;//立即让缓存过期，确保存盘时会覆盖旧表内容
            };
            // The link is appended to cmdRowRole, so the menu order follows the order of
            // AddRowRoleCommand calls.
            CC.C1CommandLink link = new CC.C1CommandLink(cmd);
            cmdRowRole.CommandLinks.Add(link);
        }
        #endregion

        /// <summary>
        /// 添加一个新的下拉菜单命令
        /// </summary>
        CC.C1CommandMenu AddCommandMenu(String text, Image image, Action<DataFormatType> action, params Tuple<String, DataFormatType>[] commands)
        {
            // Each tuple supplies a caption (Item1) and the DataFormatType (Item2) that the action
            // receives when that item is clicked.
            CC.C1CommandMenu menu = new CC.C1CommandMenu { Text = text };
            foreach (var i in commands)
            {
                CC.C1Command cmd = new CC.C1Command { Text = i.Item1 };
                // The lambda captures the foreach variable i; in C# 5 and later each iteration
                // gets its own i, so each item passes its own format and not the last one.
                cmd.Click += (s, e1) => { action(i.Item2); };
                menu.CommandLinks.Add(new CC.C1CommandLink(cmd));
            }
            // The new submenu is added under cmdDataType and returned so AppendCommandMenu can
            // extend it later.
            cmdDataType.CommandLinks.Add(new CC.C1CommandLink(menu));
            return menu;
        }

        /// <summary>
        /// 向下拉菜单命令中增加命令
        /// </summary>
        void AppendCommandMenu(CC.C1CommandMenu menu, Action<DataFormatType> action, params Tuple<String, DataFormatType>[] commands)
        {
            // Only the first appended link gets Delimiter true, which draws one separator between
            // the menu's existing items and this group. Appending two tuples gives a separator
            // before the first only.
            bool first = true;
            foreach (var i in commands)
            {
                CC.C1Command cmd = new CC.C1Command { Text = i.Item1 };
                cmd.Click += (s, e1) => { action(i.Item2); };
                CC.C1CommandLink link = new CC.C1CommandLink(cmd)
                {
                    Delimiter = first ? true : false
                };
                menu.CommandLinks.Add(link);
                first = false;
            }
        }

        #region 对齐菜单
        void CmdAlignBottomRight_Click(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.BottomRight);
        }

        void CmdAlignBottomRight_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // Every alignment query follows the same pattern: set text and icon, then set Checked
            // by comparing against one CellTextAlign value.
            cmdAlignBottomRight.Text = "右下对齐";
            cmdAlignBottomRight.Image = (Image)ContextResources.ctxAlignBottomRight;
            // In header editing mode the column's CaptionStyle is compared; _grid.Col counts fixed
            // columns, so with Col 3 and one fixed column Table.Columns[2] is read. Otherwise the
            // body cell's DisplayAlign is compared.
            if (_isEditingHeaders)
            {
                cmdAlignBottomRight.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.BottomRight;
            }
            else cmdAlignBottomRight.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.BottomRight;
        }

        void CmdAlignBottomCenter_Click(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.BottomCenter);
        }

        void CmdAlignBottomCenter_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignBottomCenter.Text = "中下对齐";
            cmdAlignBottomCenter.Image = (Image)ContextResources.ctxAlignBottomCenter;
            // Same header versus body check as bottom-right, against BottomCenter.
            if (_isEditingHeaders)
            {
                cmdAlignBottomCenter.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.BottomCenter;
            }
            else
                cmdAlignBottomCenter.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.BottomCenter;
        }

        void CmdAlignBottomLeft_Click(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.BottomLeft);
        }

        void CmdAlignBottomLeft_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignBottomLeft.Text = "左下对齐";
            cmdAlignBottomLeft.Image = (Image)ContextResources.ctxAlignBottomLeft;
            if (_isEditingHeaders)
            {
                cmdAlignBottomLeft.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.BottomLeft;
            }
            else
                cmdAlignBottomLeft.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.BottomLeft;
        }

        void CmdAlignMiddleRightClick(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.MiddleRight);
        }

        void CmdAlignMiddleRightCommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignMiddleRight.Text = "右中对齐";
            cmdAlignMiddleRight.Image = (Image)ContextResources.ctxAlignMiddleRight;
            // Same header versus body check, against MiddleRight; only one alignment command can
            // be checked for a given cell.
            if (_isEditingHeaders)
            {
                cmdAlignMiddleRight.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.MiddleRight;
            }
            else
                cmdAlignMiddleRight.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.MiddleRight;
        }

        void CmdAlignMiddleCenterClick(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.MiddleCenter);
        }

        void CmdAlignMiddleCenterCommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignMiddleCenter.Text = "中中对齐";
            cmdAlignMiddleCenter.Image = (Image)ContextResources.ctxAlignMiddleCenter;
            if (_isEditingHeaders)
            {
                cmdAlignMiddleCenter.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.MiddleCenter;
            }
            else
                cmdAlignMiddleCenter.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.MiddleCenter;
        }

        void CmdAlignMiddleLeftClick(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.MiddleLeft);
        }

        void CmdAlignMiddleLeftCommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignMiddleLeft.Text = "左中对齐";
            cmdAlignMiddleLeft.Image = (Image)ContextResources.ctxAlignMiddleLeft;
            if (_isEditingHeaders)
            {
                cmdAlignMiddleLeft.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.MiddleLeft;
            }
            else
                cmdAlignMiddleLeft.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.MiddleLeft;
        }

        void CmdAlignTopCenter_Click(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.TopCenter);
        }

        void CmdAlignTopCenter_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignTopCenter.Text = "中上对齐";
            cmdAlignTopCenter.Image = (Image)ContextResources.ctxAlignTopCenter;
            if (_isEditingHeaders)
            {
                cmdAlignTopCenter.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.TopCenter;
            }
            else
                cmdAlignTopCenter.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.TopCenter;
        }

        void CmdAlignTopRight_Click(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.TopRight);
        }

        void CmdAlignTopRight_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignTopRight.Text = "右上对齐";
            cmdAlignTopRight.Image = (Image)ContextResources.ctxAlignTopRight;
            if (_isEditingHeaders)
            {
                cmdAlignTopRight.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.TopRight;
            }
            else
                cmdAlignTopRight.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.TopRight;
        }

        void CmdAlign_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // The parent alignment menu sets its own Visible directly instead of through the event
            // arguments.
            cmdAlign.Text = "对齐";
            // Hidden when the current cell has no body row or body column, since neither branch of
            // the child queries would have a valid target.
            if (_grid.BodyCol < 0 || _grid.BodyRow < 0)
            {
                cmdAlign.Visible = false;
                return;
            }
            // Only the lock state of the column at BodyCol is consulted, not the other columns in
            // a wider selection.
            cmdAlign.Visible = !(Table.Columns[_grid.BodyCol].IsLocked);
        }

        void CmdAlignTopLeft_Click(object sender, CC.ClickEventArgs e)
        {
            SetAlign(CellTextAlign.TopLeft);
        }

        void CmdAlignTopLeft_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAlignTopLeft.Text = "左上对齐";
            cmdAlignTopLeft.Image = (Image)ContextResources.ctxAlignTopLeft;
            if (_isEditingHeaders)
            {
                cmdAlignTopLeft.Checked = Table.Columns[_grid.Col - _grid.Cols.Fixed].CaptionStyle.Align == CellTextAlign.TopLeft;
            }
            else
                cmdAlignTopLeft.Checked = Table[_grid.BodyRow, _grid.BodyCol].DisplayAlign == CellTextAlign.TopLeft;
        }

        #endregion

        #region 行菜单

        void CmdSetHeight_Click(object sender, CC.ClickEventArgs e)
        {
            // The prompt is prefilled with the displayed height of grid row _grid.Row, a grid
            // coordinate that includes fixed rows. A null result (cancel) changes nothing, and the
            // (int) cast truncates, so 22.7 becomes 22.
            var height = this._grid.Rows[_grid.Row].HeightDisplay;
            var newHeight = InputForm.Numeric("设置行高", "请输入行高", height);
            if (newHeight.HasValue)
                SetRowHeight((int)newHeight.Value);
        }

        void CmdSetHeight_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdSetHeight.Text = "设置行高...";
            // Hidden when there is no body row to size.
            if (_grid.BodyRow < 0)
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }

        void CmdMoveRowToBottom_Click(object sender, CC.ClickEventArgs e)
        {
            MoveRowsToBottom();
        }

        void CmdMoveRowToTop_Click(object sender, CC.ClickEventArgs e)
        {
            MoveRowsToTop();
        }

        void CmdMoveDownRows_Click(object sender, CC.ClickEventArgs e)
        {
            MoveDownRows();
        }

        void CmdMoveDownRows_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdMoveDownRows.Text = "下移行";
            // Enabled only if the last selected row is above the last body row; with 10 body rows,
            // BodyRowSel 9 disables it and 8 enables it.
            e.Enabled = (_grid.BodyRowSel < _grid.BodyRowsCount - 1);
        }

        void CmdMoveUpRows_Click(object sender, CC.ClickEventArgs e)
        {
            MoveUpRows();
        }

        void CmdMoveUpRows_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdMoveUpRows.Text = "上移行";
            // Enabled only if the first selected row is below body row 0, so there is a row above
            // to swap with.
            e.Enabled = (_grid.BodyRow > 0);
        }

        void CmdRemoveRows_Click(object sender, CC.ClickEventArgs e)
        {
            RemoveRows();
        }

        void CmdRemoveRows_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdRemoveRows.Text = "删除行";
            cmdRemoveRows.Image = (Image)ContextResources.ctxDeleteRow;
            if (_grid.BodyRow < 0)
            {
                e.Enabled = false;
                return;
            }
            // A locked table disables deletion regardless of row permissions.
            if (IsTableLocked)
            {
                e.Enabled = false;
                return;
            }
            Int32 start = _grid.BodyRow;
            Int32 end = _grid.BodyRowSel;
            // Rows are matched by their Index within BodyRow..BodyRowSel; a single row failing
            // CanEditRow disables deletion of the whole selection.
            if (!Table.Rows.Where(r => r.Index >= start && r.Index <= end).All(r => CanEditRow(r)))
            {
                e.Enabled = false;
                return;
            }
            e.Enabled = true;
        }

        void CmdInsertRows_Click(object sender, CC.ClickEventArgs e)
        {
            InsertRows();
        }

        void CmdInsertRows_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // Insert and append row queries only set text and image; their enabled and visible
            // state is not changed here.
            cmdInsertRows.Text = "插入行...";
            cmdInsertRows.Image = (Image)ContextResources.ctxInsertRow;
        }

        void CmdAddFootRow_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // Without license permission to modify the table structure the command is hidden
            // outright.
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                cmdAddFootRow.Visible = false;
                return;
            }
            // Offered only while the foot has zero rows; after FootEditor.AppendRow adds one, the
            // command disappears.
            cmdAddFootRow.Visible = Table.Foot.Rows.Count == 0;
        }

        void CmdAddFootRow_Click(object sender, CC.ClickEventArgs e)
        {
            FootEditor.AppendRow();
        }

        void CmdAppendColumns_Click(object sender, CC.ClickEventArgs e)
        {
            AppendColumns();
        }

        void CmdAppendColumns_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // The license check drives visibility, while enabled also needs HasSchemaPermission,
            // so a licensed user without schema permission sees a disabled item.
            var isAllowModifyTableStruct = SoftwareLicenseManager.IsAllowModifyTableStruct();
            cmdAppendColumns.Enabled = isAllowModifyTableStruct && HasSchemaPermission();
            cmdAppendColumns.Text = "追加列...";
            cmdAppendColumns.Image = (Image)ContextResources.ctxAppendColumn;
            cmdAppendColumns.Visible = isAllowModifyTableStruct;
        }

        void CmdAppendRows_Click(object sender, CC.ClickEventArgs e)
        {
            AppendRows();
        }

        void CmdAppendRows_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdAppendRows.Text = "追加行...";
            cmdAppendRows.Image = (Image)ContextResources.ctxAppendRow;
        }

        #endregion

        #region 列菜单

        void CmdDataTypeString_Click(object sender, CC.ClickEventArgs e)
        {
            SetDataFormatText();
        }

        void CmdDataTypeString_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdDataTypeString.Text = "文本格式";
        }

        void CmdDataType_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            // Enabled is set before the early return, so it is applied even when the menu ends up
            // hidden.
            cmdDataType.Enabled = HasSchemaPermission();
            cmdDataType.Text = "数据格式";
            if (_grid.BodyCol < 0 || _grid.BodyRow < 0)
            {
                cmdDataType.Visible = false;
                return;
            }
            // Visible only when the column is unlocked and CanEditColumn returns true; the negated
            // OR is equivalent to that AND.
            cmdDataType.Visible = !(Table.Columns[_grid.BodyCol].IsLocked || !CanEditColumn(Table.Columns[_grid.BodyCol]));
        }

        void CmdSetColumnWidth_Click(object sender, CC.ClickEventArgs e)
        {
            // Guards against a current column outside the grid; the width read and set uses grid
            // column indexes, which include fixed columns.
            if (_grid.Col < 0 || _grid.Col >= _grid.Cols.Count) return;
            var width = this._grid.Cols[_grid.Col].WidthDisplay;
            var newWidth = InputForm.Numeric("设置列宽", "请输入列宽", width);
            if (newWidth.HasValue)
                SetColumnWidth((int)newWidth.Value);
        }

        void CmdSetColumnWidth_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdSetColumnWidth.Enabled = HasSchemaPermission();
            cmdSetColumnWidth.Text = "设置列宽...";
        }

        void CmdRemoveColumns_Click(object sender, CC.ClickEventArgs e)
        {
            RemoveColumns();
        }

        void CmdRemoveColumns_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            var isAllowModifyTableStruct = SoftwareLicenseManager.IsAllowModifyTableStruct();
            // Same license and schema-permission split as the append-columns command.
            cmdRemoveColumns.Enabled = isAllowModifyTableStruct && HasSchemaPermission();
            cmdRemoveColumns.Text = "删除列";
            cmdRemoveColumns.Image = (Image)ContextResources.ctxDeleteColumn;
            cmdRemoveColumns.Visible = isAllowModifyTableStruct;
        }

        void CmdInsertColumns_Click(object sender, CC.ClickEventArgs e)
        {
            InsertColumns();
        }

        void CmdInsertColumns_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            var isAllowModifyTableStruct = SoftwareLicenseManager.IsAllowModifyTableStruct();
            // Same split again: license controls visibility, and license plus schema permission
            // controls enabled.
            cmdInsertColumns.Enabled = isAllowModifyTableStruct && HasSchemaPermission();
            cmdInsertColumns.Text = "插入列...";
            cmdInsertColumns.Image = (Image)ContextResources.ctxInsertColumn;
            cmdInsertColumns.Visible = isAllowModifyTableStruct;
        }
        #endregion

        #region 汇总

        void CmdCancelSubtotal_Click(object sender, CC.ClickEventArgs e)
        {
            CancelSubtotal();
        }

        void CmdCancelSubtotal_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdCancelSubtotal.Text = "取消汇总";
            // Shown only when the table already contains a subtotal row.
            e.Visible = Table.Rows.Any(r => r.Role == RowRole.Subtotal);
            // When row ownership is loaded or exclusive, only a manager (Table.IsManager) may
            // cancel subtotals; otherwise the command is enabled for everyone.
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

        void CmdSubtotal_Click(object sender, CC.ClickEventArgs e)
        {
            Subtotal();
        }

        void CmdSubtotal_CommandStateQuery(object sender, CC.CommandStateQueryEventArgs e)
        {
            cmdSubtotal.Text = "分类汇总";
            cmdSubtotal.Image = (Image)ContextResources.ctxSubtotal;
            // Same rule as canceling: with row-owner loading or exclusivity, non-managers get a
            // disabled command. Unlike cancel, visibility is not tied to existing subtotal rows.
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
        #endregion
    }
}
