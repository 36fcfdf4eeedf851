/*
 * Tracks which chart panel in the scrollable main panel is under the mouse by polling the cursor
 * on a timer, and turns that hover into the start of a move drag or a resize drag. During a resize
 * it auto-scrolls the panel from a thread-pool timer marshalled to the UI thread, widening the
 * scrollable area with a small placeholder control. It also builds render panels and setting
 * editors for each chart card type and refreshes a chart and the panels that depend on it after
 * its editor closes. The handlers share _currentMouseHoveringControl, _chartPanelSizeChangeMode,
 * the drag-start fields and the last scroll stop positions, so each one resets those it leaves
 * stale.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1Report;
using C1.Win.C1SplitContainer;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Micoat.Audit;
using SkiaSharp;
using System.Collections.Concurrent;

using C1.Win.C1Command;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public partial class ChartEditor : ISetTheme 
    {
        private void EditorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Drawing is suspended for the whole teardown and resumed in finally, so even a logged
            // exception cannot leave the panel frozen.
            _mainPanel.SuspendDrawing();
            try
            {
                EndEditFormula();

                // The hover timer's tick returns early while an editor is open, so this reference
                // must be cleared before hover checking restarts.
                _openingChartSettingEditor = null;
                StartMouseHoverChecking();

                if (Program.MainForm.IsInFullScreen)
                {
                    Program.MainForm.ProjectHierarchyTreePandel.Hide();
                }

                InvalidNeedRenderStringOnDragArea();

                var sd = sender as ChartSettingEditFormBase;

                if (sd != null)
                {
                    // The editor gives its chart panel back through FreeChartPanel; this runs only
                    // when the closing form is a ChartSettingEditFormBase.
                    sd.FreeChartPanelControl(FreeChartPanel);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Restarts the polling timer that drives _controlHoveringCheckTimer_Tick.
        /// </summary>
        protected void StartMouseHoverChecking()
        {
            _controlHoveringCheckTimer.Start();
        }

        /// <summary>
        /// Stops polling and sends a leave to the current hover panel unless it is already
        /// disposed, then forgets it, so no panel stays in a hover state after polling stops.
        /// </summary>
        protected void StopMouseHoverChecking()
        {
            _controlHoveringCheckTimer.Stop();

            if (_currentMouseHoveringControl != null)
            {
                if (!_currentMouseHoveringControl.IsDisposed)
                {
                    _currentMouseHoveringControl.OnMouseHoveringLeave();
                }

                _currentMouseHoveringControl = null;
            }
        }

        /// <summary>
        /// Runs on each hover timer tick and decides which chart panel is under the cursor. It does
        /// nothing while a drag is running, an editor is open or the chart context menu is shown.
        /// When the target is unchanged it forwards a mouse move. When it changes it sends a leave
        /// to the old panel and an enter to the new one. With edit permission either path can start
        /// a move or resize drag.
        /// </summary>
        private void _controlHoveringCheckTimer_Tick(object sender, EventArgs e)
        {
            if (_mainPanel.IsInDragging)
            {
                return;
            }

            if (_openingChartSettingEditor != null)
            {
                return;
            }

            if (this._ctxChartPanelIsInShowing)
            {
                return;
            }

            // The hover is dropped when the main view is not the active form, so a panel does not
            // keep its hover look while another window has focus.
            if (!Program.MainForm.View.CanFocus || Form.ActiveForm != Program.MainForm.View)
            { //如果主窗口没有激活，则也取消对控件的鼠标悬浮检查
                if (_currentMouseHoveringControl != null)
                {
                    if (!_currentMouseHoveringControl.IsDisposed)
                    {
                        _currentMouseHoveringControl.OnMouseHoveringLeave();
                    }

                    _currentMouseHoveringControl = null;
                }

                return;
            }

            if (_currentMouseHoveringControl != null)
            {
                // A disposed panel is forgotten here without a leave call, because calling into a
                // disposed control is skipped everywhere else as well.
                if (_currentMouseHoveringControl.IsDisposed)
                {
                    _currentMouseHoveringControl = null;
                }
            }


            int iCount = _mainPanel.Controls.Count;

            // Cursor.Position is in screen coordinates, so each panel's client rectangle is
            // converted to screen coordinates before the hit test.
            Point pt = Cursor.Position;
            ChartPanelBase validTargetControl = null;
            int validTargetControlDepth = -1;

            for (int i = 0; i < iCount; i++)
            {
                var c = _mainPanel.Controls[i];

                if (c.IsDisposed)
                {
                    continue;
                }

                ChartPanelBase cc = c as ChartPanelBase;

                if (cc == null)
                {
                    continue;
                }

                // Children that are not ChartPanelBase, such as the scroll placeholder, were
                // skipped above and can never become the hover target.
                if (cc.RectangleToScreen(cc.ClientRectangle).Contains(pt))
                {
                    if (validTargetControl == null)
                    {
                        validTargetControl = cc;
                        validTargetControlDepth = i;
                    }
                    else
                    {
                        try
                        {
                            // When panels overlap, the one with the smaller child index is kept;
                            // in WinForms index 0 is the front-most control, so the visible panel
                            // wins. A failing index lookup leaves the earlier choice in place.
                            int childDepth = _mainPanel.Controls.GetChildIndex(c);
                            if (childDepth < validTargetControlDepth)
                            {
                                validTargetControl = cc;
                                validTargetControlDepth = i;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }

            if (validTargetControl == _currentMouseHoveringControl)
            {
                if (validTargetControl != null)
                {
                    // PointToClient turns the screen cursor into the panel's own coordinates,
                    // which the panel uses to work out whether the cursor is on its drag or border
                    // area.
                    validTargetControl.OnMouseMove(validTargetControl.PointToClient(pt));

                    // Users who may only view get hover feedback but never start a move or resize.
                    if (IsHasEditPermission) //有权限。 因为权限分为查看，编辑
                    {
                        if (validTargetControl.IsWantToDragPanelPosition)
                        {
                            // A move request is tested before a resize request, so a panel
                            // reporting both is moved.
                            OnUserWantToDragChartPanel(validTargetControl);
                        }

                        else if (validTargetControl.IsWantToDragPanelSize != ChartPanelBase.BorderDragArea.None)
                        {
                            OnUserWantToDragChangeChartPanelSize(validTargetControl, validTargetControl.IsWantToDragPanelSize);
                        }
                    }
                }

                return;
            }

            // The target changed: the old panel gets its leave before the new one gets its enter,
            // so at most one panel is in a hover state.
            if (_currentMouseHoveringControl != null)
            {
                if (!_currentMouseHoveringControl.IsDisposed)
                {
                    _currentMouseHoveringControl.OnMouseHoveringLeave();
                }

                _currentMouseHoveringControl = null;
            }

            _currentMouseHoveringControl = validTargetControl;

            if (_currentMouseHoveringControl != null)
            {
                // AllowEditChart is set before the enter call, so the panel can show or hide its
                // edit affordances based on permission.
                _currentMouseHoveringControl.AllowEditChart = IsHasEditPermission;
                _currentMouseHoveringControl.OnMouseHoveringEnter();
                _currentMouseHoveringControl.OnMouseMove(validTargetControl.PointToClient(pt));

                if (IsHasEditPermission) //有权限。 因为权限分为查看，编辑
                {
                    if (validTargetControl.IsWantToDragPanelPosition)
                    {
                        OnUserWantToDragChartPanel(validTargetControl);
                    }

                    else if (validTargetControl.IsWantToDragPanelSize != ChartPanelBase.BorderDragArea.None)
                    {
                        OnUserWantToDragChangeChartPanelSize(validTargetControl, validTargetControl.IsWantToDragPanelSize);
                    }
                }
            }
        }

        /// <summary>
        /// Treats a hidden scrollbar as being at the bottom. The last reachable value is Maximum -
        /// LargeChange + 1; for example Maximum 1000 and LargeChange 300 give 701, so a Value of
        /// 701 or more counts as the bottom.
        /// </summary>
        private bool IsVerticalScrollAtBottom()
        {
            if (!_mainPanel.VerticalScroll.Visible)
            {
                return true;
            }

            var maxScroll = _mainPanel.VerticalScroll.Maximum - _mainPanel.VerticalScroll.LargeChange + 1;
            var currValue = _mainPanel.VerticalScroll.Value;

            return currValue >= maxScroll;
        }

        /// <summary>
        /// A hidden scrollbar also counts as being at the top, so with no scrollbar both checks are
        /// true and AutoScrollToUp returns at once.
        /// </summary>
        private bool IsVerticalScrollAtTop()
        {
            if (!_mainPanel.VerticalScroll.Visible)
            {
                return true;
            }

            return Math.Abs(_mainPanel.VerticalScroll.Value) <= 0;
        }

        /// <summary>
        /// Runs every 50 ms while auto-scroll is on. It stops itself once no resize drag is active,
        /// because only resizing auto-scrolls. A posted callback that arrives after StopAutoScroll
        /// lands here too, and StopAutoScroll then does nothing because the timer is already null.
        /// </summary>
        private void _autoScrollTimer_Tick(object sender, EventArgs e)
        {
            if (_chartPanelSizeChangeMode == ChartPanelBase.BorderDragArea.None)
            {
                StopAutoScroll();
                return;
            }

            if (IsNeedAutoScrollToDown())
            {
                // Going down discards the remembered upward stop position, so a later upward
                // scroll starts again from the charts' bottom edge rather than from an old value.
                _lastScrollUpStopPostion = -1;
                AutoScrollToDown();
            }
            else
            {
                // Any tick that does not scroll down resets the downward stop position for the
                // same reason.
                _lastScrollDownStopPostion = -1;

                if (IsNeedAutoScrollToUp())
                {
                    AutoScrollToUp();
                }
                else
                {
                    StopAutoScroll();
                }
            }
        }

        /// <summary>
        /// Scrolls down by _autoScrollDownSpeed while there is room. At the bottom it grows the
        /// scrollable area by moving a 2x2 placeholder control below the charts and then jumps to
        /// the new maximum. Exceptions are swallowed and drawing is always resumed.
        /// </summary>
        private void AutoScrollToDown()
        {
            _mainPanel.SuspendDrawing();

            try
            {
                var currScrollPostion = _mainPanel.AutoScrollPosition.Y;

                if (!IsVerticalScrollAtBottom())
                {
                    if (_mainPanel.VerticalScroll.Visible)
                    {
                        // The AutoScrollPosition getter returns negative offsets but the setter
                        // takes positive ones, hence Math.Abs before adding the speed.
                        var absScroll = Math.Abs(_mainPanel.AutoScrollPosition.Y);
                        _mainPanel.AutoScrollPosition = new Point(0, absScroll + _autoScrollDownSpeed);
                    }
                }
                else
                {
                    // The placeholder is added lazily and placed at logical (0, 0) first; it
                    // exists only to push the panel's scrollable extent further down.
                    if (_holderPlaceControl.Parent != _mainPanel)
                    {
                        _mainPanel.Controls.Add(_holderPlaceControl);
                        _holderPlaceControl.Size = new Size(2, 2);
                        SetMainPanelControlLogicalPosition(_holderPlaceControl, new Point(0, 0));
                    }

                    int chartControlBottomEdge = GetChartControlBottomEdgeMaxValue();

                    // The placeholder moves only while the lowest chart edge is at most 50000;
                    // past that the panel stops growing and the tick keeps calling without effect.
                    if (chartControlBottomEdge <= 50000)
                    {
                        int st;

                        // The first step starts from the charts' bottom edge and later steps build
                        // on the last position. With a bottom edge of 1200 and a speed of 20, the
                        // placeholder goes to 1220, then 1240, then 1260.
                        if (_lastScrollDownStopPostion == -1)
                        {
                            st = chartControlBottomEdge + _autoScrollDownSpeed;
                        }
                        else
                        {
                            st = _lastScrollDownStopPostion + _autoScrollDownSpeed;
                        }

                        _lastScrollDownStopPostion = st;

                        SetMainPanelControlLogicalPosition(_holderPlaceControl, new Point(0, st));

                        // PerformLayout makes the panel recompute its scroll range from the moved
                        // placeholder, so the Maximum read just below already includes the new
                        // extent.
                        _mainPanel.PerformLayout();

                        if (_mainPanel.VerticalScroll.Visible)
                        {
                            var c = _mainPanel.VerticalScroll.Maximum - _mainPanel.VerticalScroll.LargeChange + 1;
                            _mainPanel.AutoScrollPosition = new Point(0, c);
                        }

                        _mainPanel.Invalidate();
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Scrolls up toward the top during a resize drag. While the view is still over the charts
        /// it only lowers the scroll offset, clamped at 0. Once the view is below every chart it
        /// pulls the placeholder up, shrinking the extra space the downward scroll added.
        /// </summary>
        private void AutoScrollToUp()
        {
            if (IsVerticalScrollAtTop())
            {
                return;
            }

            _mainPanel.SuspendDrawing();

            try
            {
                if (_holderPlaceControl.Parent != _mainPanel)
                {
                    _mainPanel.Controls.Add(_holderPlaceControl);
                    _holderPlaceControl.Size = new Size(2, 2);
                    SetMainPanelControlLogicalPosition(_holderPlaceControl, new Point(0, 0));
                }

                int oldPos = Math.Abs(_mainPanel.AutoScrollPosition.Y);
                int chartControlBottomEdge = GetChartControlBottomEdgeMaxValue();

                // The check compares the lowest chart edge with the current scroll offset; if the
                // charts still reach below the top of the view, a plain scroll is enough.
                if (chartControlBottomEdge > Math.Abs(_mainPanel.VerticalScroll.Value))
                {
                    _mainPanel.AutoScrollPosition = new Point(0, Math.Max(0, oldPos - _autoScrollUpSpeed));
                }
                else
                {
                    int st;

                    if (_lastScrollUpStopPostion == -1)
                    {
                        // The first upward step starts one panel height below the charts' bottom
                        // edge. With a bottom edge of 1200, a height of 600 and a speed of 20 it
                        // gives 1780, and later steps give 1760, 1740 and so on.
                        st = chartControlBottomEdge + _mainPanel.Height - _autoScrollUpSpeed;
                    }
                    else
                    {
                        st = _lastScrollUpStopPostion - _autoScrollUpSpeed;
                    }

                    _lastScrollUpStopPostion = st;

                    SetMainPanelControlLogicalPosition(_holderPlaceControl, new Point(0, st));
                    _mainPanel.PerformLayout();

                    var c = _mainPanel.VerticalScroll.Maximum - _mainPanel.VerticalScroll.LargeChange + 1;
                    // After shrinking the extent the view is pinned to the new bottom, clamped at
                    // 0 in case the range collapses.
                    _mainPanel.AutoScrollPosition = new Point(0, Math.Max(0, c));
                }

                _mainPanel.Invalidate();
            }
            catch (Exception)
            {

            }
            finally
            {
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Creates the auto-scroll timer only if none is running, so repeated calls while dragging
        /// do not stack timers. It fires at once and then every 50 ms on a thread-pool thread.
        /// BeginInvoke on View runs each frame on the UI thread, as WinForms controls require.
        /// </summary>
        private void StartAutoScroll()
        {
            if (_autoScrollTimer == null)
            {
                _autoScrollTimer = new System.Threading.Timer(
                    state =>
                    {
                        View.BeginInvoke(new Action(() =>
                        {
                            RunAutoScrollFrameUpdate();
                        }));
                    },
                    null,
                    0,
                    50);
            }
        }

        private void RunAutoScrollFrameUpdate()
        {
            _autoScrollTimer_Tick(null, EventArgs.Empty);
        }


        /// <summary>
        /// Change(-1, -1) disables further callbacks before the timer is disposed. Both stop
        /// positions are reset so the next auto-scroll starts from the charts' bottom edge.
        /// </summary>
        private void StopAutoScroll()
        {
            if (_autoScrollTimer != null)
            {
                _autoScrollTimer.Change(-1, -1);
                _autoScrollTimer.Dispose();
                _autoScrollTimer = null;
                _lastScrollDownStopPostion = -1;
                _lastScrollUpStopPostion = -1;
            }
        }

        /// <summary>
        /// Puts the shared formula editor into chart-cell mode for this chart and its project. It
        /// disables this editor's toolbar, the table editor toolbar and the ribbon so nothing else
        /// can be edited mid-formula. The table editor's selection is cached first so
        /// EndEditFormula can restore it.
        /// </summary>
        protected void BeginEditFormula()
        {
            _tbr.Enabled = false;
            Program.MainForm.FormulaEditor.Context.Kind = FormulaContextKind.ChartCell;
            Program.MainForm.FormulaEditor.Context.Chart = this.Chart;
            Program.MainForm.FormulaEditor.Context.Project = Chart.TreeNode.Project;
            Program.MainForm.TableEditor.CacheAuxEditSelection();
            Program.MainForm.TableEditor.ToolBar.Enabled = false;
            Program.MainForm.CurrentEdition.Ribbon.Enabled = false;
            Program.MainForm.TableEditor.BeginFormula();
        }

        /// <summary>
        /// Undoes BeginEditFormula in reverse: re-enables the bars, ends the formula and restores
        /// the cached selection. It then reselects the chart held by the formula context in the
        /// project hierarchy, adopts it as Chart and switches back to the chart input view. The
        /// chart is read from the context, so its Chart and TreeNode must be set, as
        /// BeginEditFormula does.
        /// </summary>
        protected void EndEditFormula()
        {
            _tbr.Enabled = true;
            Program.MainForm.TableEditor.ToolBar.Enabled = true;
            Program.MainForm.CurrentEdition.Ribbon.Enabled = true;
            Program.MainForm.TableEditor.EndFormula();
            Program.MainForm.TableEditor.RestoreAuxEditSelection();
            var contextBackup = Program.MainForm.FormulaEditor.Context.Clone();
            Program.MainForm.ProjectHierarchy.FindAndSelectNode(contextBackup.Chart.TreeNode);
            this.Chart = contextBackup.Chart;
            Program.MainForm.SwitchToChartInputView();
            Program.MainForm.FormulaEditor.RefIntervals = null;
        }

        /// <summary>
        /// Picks the setting editor for a card by its runtime type. Some editors serve two card
        /// types, for example ChartSettingEditForm_Column for both ChartCard_ZhuXingTu and
        /// ChartCard_DuiJiZhuXingTu. A card matching no case yields null. Cases are tested in
        /// order, so a type deriving from an earlier-listed type would get that earlier editor.
        /// </summary>
        protected ChartSettingEditFormBase CreateChartSettingEditForm(ChartCard chartSetting)
        {
            ChartSettingEditFormBase editor = null;

            switch (chartSetting)
            {
                case ChartCard_ZheXianTu chartZheXianTu:
                    editor = new ChartSettingEditForm_CartesianChart(chartZheXianTu, this);
                    break;

                case ChartCard_PingHuaZheXianTu chartPingHuaZheXianTu:
                    editor = new ChartSettingEditForm_CartesianChart(chartPingHuaZheXianTu, this);
                    break;

                case ChartCard_ZhuXingTu chartZhuXingTu:
                    editor = new ChartSettingEditForm_Column(chartZhuXingTu, this);
                    break;

                case ChartCard_DuiJiZhuXingTu chartDuiJiZhuXingTu:
                    editor = new ChartSettingEditForm_Column(chartDuiJiZhuXingTu, this);
                    break;

                case ChartCard_TiaoXingTu chartTiaoXingTu:
                    editor = new ChartSettingEditForm_Row(chartTiaoXingTu, this);
                    break;

                case ChartCard_DuiJiTiaoXingTu chartDuiJiTiaoXingTu:
                    editor = new ChartSettingEditForm_Row(chartDuiJiTiaoXingTu, this);
                    break;

                case ChartCard_BingTu chartBingTu:
                    editor = new ChartSettingEditForm_PieChart(chartBingTu, this);
                    break;

                case ChartCard_YuanHuanTu chartYuanHuanTu:
                    editor = new ChartSettingEditForm_YuanHuanTu(chartYuanHuanTu, this);
                    break;

                case ChartCard_AnNiuZu chartBtnGroup:
                    editor = new ChartSettingEditForm_ButtonGroup(chartBtnGroup, this);
                    break;

                case ChartCard_LieBiaoKuang chartList:
                    editor = new ChartSettingEditForm_List(chartList, this);
                    break;

                case ChartCard_JinDuHuan chartJDH:
                    editor = new ChartSettingEditForm_JinDuHuan(chartJDH, this);
                    break;

                case ChartCard_ZhiBiaoKa chartLed:
                    editor = new ChartSettingEditForm_ZhiBiaoKa(chartLed, this);
                    break;

                case ChartCard_ZuHeTu chartZH:
                    editor = new ChartSettingEditForm_ZuHeTu(chartZH, this);
                    break;
            }

            return editor;
        }

        /// <summary>
        /// Returns a pooled panel for the type when GetChartPanelFromFreeCachePool has one, and
        /// otherwise builds a new one. An unlisted type returns null, which callers must check.
        /// </summary>
        public static ChartPanelBase CreateChartRenderPanel(ChartCardType type)
        {
            ChartPanelBase chartRenderControl = GetChartPanelFromFreeCachePool(type);

            if (chartRenderControl != null)
            {
                return chartRenderControl;
            }

            switch (type)
            {
                case ChartCardType.zhexiantu:
                    return new ChartPanel_ZheXianTu();

                case ChartCardType.pinghuazhexiantu:
                    return new ChartPanel_PingHuaZheXianTu();

                case ChartCardType.zhuxingtu:
                    return new ChartPanel_ZhuXingTu();

                case ChartCardType.duijiZhuXingTu:
                    return new ChartPanel_DuiJiZhuXingTu();

                case ChartCardType.tiaoXingTu:
                    return new ChartPanel_TiaoXingTu();

                case ChartCardType.duijiTiaoXingTu:
                    return new ChartPanel_DuiJiTiaoXingTu();

                case ChartCardType.bingtu:
                    return new ChartPanel_BingTu();

                case ChartCardType.yuanhuantu:
                    return new ChartPanel_YuanHuanTu();


                case ChartCardType.annniuzu:
                    return new ChartPanel_ButtonGroup();

                case ChartCardType.liebiaokuang:
                    return new ChartPanel_List();

                case ChartCardType.jindutiao:
                    return new ChartPanel_JinDuHuan();

                case ChartCardType.zhibiaoka:
                    return new ChartPanel_ZhiBiaoKa();

                case ChartCardType.zhuhetuchart:
                    return new ChartPanel_ZuHeTu();
            }

            return null;
        }

        /// <summary>
        /// Creates or reuses a render panel for the card and wires its callbacks back to this
        /// editor. It records the panel-to-card mapping in _chartDic and brings the panel to the
        /// front. The card is added to the showing page only when isAddToChartModel is true, so
        /// cards already in the model are not added twice. An unknown card type returns null and
        /// changes nothing.
        /// </summary>
        protected ChartPanelBase AddChartCard(ChartCard chartSetting, bool isAddToChartModel)
        {
            ChartPanelBase chartRenderControl = CreateChartRenderPanel(chartSetting.ChartCardType);

            if (chartRenderControl == null)
            {
                return null;
            }

            chartRenderControl.GetGridCellRectangleCallback = GetGridCellRectByIndex;
            chartRenderControl.LeftButtonClickCallback = ChartPanelLeft_Clicked;
            chartRenderControl.RightButtonClickCallback = ChartPanelRight_Clicked;
            chartRenderControl.CaptionDoubleClickCallback = OnCaptionArea_DoubleClicked;
            chartRenderControl.GetDragAreaRenderStringHandle = OnGetDragAreaDisplayString;
            chartRenderControl.LeftButtonDoubleClickCallback = ChartPanelLeft_DoubleClicked;

            _mainPanel.Controls.Add(chartRenderControl);
            _chartDic[chartRenderControl] = chartSetting;

            // BringToFront gives the new panel child index 0, which the hover tick and
            // UpdateDrawOrder treat as front-most.
            chartRenderControl.BringToFront();

            RefreshChartPanelControl(chartRenderControl, chartSetting, true);

            if (isAddToChartModel)
            {
                Chart.AddChartCard(_inShowingPage, chartSetting);
            }

            return chartRenderControl;
        }

        /// <summary>
        /// Copies each panel's child index into its card's ZOrder, so a smaller ZOrder means the
        /// card is drawn further in front.
        /// </summary>
        private void UpdateDrawOrder()
        {
            foreach (var kvp in _chartDic)
            {
                kvp.Value.ZOrder = _mainPanel.Controls.GetChildIndex(kvp.Key);
            }
        }

        /// <summary>
        /// Applies a confirmed edit. Cancelled dialogs, panels no longer in _chartDic and a null
        /// result change nothing. The result is copied into the existing card, so _chartDic and the
        /// page keep the same instance. References are rebuilt before dependents are looked up, so
        /// panels that depend on the edited chart are found by its new settings.
        /// </summary>
        private void OnChartSettingEditorClosed(ChartSettingEditFormBase editorForm, DialogResult dialogResult)
        {
            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            ChartPanelBase chartRenderControl = editorForm.UserData as ChartPanelBase;

            ChartCard chartSetting;
            if (!_chartDic.TryGetValue(chartRenderControl, out chartSetting))
            {
                return;
            }

            var outputChart = editorForm.GetInputResult();

            if (outputChart == null)
            {
                return;
            }

            outputChart.CopyDataTo(chartSetting);
            chartSetting.FlagSettingDirty();


            UpdateChartElementDependReferences(_inShowingPage.CardList); //更新引用
            List<ChartPanelBase> dependPanels = GetDependChartElementPanels(chartSetting);

            _mainPanel.SuspendDrawing();

            try
            {
                // The edited panel drops its previous render data before redrawing, while
                // dependent panels are refreshed with false and keep theirs.
                chartRenderControl.ClearPreviousRenderData();
                RefreshChartPanelControl(chartRenderControl, chartSetting, true);

                if (dependPanels != null)
                {
                    foreach (var dc in dependPanels)
                    {
                        RefreshChartPanelControl(dc, dc.ChartSetting, false);
                    }
                }

                _mainPanel.Invalidate();
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, "更新图表参数时发生异常");
            }
            finally
            {
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Finds panels whose charts depend on the target chart, for example when chart B's
        /// references include A's guid, editing A returns B's panel. It skips entries with no
        /// dependencies and the target's own entry. Dependent charts are matched to cards on the
        /// showing page and then to panels by ChartGuid. It returns null rather than an empty list
        /// when nothing matches.
        /// </summary>
        protected List<ChartPanelBase> GetDependChartElementPanels(ChartCard target)
        {
            List<ChartCard> chartCards = new List<ChartCard>();

            foreach (var item in _chartDependReferecnes)
            {
                if (item.DependOtherChartsGuid == null || item.DependOtherChartsGuid.Count == 0)
                {
                    continue;
                }

                if (item.CurrentChartGuid == target.ChartGuid)
                {
                    continue;
                }

                //查找依赖于当前图表的其他图表
                var intervalDependFormulaData = item.DependOtherChartsGuid.
                    FirstOrDefault(u => u == target.ChartGuid);

                if (intervalDependFormulaData != null)
                {
                    ChartCard currChartCard = this._inShowingPage.CardList.FirstOrDefault(k => k.ChartGuid == item.CurrentChartGuid);
                    if (currChartCard != null)
                    {
                        chartCards.Add(currChartCard);
                    }
                }
            }

            if (chartCards.Count == 0)
            {
                return null;
            }

            List<ChartPanelBase> dependPanels = new List<ChartPanelBase>();
            var panelList = _chartDic.Keys.ToList();

            foreach (var dc in chartCards)
            {
                foreach (var cl in panelList)
                {
                    // Only the first panel with a matching guid is taken for each card.
                    if (cl.ChartSetting != null)
                    {
                        if (cl.ChartSetting.ChartGuid == dc.ChartGuid)
                        {
                            dependPanels.Add(cl);
                            break;
                        }
                    }
                }
            }

            if (dependPanels.Count == 0)
            {
                return null;
            }

            return dependPanels;
        }

        /// <summary>
        /// Starts moving a panel. The size mode is reset to None first, so any running auto-scroll
        /// tick stops. The cursor and panel start positions are stored in logical coordinates, so
        /// scrolling during the drag does not shift the offset between them. The hover is cleared
        /// because the hover tick does nothing while the main panel is dragging.
        /// </summary>
        protected void OnUserWantToDragChartPanel(ChartPanelBase target)
        {
            _mainPanel.SuspendDrawing();

            try
            {
                _chartPanelSizeChangeMode = ChartPanelBase.BorderDragArea.None;

                Point cursorDesignLogicPositionInPanel = _mainPanel.PointToClient(Cursor.Position);
                _dragStartCursorPosition = GetMainPanelLogicalPosition(cursorDesignLogicPositionInPanel);

                _dragStartChartControlPosition = GetMainPanelControlLogicalPosition(target);
                _currentSelectedChartControl = target;
                this.BringChartPanelToFront(target);
                _mainPanel.StartDragControl(target);
                target.IsInDraging = true;

                if (_currentMouseHoveringControl != null)
                {
                    _currentMouseHoveringControl.OnMouseHoveringLeave();
                    _currentMouseHoveringControl = null;
                }

                _mainPanel.Cursor = _curDraggingPosition;
                _mainPanel.ShowGridLine = true;
                _mainPanel.Invalidate();
            }
            finally
            {
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Logical positions ignore scrolling. AutoScrollPosition is zero or negative, so with the
        /// view scrolled 300 down (Y = -300) a control at Location.Y 50 has logical Y 350.
        /// </summary>
        protected int GetMainPanelControlLogicalPositionX(Control target)
        {
            return target.Location.X - _mainPanel.AutoScrollPosition.X;
        }

        protected int GetMainPanelControlLogicalPositionY(Control target)
        {
            return target.Location.Y - _mainPanel.AutoScrollPosition.Y;
        }

        /// <summary>
        /// Turns a point in the panel's client area into the same scroll-independent coordinates
        /// used for control positions.
        /// </summary>
        protected Point GetMainPanelLogicalPosition(Point pt)
        {
            int x1 = pt.X - _mainPanel.AutoScrollPosition.X;
            int y1 = pt.Y - _mainPanel.AutoScrollPosition.Y;
            return new Point(x1, y1);
        }

        protected Point GetMainPanelControlLogicalPosition(Control target)
        {
            int x1 = target.Location.X - _mainPanel.AutoScrollPosition.X;
            int y1 = target.Location.Y - _mainPanel.AutoScrollPosition.Y;
            return new Point(x1, y1);
        }

        protected void SetMainPanelControlLogicalPositionX(Control target, int x)
        {
            target.Left = x + _mainPanel.AutoScrollPosition.X;
        }

        protected void SetMainPanelControlLogicalPositionY(Control target, int y)
        {
            target.Top = y + _mainPanel.AutoScrollPosition.Y;
        }

        /// <summary>
        /// Inverse of GetMainPanelControlLogicalPosition: logical Y 350 with AutoScrollPosition.Y
        /// -300 places the control at Location.Y 50.
        /// </summary>
        protected void SetMainPanelControlLogicalPosition(Control target, Point pt)
        {
            target.Location = new Point(pt.X + _mainPanel.AutoScrollPosition.X, pt.Y + _mainPanel.AutoScrollPosition.Y);
        }

        /// <summary>
        /// Starts resizing a panel from the given border area. The card's cell rectangle is
        /// recorded as inclusive corners, so LocationX 2 with Width 3 gives columns 2 through 4.
        /// Pixel position, size and logical cursor are stored as the drag start. Setting
        /// _chartPanelSizeChangeMode to a value other than None is what lets the auto-scroll tick
        /// keep running.
        /// </summary>
        protected void OnUserWantToDragChangeChartPanelSize(ChartPanelBase target,
            ChartPanelBase.BorderDragArea dragArea)
        {
            _mainPanel.SuspendDrawing();

            try
            {
                // The panel's cursor is read before anything else changes, so the main panel shows
                // the same resize cursor for the whole drag.
                var cur = target.Cursor;

                _chartPanelSizeChangeMode = dragArea;
                _dragStartLeftTopCornerCellIndex = new Point(target.ChartSetting.LocationX, target.ChartSetting.LocationY);
                _dragStartRightBottomCornerCellIndex = new Point(target.ChartSetting.LocationX + target.ChartSetting.Width - 1,
                    target.ChartSetting.LocationY + target.ChartSetting.Height - 1);
                _dragStartChartControlPosition = GetMainPanelControlLogicalPosition(target);
                _dragStartChartControlSize = target.Size;

                Point cursorDesignLogicPositionInPanel = _mainPanel.PointToClient(Cursor.Position);
                _dragStartCursorPosition = GetMainPanelLogicalPosition(cursorDesignLogicPositionInPanel);

                _currentSelectedChartControl = target;
                this.BringChartPanelToFront(target);
                _mainPanel.StartDragControl(target);
                target.IsInDraging = true;

                if (_currentMouseHoveringControl != null)
                {
                    _currentMouseHoveringControl.OnMouseHoveringLeave();
                    _currentMouseHoveringControl = null;
                }

                _mainPanel.Cursor = cur;
                _mainPanel.ShowGridLine = true;
                _mainPanel.Invalidate();
            }
            finally
            {
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Ignores presses while a formula is being edited. A right press records the position and
        /// shows the empty-area menu only to users with edit permission. Other presses refresh the
        /// hovered panel's state with a mouse move and then start a resize on a border, a move on
        /// the drag area, or release the hover. Every path that starts no drag leaves the size mode
        /// at None.
        /// </summary>
        private void _mainPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.IsEditingFormula)
            {
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                _ctxMainPanelLastEmptyPopupPosition = e.Location;

                if (IsHasEditPermission)
                {
                    _ctxMainPanelEmpty.ShowContextMenu(_mainPanel, e.Location);
                }

                return;
            }

            if (_currentMouseHoveringControl != null)
            {
                if (_currentMouseHoveringControl.IsDisposed)
                {
                    _currentMouseHoveringControl = null;
                    _chartPanelSizeChangeMode = ChartPanelBase.BorderDragArea.None;
                    return;
                }

                // The hover tick only samples the cursor periodically, so the panel's border and
                // drag-area state is refreshed at the exact press position before being read.
                _currentMouseHoveringControl.OnMouseMove(_currentMouseHoveringControl.PointToClient(Cursor.Position));

                if (_currentMouseHoveringControl.MouseOverBorderArea != ChartPanelBase.BorderDragArea.None)
                {
                    OnUserWantToDragChangeChartPanelSize(_currentMouseHoveringControl,
                        _currentMouseHoveringControl.MouseOverBorderArea);
                }
                else if (_currentMouseHoveringControl.IsMouseOverDragPanelArea)
                {
                    OnUserWantToDragChartPanel(_currentMouseHoveringControl);
                }
                else
                {
                    _currentMouseHoveringControl.OnMouseHoveringLeave();
                    _currentMouseHoveringControl = null;
                    _chartPanelSizeChangeMode = ChartPanelBase.BorderDragArea.None;
                }
            }
            else
            {
                _chartPanelSizeChangeMode = ChartPanelBase.BorderDragArea.None;
            }
        }

        private void _mainPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_mainPanel.IsInDragging)
            {
                return;
            }
        }

        /// <summary>
        /// Public entry that refreshes a panel with false as the third argument, the same value
        /// used for dependent panels after an edit, while AddChartCard and the edited panel itself
        /// pass true.
        /// </summary>
        public void RefreshChartPanelContent(Control target, ChartCard chartSetting)
        {
            RefreshChartPanelControl(target, chartSetting, false);
        }
    }
}
