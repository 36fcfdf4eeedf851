/*
 * Serves the table editor's view side. It turns collection, operation and amount enum values into
 * display labels, switches the lock-dependent controls on or off, and stacks the title, grid and
 * footer in the panel. It also wires tooltips for column headers and toolbar links, and shows or
 * hides the navigation panel as the editor is entered and left. Other parts evaluate drop-down
 * list expressions into operands, select a row from a list, and draw formula reference rectangles.
 * These members share _grid, Table, TitleEditor, FootEditor and tooltipManager. PopulateRowsHeight
 * finishes by calling DoLayout, so the stacked positions follow the new row heights.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1SplitContainer;
using C1.Win.C1Command;
using Galtetro.DTO;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using Galtetro.Model;
using Row = Galtetro.Model.Row;
using CellStyle = Galtetro.Model.CellStyle;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 表格编辑器
    /// </summary>
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// Gives the label for the three listed collection sources; any other value falls through
        /// to an empty string.
        /// </summary>
        private static string CollectObjectEnumToString(CollectObjectEnum coe)
        {
            switch (coe)
            {
                case CollectObjectEnum.科目余额表:
                    return "科目余额表";
                case CollectObjectEnum.明细账:
                    return "明细账";
                case CollectObjectEnum.月度汇总表:
                    return "月度汇总表";
            }
            return "";
        }
        /// <summary>
        /// Gives a full-width plus or minus sign for add and subtract; any other operation gives an
        /// empty string.
        /// </summary>
        private static string OperateEnumToString(CollectCell.OperateEnum oe)
        {
            switch (oe)
            {
                case CollectCell.OperateEnum.加:
                    return "＋";
                case CollectCell.OperateEnum.减:
                    return "－";
            }
            return "";
        }
        /// <summary>
        /// Labels may add a period prefix the enum name lacks, for example 贷方余额 becomes 期末贷方余额 and
        /// 借方发生额 becomes 本期借方发生额; unlisted values give an empty string.
        /// </summary>
        private static string AmountEnumToString(UI.Controls.CellCollect.AmountEnum ae)
        {
            switch (ae)
            {
                case UI.Controls.CellCollect.AmountEnum.贷方发生额:
                    return "本期贷方发生额";
                case UI.Controls.CellCollect.AmountEnum.贷方余额:
                    return "期末贷方余额";
                case UI.Controls.CellCollect.AmountEnum.期初贷方余额:
                    return "期初贷方余额";
                case UI.Controls.CellCollect.AmountEnum.借方发生额:
                    return "本期借方发生额";
                case UI.Controls.CellCollect.AmountEnum.借方余额:
                    return "期末借方余额";
                case UI.Controls.CellCollect.AmountEnum.期初借方余额:
                    return "期初借方余额";
                case UI.Controls.CellCollect.AmountEnum.上期贷方发生额:
                    return "上期贷方发生额";
                case UI.Controls.CellCollect.AmountEnum.上期借方发生额:
                    return "上期借方发生额";
            }
            return "";
        }

        /// <summary>
        /// Writes each cell in the current selection back onto itself. No value changes, but
        /// whatever the grid does on assignment runs again for every cell in the range. The cost
        /// grows with rows times columns selected.
        /// </summary>
        private void ForceRefresh()
        {
            var lr = _grid.Selection;
            for (int irow = lr.TopRow; irow <= lr.BottomRow; irow++)
            {
                for (int jcol = lr.LeftCol; jcol <= lr.RightCol; jcol++)
                {
                    _grid[irow, jcol] = _grid[irow, jcol];
                }
            }
        }

        /// <summary>
        /// Checks body rows start to end, both inclusive, and stops at the first hidden one. If
        /// start is greater than end, no row is checked and the result is false.
        /// </summary>
        private bool AnyHiddenRow(int start, int end)
        {
            for (int irow = start; irow <= end; irow++)
            {
                if (!_grid.BodyGetRow(irow).Visible)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The two branches set the same nine controls to opposite states, and resizing goes to
        /// None or Both. Keep both lists matched when adding a lock-dependent control, or it stays
        /// in its last state after toggling.
        /// </summary>
        void UpdateViewStateForLocker()
        {
            if (IsTableLocked)
            {
                this.cmdLockTable.Checked = true;

                AppCommands.TicketMode.Enabled = false;
                AppCommands.TicketReport.Enabled = false;
                ValidationEditor.Enabled = false;
                TitleEditor.View.Enabled = false;
                FootEditor.View.Enabled = false;
                _grid.AllowEditing = false;
                _grid.AllowResizing = AllowResizingEnum.None;
                FormulaEditor.View.Enabled = false;
                _grid.FilterManager.IsLocked = true;
            }
            else
            {
                this.cmdLockTable.Checked = false;

                AppCommands.TicketMode.Enabled = true;
                AppCommands.TicketReport.Enabled = true;
                ValidationEditor.Enabled = true;
                TitleEditor.View.Enabled = true;
                FootEditor.View.Enabled = true;
                _grid.AllowEditing = true;
                _grid.AllowResizing = AllowResizingEnum.Both;
                FormulaEditor.View.Enabled = true;
                _grid.FilterManager.IsLocked = false;
            }

        }

        /// <summary>
        /// Cell (0,0) is the grid's top-left corner; the lock image is set or cleared, and the
        /// centred alignment is reapplied on every call.
        /// </summary>
        void PopulateTopLeftCell()
        {
            if (IsTableLocked)
                _grid.SetCellImage(0, 0, Resources.TableLock);
            else
                _grid.SetCellImage(0, 0, null);
            _grid.GetCellRange(0, 0).StyleNew.ImageAlign = ImageAlignEnum.CenterCenter;
        }

        /// <summary>
        /// Copies each model row height onto its grid body row. This assumes the grid has at least
        /// Table.Rows.Count body rows. BeginUpdate/EndUpdate keep the grid from repainting once per
        /// row. DoLayout then runs because the new heights can change the grid's size and so where
        /// the footer goes.
        /// </summary>
        void PopulateRowsHeight()
        {
            _grid.BeginUpdate();
            for (int irow = 0; irow < Table.Rows.Count; irow++)
            {
                _grid.BodyGetRow(irow).Height = Table.Rows[irow].Height;
            }
            _grid.EndUpdate();
            DoLayout();
        }


        /// <summary>
        /// Empties the grid down to one column with no rows, clears title and footer rows, and
        /// disables the view and the formula editor.
        /// </summary>
        void SetCorruptedView()
        {
            _grid.Rows.Count = 0;
            _grid.Cols.Count = 1;

            TitleEditor.View.Rows.Count = 0;
            FootEditor.View.Rows.Count = 0;
            View.Enabled = false;
            FormulaEditor.View.Enabled = false;
        }



        void FillDefaultValues()
        {

        }
        #region 布局

        /// <summary>
        /// Splits the panel height among title, grid and footer. For example, a 600 panel with a
        /// title of 80 and a footer of 40 asks for a grid 480 high, set at top 80. Drawing is
        /// suspended for the whole sequence so the intermediate sizes are not painted.
        /// </summary>
        public void DoLayout()
        {
            pnlGrid.SuspendDrawing();

            int titleHeight = TitleEditor.GetHeight();
            TitleEditor.View.Height = titleHeight;
            int handHeight = FootEditor.GetHeight();
            FootEditor.View.Height = handHeight;
            int gridHeight = pnlGrid.Height - titleHeight - handHeight;
            // The last argument is true only when there is no footer. The grid may settle on a
            // height other than the one asked for, which is why the footer position below reads
            // _grid.Height after this call instead of gridHeight.
            _grid.AdjustPosition(new Size(pnlGrid.Width, gridHeight), 0, true, handHeight == 0);
            TitleEditor.AdjustSize();
            FootEditor.AdjustSize();

            _grid.Top = titleHeight;
            // The footer starts one pixel above the grid's bottom edge, so the two borders
            // overlap. With the numbers above and an unchanged 480 grid, that is 80 + 480 - 1 =
            // 559.
            FootEditor.View.Top = titleHeight + _grid.Height - 1;

            pnlGrid.ResumeDrawing();
        }



        public int GetPanelWidth()
        {
            return pnlGrid.Width;
        }

        public int GetGridWidth()
        {
            return _grid.GetGridWidth();
        }

        /// <summary>
        /// Display width of the grid's first column, the column whose top cell PopulateTopLeftCell
        /// fills.
        /// </summary>
        public int Get1stColumnWidth()
        {
            return _grid.Cols[0].WidthDisplay;
        }
        #endregion


        /// <summary>
        /// Each call subscribes a new set of handlers to the grid, column menu and toolbar; nothing
        /// here unsubscribes them.
        /// </summary>
        public void AttachTooltip()
        {
            _grid.MouseMove += (s1, e1) =>
            {
                if (!tooltipManager.ShouldDisplay)
                    return;
                var hti = _grid.HitTest(e1.Location);
                // Only the column header area shows a tip; moving over any other part of the grid
                // hides it.
                switch (hti.Type)
                {
                    case HitTestTypeEnum.ColumnHeader:
                        {
                            var tip = TipInfo.Parse(Galtetro.UI.Controls.Properties.TipResource.表格列头);
                            // If the resource cannot be parsed into a tip, nothing is shown and
                            // any existing tip is left as it is.
                            if (tip != null)
                                tooltipManager.Show(tip, _grid, e1.X, e1.Y);
                        }
                        break;
                    default:
                        tooltipManager.Hide();
                        break;
                }
            };
            _grid.MouseLeave += (s1, e1) =>
            {
                tooltipManager.Hide();
            };
            // The column menu closing hides the tip too: under Mono the grid has no MouseLeave
            // while its menu holds the pointer, and the tip stayed, taking clicks.
            ctxColumn.Closed += (s1, e1) =>
            {
                tooltipManager.Hide();
            };

            ToolBar.CurrentLinkChanged += (s1, e1) =>
            {
                // When tips are switched off, the current tip is hidden rather than left showing.
                if (!tooltipManager.ShouldDisplay)
                {
                    tooltipManager.Hide();
                    return;
                }
                if (e1.CommandLink == null)
                {
                    tooltipManager.Hide();
                    return;
                }
                string tipText = null;
                // Newlines are removed because link captions can be split over lines, so a caption
                // like "填表\n提示" still matches "填表提示". Captions not listed leave tipText null.
                switch (e1.CommandLink.Text.Replace("\n", ""))
                {
                    case "填表提示":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.云表格_填表提示;
                        break;
                    case "列对应采账设置":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.列对应采数设置按钮;
                        break;
                    case "单元格采账设置":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.单元格采数设置按钮;
                        break;
                    case "采账填充":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.采数填充按钮;
                        break;
                    case "表底签名":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.云表格_表底签名;
                        break;
                    case "关联表格":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.云表格_侧边栏_关联表格;
                        break;
                    case "运算表格":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.当前表运算;
                        break;
                    case "校验表格":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.当前表校验;
                        break;
                    case "后退":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.Ribbon菜单_主窗体右上角配置栏_回退;
                        break;
                    case "前进":
                        tipText = Galtetro.UI.Controls.Properties.TipResource.Ribbon菜单_主窗体右上角配置栏_前进;
                        break;
                }
                // This check runs after the switch, so a caption equal to the table-note text gets
                // the note tip whatever the switch chose.
                if (e1.CommandLink.Text.Replace("\n", "") == StringConstBase.Current.TableNote)
                    tipText = Galtetro.UI.Controls.Properties.TipResource.底稿说明;
                var tip = TipInfo.Parse(tipText);
                // When no tip results, the handler returns without calling Show or Hide, so a tip
                // from an earlier link stays up.
                if (tip == null) return;
                var rect = e1.CommandLink.Bounds;
                // The tip is placed at the link's top-left corner in toolbar coordinates.
                tooltipManager.Show(tip, ToolBar, rect.Left, rect.Top);
            };
        }

        /// <summary>
        /// 将此表格的某个添列源数据下拉清单转换为操作数列表，然后公式引擎使用该列表用于条件测试
        /// </summary>
        /// <param name="comboList">下拉青单名称</param>
        /// <returns></returns>
        public Operand GetList(string comboList)
        {
            // A null or blank list name returns before any resolver or environment is built.
            if (string.IsNullOrWhiteSpace(comboList))
                return "";
            var resolver = new FormulaReferenceModelResolver(Table.Project);
            // RowIndex is the grid's current body row, so row-relative references in the
            // expression resolve against the selected row.
            var env = new FormulaEvaluationEnvironment
            {
                Resolver = resolver,
                RowIndex = _grid.BodyRow,
                HostTable = Table,
                RefManager = Table.Project.DataReferenceManager,
                RefEvalContext = new DataReferenceEvaluationContext
                {
                    Project = Table.Project,
                    CurrentTreeNode = Table.TreeNode
                }
            };

            try
            {
                var evaluator = new FormulaEvaluator(comboList) { Env = env };
                var result = evaluator.EvaluateToOperand();
                // The four list operand kinds pass through unchanged; any other result is
                // flattened into a value set ordered by row index.
                if (result is TreeListOperand || result is TableListOperand || result is MultiListOperand || result is InputListOperand)
                    return result;
                else
                    return result.ToValueSetOrderByRowIndex();
            }
            catch (FormulaException)
            {
                // Only FormulaException is turned into an empty value set; any other exception
                // propagates to the caller.
                return ValueSetOperand.Empty;
            }
        }

        /// <summary>
        /// Two pairs are equal only when their cells compare equal with == and both results are
        /// non-null with the same Source. A pair whose result is null equals nothing, not even
        /// itself.
        /// </summary>
        private class ValidateResultEqualityComparer : IEqualityComparer<Tuple<Cell, ValidationResult>>
        {
            public bool Equals(Tuple<Cell, ValidationResult> x, Tuple<Cell, ValidationResult> y)
            {
                return x != null && y != null && x.Item1 == y.Item1 && x.Item2 != null && y.Item2 != null && x.Item2.Source == y.Item2.Source;
            }

            /// <summary>
            /// With every item in one bucket, each lookup compares against all earlier items, so
            /// deduplicating n pairs can take on the order of n² Equals calls.
            /// </summary>
            public int GetHashCode(Tuple<Cell, ValidationResult> obj)
            {
                // 让每项都返回同样的 hash，保证第二步一定要比较
                return 0;
            }
        }
        #region 目录树定位

        /// <summary>
        /// Data holder that pairs a tree node with its id, number and name; it has no behaviour of
        /// its own.
        /// </summary>
        private class NodeNumberInfo
        {
            public int Id { get; set; }
            public string Number { get; set; }
            public string Name { get; set; }
            public TreeNodeBase Node { get; set; }
        }
        #endregion


        /// <summary>
        /// Uses the same two conditions as OnEnterView, but only ever shows the panel. It neither
        /// hides it nor binds a control to it.
        /// </summary>
        public void KeepNavigationPanelVisibleIfNecessary()
        {
            if (Table.Ticket.IsCurrentLevelSupported() && !Table.Ticket.IsEmpty())
            {
                Program.MainForm.ShowNavigationPanel();
            }
            else if (Table.Title.NavTreeCellIdList != null && Table.Title.NavTreeCellIdList.Count>0)
            {
                Program.MainForm.ShowNavigationPanel();
            }
        }
        /// <summary>
        /// The panel is hidden first and shown again only if a case matches. The ticket case wins
        /// over the nav-tree cell list. With no table, the panel stays hidden.
        /// </summary>
        public void OnEnterView()
        {
            Program.MainForm.HideNavigationPanel();
            if (Table == null)
                return;

            if (Table.Ticket.IsCurrentLevelSupported() && !Table.Ticket.IsEmpty())
            {
                Program.MainForm.ShowNavigationPanel();
                Program.MainForm.TicketInputEditor.ShowNavTreePanelForTableEditor(Table);
            }
            else if (Table.Title.NavTreeCellIdList != null && Table.Title.NavTreeCellIdList.Count > 0)
            {
                Program.MainForm.ShowNavigationPanel();
                Program.MainForm.BindControlToNavigationPanel(_navTreeContainer);
            }
        }
        public void OnLeaveView()
        {
            Program.MainForm.HideNavigationPanel();
            // The status bar's summary and filter count are this table's: they go with it.
            Program.MainForm.SelectionStats.BeginUpdateContent(true);
            Program.MainForm.SelectionStats.EndUpdateContent();
        }

        /// <summary>
        /// Binds the editor's own tree container; this is the same control OnEnterView binds in the
        /// nav-tree case.
        /// </summary>
        public void BindNavTreeViewToNavigationPanel()
        {
            Program.MainForm.BindControlToNavigationPanel(_navTreeContainer);
        }
        /// <summary>
        /// 滚动到已有稽核工作的行
        /// </summary>
        /// <param name="rowsList"></param>
        public void ScrollToAvailableRow(List<Row> rowsList)
        {
            if (rowsList == null || rowsList.Count <= 0)
                return;
            // Only the first row in the list that this table contains is selected; the loop breaks
            // after it.
            foreach (Row row in rowsList)
            {
                if (Table.ContainsRow(row))
                {
                    // Keeps the current selection's column span but clamps it into
                    // 0..Cols.Count-1. A negative selection edge falls back to the first non-fixed
                    // column. For example, with 5 columns, LeftCol -1 and RightCol 7 give startCol
                    // = Cols.Fixed and endCol = 4.
                    int startCol = _grid.Cols.Fixed;
                    int endCol = _grid.Cols.Fixed;
                    CellRange range = _grid.Selection;
                    if (range.LeftCol >= 0)
                        startCol = range.LeftCol;
                    if (startCol >= _grid.Cols.Count)
                        startCol = _grid.Cols.Count - 1;
                    if (range.RightCol >= 0)
                        endCol = range.RightCol;
                    if (endCol >= _grid.Cols.Count)
                        endCol = _grid.Cols.Count - 1;
                    if (startCol < 0)
                        startCol = 0;
                    if (endCol < 0)
                        endCol = 0;
                    try
                    {
                        // row.Index counts body rows, so the fixed header row count is added to
                        // get the grid row.
                        int iRow = row.Index + _grid.Rows.Fixed;
                        // The final true asks the grid to bring the selected range into view.
                        _grid.Select(iRow, startCol, iRow, endCol, true);
                    }
                    catch (Exception ex)
                    {
                        // A failed selection is only logged, and the break below still runs, so no
                        // later row in the list is tried.
                        LogWriter.Log(ex);
                    }
                    break;
                }
            }
        }
        public void OnEnterFullScreen()
        {
            pnlToolbar.Visible = false;
        }
        public void OnLeaveFullScreen()
        {
            pnlToolbar.Visible = true;
        }

        /// <summary>
        /// Selection row numbers are used directly as indices into Table.Rows. The result is true
        /// as soon as one row has a role other than the three listed. Any exception, such as an
        /// index past the end, gives false.
        /// </summary>
        bool SelectionContainsOtherRows(CellRange sel)
        {
            try
            {
                for (int i = sel.TopRow; i <= sel.BottomRow; i++)
                {
                    var row = Table.Rows[i];
                    if (row.Role != RowRole.试算表子窗口记录行 && row.Role != RowRole.科目余额表行 && row.Role != RowRole.月度汇总表行)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }


        /// <summary>
        /// Mutates the shared pen and brush fields, so their colour after a call is the last one
        /// drawn.
        /// </summary>
        void DrawFormulaRefRect(Rectangle rect, bool clip, Graphics graphics, Color color)
        {
            _penFormulaRefRect.Color = color;
            // The rectangle is moved up and left by one pixel. If that puts its top above zero,
            // the top is clamped to 0 and the height is cut by the overflow: top -5 with height 30
            // becomes top 0 with height 25.
            rect.Offset(-1, -1);
            if (rect.Top < 0)
                rect = new Rectangle(rect.Left, 0, rect.Width, rect.Height + rect.Top);
            if (clip)
            {
                // Clipping starts one pixel inside the last fixed column and row, so the rectangle
                // is not painted over the row and column headers.
                var x = _grid.Cols.Fixed > 0 ? _grid.Cols[_grid.Cols.Fixed - 1].Right - 1 : 0;
                var y = _grid.Rows.Fixed > 0 ? _grid.Rows[_grid.Rows.Fixed - 1].Bottom - 1 : 0;
                graphics.SetClip(
                    new Rectangle(
                        x,
                        y,
                        _grid.ClientRectangle.Width - x,
                        _grid.ClientRectangle.Height - y
                        ));
            }
            graphics.DrawRectangle(_penFormulaRefRect, rect);
            // The fill uses the border colour at alpha 20 out of 255, drawn after the border.
            _brushFormulaRefRect.Color = Color.FromArgb(20, _penFormulaRefRect.Color);
            graphics.FillRectangle(_brushFormulaRefRect, rect);
            if (clip)
            {
                graphics.ResetClip();
            }
        }

        /// <summary>
        /// A null setting leaves the style untouched. With no format, a general format carrying the
        /// flag is created. Otherwise a copy made by Clone gets the flag and is assigned back, so
        /// the stored format is replaced rather than changed in place.
        /// </summary>
        internal static void ApplyManualInputSetting<T>(CellStyle cellStyle, bool? isAllowManualInput)
        {
            if (!isAllowManualInput.HasValue)
                return;
            if (cellStyle.Format == null)
            {
                var format = new DataFormat(DataFormatType.常规);
                format.IsAllowEditOnExistFormula = isAllowManualInput.Value;
                cellStyle.Format = format;
                return;
            }
            else
            {
                var df = cellStyle.Format.Value.Clone();
                df.IsAllowEditOnExistFormula = isAllowManualInput.Value;
                cellStyle.Format = df;
            }
        }

        /// <summary>
        /// Same steps as ApplyManualInputSetting, with the same null handling and copy-then-assign
        /// behaviour.
        /// </summary>
        internal static void ApplyManualInputSettingToStyle<T>(CellStyle cellStyle, bool? isAllowManualInput)
        {
            if (!isAllowManualInput.HasValue)
                return;
            if (cellStyle.Format == null)
            {
                var format = new DataFormat(DataFormatType.常规);
                format.IsAllowEditOnExistFormula = isAllowManualInput.Value;
                cellStyle.Format = format;
                return;
            }
            else
            {
                var df = cellStyle.Format.Value.Clone();
                df.IsAllowEditOnExistFormula = isAllowManualInput.Value;
                cellStyle.Format = df;
            }
        }

    }
}
