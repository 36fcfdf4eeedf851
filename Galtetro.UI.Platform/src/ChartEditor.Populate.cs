/*
 * Loads a chart into the editor, picks the page to show, and rebuilds the page tab strip, title
 * bar, toolbar state and chart card panels from the chart's style settings and page data.
 * Switching pages saves the outgoing page's scroll position and per-panel cache data, and restores
 * them when that page is shown again. Cards are added in an order computed from the chart names
 * their formulas reference, and when a panel's selected value changes, every card that depends on
 * it directly or through other cards is refreshed. Populate must run first, since most other
 * methods read Chart and _inShowingPage without checking them for null. Other handlers route panel
 * clicks to opening a referenced table, inserting a GetValue call into the formula being edited,
 * showing the context menu, or renaming captions.
 */
using Galtetro.DTO;
using Galtetro.Model;
using Chart = Galtetro.Model.Chart;
using MessageBox = Galtetro.UI.Controls.MessageBox;
using Galtetro.UI.Controls;
using Galtetro.UI.HierarchyTree;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Galtetro.UI.Platform
{
    public partial class ChartEditor : ISetTheme
    {
        #region Methods

        /// <summary>
        /// Rebuilds the whole editor for the current Chart. It returns early when Chart is null,
        /// and shows an empty corrupted view plus a message when loading marks the chart corrupted.
        /// </summary>
        public void Populate()
        {
            // Cleared before the null check, so dependency data from a previously shown chart is
            // dropped even when no chart is set now.
            ClearChartDependReferences();

            if (Chart == null)
            {
                return;
            }

            // _holderPlaceControl is taken out of whatever container currently holds it before the
            // chart content is rebuilt.
            if (_holderPlaceControl.Parent != null)
            {
                _holderPlaceControl.Parent.Controls.Remove(_holderPlaceControl);
            }

            Chart.LoadAndReturn();

            // On a corrupted chart, all panels are removed, the page strip and title are collapsed
            // to zero height, and nothing else is populated.
            if (Chart.IsCorrupted)
            {
                SetCorruptedView();

                MessageBox.Show(MessageBoxIcon.None, "图表 " + Chart.TreeNode.Name + " 数据已损坏，请尝试删除此图表重新编辑。",
                MessageBoxButtons.OK);
                return;
            }

            // Reset so that SwitchToChartPage below never treats the new page as already showing
            // and never saves cache data for a page of the previous chart.
            _inShowingPage = null;
            ChartPage page = null;
            // An empty chart gets a first page created. Otherwise the last shown page is looked up
            // by GUID, falling back to the first page when the GUID is unset or no page matches
            // it.
            if (Chart.PageList.Count == 0)
            {
                //创建第1页
                page = AddNewChartPage(false);
            }
            else
            {
                if (Chart.LastShowingChartPageGuid != null)
                {
                    page = Chart.PageList.FirstOrDefault(u => u.PageGuid == Chart.LastShowingChartPageGuid);
                }
                if (page == null)
                {
                    page = Chart.PageList[0];
                }
            }

            // Drawing of all four areas is suspended for the rebuild and resumed in reverse order
            // in the finally block, so an exception midway still leaves every area drawing again.
            _mainPanel.SuspendDrawing();
            _chartPagePanel.SuspendDrawing();
            _chartTitlePanel.SuspendDrawing();
            _pnlToolbar.SuspendDrawing();
            try
            {
                SwitchToChartPage(page);

                //更新页标签区域的按钮
                PopulateChartPagePanel(true);
                // _inShowingPage here is the page that SwitchToChartPage has just made current.
                PopulateChartTitlePanel(_inShowingPage, true);

                UpdateToolBarCommandEnableStatus();
            }
            finally
            {
                _pnlToolbar.ResumeDrawing();
                _chartTitlePanel.ResumeDrawing();
                _chartPagePanel.ResumeDrawing();
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Without the chart-editing license, the insert, page-strip and title toggles are hidden
        /// outright. With it, they stay visible and are enabled only when the user has edit
        /// permission. The style button is updated in both branches.
        /// </summary>
        protected void UpdateToolBarCommandEnableStatus()
        {
            if (!SoftwareLicenseManager.IsAllowEditChart())
            {
                _insertChart.Visible = false;
                _showChartPage.Visible = false;
                _showChartTitle.Visible = false;
                UpdateSetChartStyleButtonEnableStatus();
                return;
            }

            var hasEditPermission = this.IsHasEditPermission;

            _insertChart.Enabled = hasEditPermission;
            _showChartPage.Enabled = hasEditPermission;
            _showChartTitle.Enabled = hasEditPermission;
            UpdateSetChartStyleButtonEnableStatus();
        }

        protected void UpdateSetChartStyleButtonEnableStatus()
        {
            // The style button depends on write permission on the chart's tree node, not on the
            // license or on IsHasEditPermission. It is disabled when no chart is loaded.
            var setChartStyleEnabled = Chart != null && Chart.TreeNode.HasWritePermission();
            _setChartStyle.Enabled = setChartStyleEnabled;

            // Without the license, only the link's Delimiter flag is set; the button's enabled
            // state from above is kept.
            if (!SoftwareLicenseManager.IsAllowEditChart())
            {
                if (_setChartStyleLink != null)
                {
                    _setChartStyleLink.Delimiter = true;
                }
            }
        }

        /// <summary>
        /// Builds one tab button per page, coloured from the chart's style palette. Hiding is done
        /// by collapsing the panel's height to zero. When isUpdateAppCommandStatus is true, the
        /// _showChartPage toggle's Checked state is also synced with Chart.ShowChartPage.
        /// </summary>
        protected void PopulateChartPagePanel(bool isUpdateAppCommandStatus = false)
        {
            var show = Chart.ShowChartPage;
            if (!show)
            {
                SetControlVisible_ChartPagePanel(false);

                if (isUpdateAppCommandStatus) { _showChartPage.Checked = false; }
                return;
            }

            SetControlVisible_ChartPagePanel(true);

            var chartStyle = ChartStyleManager.GetNotNullChartStyleSetting(Chart.ChartStyleId);

            // The flag stays set while buttons are replaced and one is selected, and the finally
            // block resets it, so an exception cannot leave it stuck on.
            _suspendChartPageChangeEvent = true;

            _chartPagePanel.SuspendDrawing();
            try
            {
                if (isUpdateAppCommandStatus) { _showChartPage.Checked = true; }

                _chartPagePanel.TopColor = chartStyle.ColorPalette.ChartPanelBackgroundColor;
                _chartPagePanel.BottomColor = chartStyle.ColorPalette.ContainerPanelBackgroundColor;
                _chartPagePanel.BottomDividerLineColor = chartStyle.ColorPalette.ChartPanelBorderColor;

                // Each button carries its page twice. The StringOperand of the page Id is what
                // selection matches on, and UserData is what the double-click handler reads back.
                var tempBtnList = new List<RoundButton_TransparentBackground>();
                foreach (var item in Chart.PageList)
                {
                    var btn = new RoundButton_TransparentBackground();
                    btn.CheckedBorderColor = chartStyle.ColorPalette.PageButton_SelectedBorderColor;
                    btn.CheckedBackColor = chartStyle.ColorPalette.PageButton_SelectedBackColor;
                    btn.CheckedTextColor = chartStyle.ColorPalette.PageButton_SelectedTextColor;

                    btn.NormalBackColor = Color.Transparent;
                    btn.NormalBorderColor = Color.Transparent;
                    btn.NormalTextColor = chartStyle.ColorPalette.PageButton_UnSelectedTextColor;

                    btn.HotOverBackColor = chartStyle.ColorPalette.PageButton_HotOverBackColor;
                    btn.HotOverBorderColor = chartStyle.ColorPalette.PageButton_HotOverBorderColor;
                    btn.HotOverTextColor = chartStyle.ColorPalette.PageButton_HotOverTextColor;

                    btn.Text = item.PageName;
                    btn.Value = new StringOperand(item.Id.Value.ToString());
                    btn.UserData = item;
                    btn.MouseDoubleClick += Btn_MouseDoubleClick;
                    tempBtnList.Add(btn);
                }

                _chartPagePanel.PopuldateButtonList(tempBtnList);

                // Selects the button whose value equals the showing page's Id, and uses the value
                // "0" when no page is showing.
                _chartPagePanel.TrySelectButtonByValue(new StringOperand(_inShowingPage == null ? "0" : _inShowingPage.Id.Value.ToString()));

                _chartPagePanel.Invalidate();
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _suspendChartPageChangeEvent = false;
                _chartPagePanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// A null page is replaced by a new ChartPage, so that page's defaults decide whether the
        /// title shows. Title text, alignment and font size come from the page, and colours come
        /// from the chart style. isUpdateAppCommandStatus defaults to true here, unlike the
        /// page-panel method.
        /// </summary>
        protected void PopulateChartTitlePanel(ChartPage page, bool isUpdateAppCommandStatus = true)
        {
            if (page == null)
            {
                page = new ChartPage();
            }

            var show = page.ShowTitle;
            if (!show)
            {
                SetControlVisible_ChartTitlePanel(false);

                if (isUpdateAppCommandStatus) { _showChartTitle.Checked = false; }
                return;
            }

            SetControlVisible_ChartTitlePanel(true);

            var chartStyle = ChartStyleManager.GetNotNullChartStyleSetting(Chart.ChartStyleId);

            _chartTitlePanel.SuspendDrawing();
            try
            {
                if (isUpdateAppCommandStatus) { _showChartTitle.Checked = true; }

                _chartTitlePanel.BackColor = chartStyle.ColorPalette.ContainerPanelBackgroundColor;
                _chartTitlePanel.ForeColor = chartStyle.ColorPalette.TitleControlTextColor;

                _chartTitlePanel.TextHAlignment = page.TitleHAlignment;
                _chartTitlePanel.TitleText = page.PageTitle;
                _chartTitlePanel.FontSize = page.TitleFontSize;

                _chartTitlePanel.Invalidate();
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _chartTitlePanel.ResumeDrawing();
            }
        }


        /// <summary>
        /// Double-clicking a page tab renames that page. ModifyChartPageName works on
        /// _willModifyChartPage, which is set just before the call. The click is ignored while a
        /// formula is being edited, or when the sender is not a page button.
        /// </summary>
        private void Btn_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (IsEditingFormula)
            {
                return;
            }

            var btn = sender as RoundButton_TransparentBackground;
            if (btn == null)
            {
                return;
            }
            var chartPage = btn.UserData as ChartPage;
            if (chartPage == null)
            {
                return;
            }

            _willModifyChartPage = chartPage;

            ModifyChartPageName();
        }

        /// <summary>
        /// Hides the title bar by collapsing its height to zero; the control stays in the layout.
        /// </summary>
        private void SetControlVisible_ChartTitlePanel(bool visible)
        {
            _chartTitlePanel.Height = visible ? _chartTitleHeight : 0;
        }

        /// <summary>
        /// Same height-collapse approach for the page tab strip.
        /// </summary>
        private void SetControlVisible_ChartPagePanel(bool visible)
        {
            _chartPagePanel.Height = visible ? _chartPagePanelHeight : 0;
        }

        /// <summary>
        /// Works in this order: save the outgoing page's cache, make the target current and select
        /// its tab, rebuild the title, then rebuild the panels with drawing and layout suspended,
        /// and finally restore the saved scroll. PopuldateChartElement reads _inShowingPage, so the
        /// assignment below must come before it.
        /// </summary>
        protected void SwitchToChartPage(Model.ChartPage target)
        {
            if (_inShowingPage == target)
            {
                return;
            }

            if (_inShowingPage != null)
            {
                SaveChartPageCachedata(_inShowingPage);
            }
            _inShowingPage = target;
            _chartPagePanel.TrySelectButtonByValue(new StringOperand(target.Id.Value.ToString()));

            // The dependency list is emptied here and rebuilt for the target page inside
            // PopuldateChartElement.
            ClearChartDependReferences();


            // Read here only for the scroll position applied at the end; PopuldateChartElement
            // fetches the same cache again for the per-panel data.
            var cachedata = ChartPageCacheDataManager.GetCacheData(target.Id.Value);
            var chartStyle = ChartStyleManager.GetNotNullChartStyleSetting(Chart.ChartStyleId);

            PopulateChartTitlePanel(target);

            // Held true while panels are created and the grid is resized, and cleared in the
            // finally block even if the rebuild throws.
            _isSuspendResizeEvent = true;

            _mainPanel.SuspendDrawing();
            _mainPanel.SuspendLayout();
            try
            {
                if (Program.MainForm.IsInFullScreen)
                {
                    this.HideControl_ToolBar();
                }

                _mainPanel.BackColor = chartStyle.ColorPalette.ContainerPanelBackgroundColor;

                // The grid cell size is adjusted before panels are added, and again below after
                // ResumeLayout, once the added panels have been laid out.
                this.AutoAdjustMainPanelGridCellSize(false);

                PopuldateChartElement();

                UpdateDrawOrder();

                _mainPanel.ResumeLayout();

                this.AutoAdjustMainPanelGridCellSize(false);

                // Only a nonzero Y offset is restored. A cached position such as (40, 0) leaves
                // the panel at the rebuild's default, dropping the horizontal offset too.
                if (cachedata != null && cachedata.ScrollPosition.Y != 0)
                {
                    _mainPanel.AutoScrollPosition = cachedata.ScrollPosition;
                }
            }
            finally
            {
                _isSuspendResizeEvent = false;
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Snapshots the page's scroll position and each panel's cache data, stored under the
        /// page's Id. A null page is ignored.
        /// </summary>
        private void SaveChartPageCachedata(Model.ChartPage target)
        {
            if (target == null)
            {
                return;
            }
            var cacheData = new Chart.ChartPageCacheData();
            cacheData.ScrollPosition = _mainPanel.AutoScrollPosition;
            cacheData.ChartPanelCacheDataList = GenerateChartPanelCacheData();

            ChartPageCacheDataManager.SaveCacheData(target.Id.Value, cacheData);
        }

        /// <summary>
        /// Detaches the panel from its parent, if any, and then calls Destroy on it.
        /// </summary>
        public static void FreeChartPanel(ChartPanelBase target)
        {
            if (target.Parent != null)
            {
                target.Parent.Controls.Remove(target);
            }

            target.Destroy();
        }

        protected static ChartPanelBase GetChartPanelFromFreeCachePool(ChartCardType type)
        {
            return null;
        }

        /// <summary>
        /// Removes and destroys every current panel, then adds a panel for each card on the showing
        /// page in dependency order. When cached panel data exists, each card with a matching
        /// ChartId gets its cached UserData in RenderPanelInitCacheData while AddChartCard runs.
        /// Every card's field is cleared afterwards, so later renders start without it.
        /// </summary>
        protected void PopuldateChartElement()
        {
            // The dictionary is cleared only after the loop, because removing entries while
            // enumerating Keys would throw.
            foreach (var item in this._chartDic.Keys)
            {
                _mainPanel.Controls.Remove(item);

                FreeChartPanel(item);
            }
            this._chartDic.Clear();

            var chartPageCacheData = ChartPageCacheDataManager.GetCacheData(_inShowingPage.Id.Value);
            bool renderUseCacheData = false;
            if (chartPageCacheData != null && chartPageCacheData.ChartPanelCacheDataList != null
                && chartPageCacheData.ChartPanelCacheDataList.Count > 0)
            {
                renderUseCacheData = true;
                foreach (var item in _inShowingPage.CardList)
                {
                    // Cards without a cached entry keep whatever RenderPanelInitCacheData they
                    // already have.
                    var cachedata = chartPageCacheData.ChartPanelCacheDataList.FirstOrDefault(u => u.ChartId == item.Id.Value);
                    if (cachedata != null)
                    {
                        item.RenderPanelInitCacheData = cachedata.UserData;
                    }
                }
            }

            var chartElements = UpdateChartElementDependReferences(_inShowingPage.CardList);

            foreach (var item in chartElements)
            {
                AddChartCard(item, false);
            }

            // Attached after all panels exist, so every panel in _chartDic receives the handler.
            AttachInputValueChangeListener();

            if (renderUseCacheData)
            {
                foreach (var item in _inShowingPage.CardList)
                {
                    item.RenderPanelInitCacheData = null;
                }
            }
        }

        /// <summary>
        /// Attaches the value-change handler to the single panel with the given chart GUID, if it
        /// is shown.
        /// </summary>
        protected void AttachInputValueChangeListener(string chartGuid)
        {
            var chartPanel = GetChartPanelByChartElementGuid(chartGuid);
            if (chartPanel != null)
            {
                chartPanel.SelectedValueChangedHandle = OnChartPanelInputValueChanged;
            }
        }

        protected void AttachInputValueChangeListener()
        {
            foreach (var item in _chartDic.Keys)
            {
                item.SelectedValueChangedHandle = OnChartPanelInputValueChanged;
            }
        }

        /// <summary>
        /// Detaches the handler from every shown panel by setting it to null.
        /// </summary>
        protected void DettachInputValueChangeListener()
        {
            foreach (var item in _chartDic.Keys)
            {
                item.SelectedValueChangedHandle = null;
            }
        }

        /// <summary>
        /// Finds every chart that depends on the changed one, directly or through other charts, and
        /// refreshes those. Each pass adds any chart whose dependencies meet the set, and at most
        /// 10 passes are made. Example: B depends on A and C depends on B; changing A grows the set
        /// to {A, B, C}; A is removed, so B and C are refreshed. The changed chart itself is never
        /// refreshed here.
        /// </summary>
        protected void OnChartPanelInputValueChanged(ChartPanelBase target, Operand value)
        {
            if (target.ChartSetting == null)
            {
                return;
            }

            var changedChartGuid = target.ChartSetting.ChartGuid;


            var needRefreshGuid = new HashSet<string>();
            needRefreshGuid.Add(changedChartGuid);

            for (int i = 0; i < 10; i++)
            {
                // If a pass adds nothing, the set has stopped growing and the loop ends early.
                var count = needRefreshGuid.Count;

                foreach (var item in _chartDependReferecnes)
                {
                    // Charts with no dependencies, and charts already in the set, cannot add
                    // anything new.
                    if (item.DependOtherChartsGuid == null || item.DependOtherChartsGuid.Count == 0)
                    {
                        continue;
                    }
                    if (needRefreshGuid.Contains(item.CurrentChartGuid))
                    {
                        continue;
                    }

                    bool isFound = false;
                    foreach (var dependChartGuid in item.DependOtherChartsGuid)
                    {
                        if (needRefreshGuid.Contains(dependChartGuid))
                        {
                            isFound = true;
                            break;
                        }
                    }

                    if (isFound)
                    {
                        needRefreshGuid.Add(item.CurrentChartGuid);
                    }
                }

                if (count == needRefreshGuid.Count)
                {
                    break;
                }
            }

            needRefreshGuid.Remove(changedChartGuid);
            if (needRefreshGuid.Count == 0)
            {
                return;
            }

            // The refresh list follows _chartDependReferecnes, which is in dependency order. So
            // when there is no cycle, a chart is refreshed after the charts it depends on.
            var needRefreshChartPanels = new List<ChartPanelBase>();
            foreach (var item in _chartDependReferecnes)
            {
                if (needRefreshGuid.Contains(item.CurrentChartGuid))
                {
                    var temp = GetChartPanelByChartElementGuid(item.CurrentChartGuid);
                    if (temp != null)
                    {
                        needRefreshChartPanels.Add(temp);
                    }
                }
            }

            if (needRefreshChartPanels.Count == 0)
            {
                return;
            }

            // Refresh errors are logged, and layout and drawing are resumed in the finally block
            // either way.
            _mainPanel.SuspendDrawing();
            _mainPanel.SuspendLayout();
            try
            {
                foreach (var item in needRefreshChartPanels)
                {
                    RefreshChartPanelContent(item, item.ChartSetting);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _mainPanel.ResumeLayout();
                _mainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Stores the ordered dependency data in _chartDependReferecnes and returns the cards in
        /// that same order. Each entry is matched back to the first card with its GUID.
        /// </summary>
        protected List<ChartCard> UpdateChartElementDependReferences(List<ChartCard> chartElements)
        {
            ClearChartDependReferences();

            var lastToken = new List<ChartCard>(chartElements.Count);

            _chartDependReferecnes = GetChartsDependReferences(chartElements);

            //按依赖排序
            foreach (var orderedItem in _chartDependReferecnes)
            {
                var chartElement = chartElements.FirstOrDefault(u => u.ChartGuid == orderedItem.CurrentChartGuid);
                if (chartElement != null)
                {
                    lastToken.Add(chartElement);
                }
            }

            return lastToken;
        }

        /// <summary>
        /// For each card, every formula is parsed, the referenced chart names are unioned, and the
        /// names are resolved to GUIDs through GetChartElementByName; names that do not resolve are
        /// dropped, and formulas whose parsing throws are skipped. The result puts cards without
        /// dependencies first, in their original order, then any card whose dependencies are all
        /// already placed.
        /// </summary>
        protected List<ChartDependChartData> GetChartsDependReferences(List<ChartCard> chartElements)
        {
            var chartsDependReferences = new List<ChartDependChartData>();

            foreach (var chartElement in chartElements)
            {
                var allFormulas = new List<string>();
                chartElement.GetAllFormulas(allFormulas);

                if (allFormulas.Count == 0)
                {
                    chartsDependReferences.Add(new ChartDependChartData { CurrentChartGuid = chartElement.ChartGuid, });
                    continue;
                }

                var reference = new FormulaReferencesChart();

                foreach (var formulaStr in allFormulas)
                {
                    try
                    {
                        var tokenEvaluator = new FormulaEvaluator(formulaStr);

                        var refResult = tokenEvaluator.GetReferencesChart();
                        reference.UnionAll(refResult);
                    }
                    catch
                    {
                    }
                }

                if (reference.ChartNameReferences.Count == 0)
                {
                    chartsDependReferences.Add(new ChartDependChartData { CurrentChartGuid = chartElement.ChartGuid, });
                }
                else
                {
                    var data = new ChartDependChartData { CurrentChartGuid = chartElement.ChartGuid, };
                    data.DependOtherChartsGuid = new List<string>();

                    foreach (var chartName in reference.ChartNameReferences)
                    {
                        var temp = GetChartElementByName(chartName);
                        if (temp != null)
                        {
                            data.DependOtherChartsGuid.Add(temp.ChartGuid);
                        }
                    }

                    chartsDependReferences.Add(data);
                }
            }

            // Example: A has no deps, B depends on C, and C depends on A. The first list is [A].
            // Pass 1 cannot place B but places C, giving [A, C]. Pass 2 places B, giving [A, C,
            // B].
            var orderedChartsDependReferences = new List<ChartDependChartData>(chartsDependReferences.Count);
            for (int i = 0; i < chartsDependReferences.Count; i++)
            {
                var item = chartsDependReferences[i];
                if (item.DependOtherChartsGuid == null || item.DependOtherChartsGuid.Count == 0)
                {
                    orderedChartsDependReferences.Add(item);
                    // Placed entries are nulled in place so the indexes stay valid during the
                    // loop, and nulls are filtered out afterwards.
                    chartsDependReferences[i] = null;
                }
            }

            chartsDependReferences = chartsDependReferences.Where(u => u != null).ToList();
            while (chartsDependReferences.Count > 0)
            {
                int affectCount = 0;
                for (int i = 0; i < chartsDependReferences.Count; i++)
                {
                    var item = chartsDependReferences[i];

                    var canAdd = true;

                    // A dependency whose GUID never enters the ordered list keeps its chart from
                    // being placed by this check. That covers a cycle, a self-reference, or a
                    // chart outside chartElements.
                    foreach (var dependChartGuid in item.DependOtherChartsGuid)
                    {
                        var dependChart = orderedChartsDependReferences.FirstOrDefault(u => u.CurrentChartGuid == dependChartGuid);
                        if (dependChart == null)
                        {
                            canAdd = false;
                            break;
                        }
                    }

                    if (canAdd)
                    {
                        orderedChartsDependReferences.Add(item);
                        chartsDependReferences[i] = null;
                        affectCount++;
                    }
                }

                // When a pass places nothing, the first remaining entry is appended anyway. This
                // guarantees progress, so the while loop always ends.
                if (affectCount > 0)
                {
                    chartsDependReferences = chartsDependReferences.Where(u => u != null).ToList();
                }
                else
                {
                    if (chartsDependReferences.Count == 0)
                    {
                        break;
                    }

                    orderedChartsDependReferences.Add(chartsDependReferences[0]);
                    chartsDependReferences[0] = null;
                    chartsDependReferences.RemoveAt(0);
                }
            }

            return orderedChartsDependReferences;
        }

        /// <summary>
        /// Collects the table Ids referenced by formulas on every page and calls CalculateRecursive
        /// on each table that still exists. A failure on one table is logged, and the remaining
        /// tables are still calculated.
        /// </summary>
        protected void CalculateChartDependTables()
        {
            var dependTableIds = this.FindOutChartDpendTables();
            if (dependTableIds.Count == 0)
            {
                return;
            }

            foreach (var item in dependTableIds)
            {
                try
                {
                    var table = Project.Current.GetTableById(item);
                    if (table == null)
                    {
                        continue;
                    }

                    table.CalculateRecursive();
                }
                catch (Exception ex)
                {
                    LogWriter.Log(ex);
                }
            }
        }

        /// <summary>
        /// Union of the table Ids referenced on all pages of the chart, with duplicates removed by
        /// the HashSet. Returns an empty set when no chart is loaded.
        /// </summary>
        protected HashSet<Id64> FindOutChartDpendTables()
        {
            if (Chart == null)
            {
                return new HashSet<Id64>();
            }

            var appendedIdsHash = new HashSet<Id64>();
            foreach (var chartPage in this.Chart.PageList)
            {
                var dependTableIds = FindOutChartPageDepnedTables(chartPage);

                foreach (var temp in dependTableIds)
                {
                    appendedIdsHash.Add(temp);
                }
            }

            return appendedIdsHash;
        }

        /// <summary>
        /// Scans every formula of every card on the page. Formulas whose parsing throws are skipped
        /// silently, and a null page yields an empty set.
        /// </summary>
        protected HashSet<Id64> FindOutChartPageDepnedTables(ChartPage page)
        {
            if (page == null)
            {
                return new HashSet<Id64>();
            }

            var appendedIdsHash = new HashSet<Id64>();
            foreach (var item in page.CardList)
            {
                var allFormulas = new List<string>();
                item.GetAllFormulas(allFormulas);
                if (allFormulas.Count == 0)
                {
                    continue;
                }

                foreach (var formulaStr in allFormulas)
                {
                    try
                    {
                        var tokenEvaluator = new FormulaEvaluator(formulaStr);

                        HashSet<Id64> dependTableIds = tokenEvaluator.GetReferredTableIds();

                        foreach (var temp in dependTableIds)
                        {
                            appendedIdsHash.Add(temp);
                        }
                    }
                    catch
                    { }
                }
            }
            return appendedIdsHash;
        }

        /// <summary>
        /// Empties the editor for a corrupted chart. Panels are removed and disposed, no page is
        /// marked as showing, and both strips collapse to zero height. Drawing is resumed in the
        /// finally block.
        /// </summary>
        private void SetCorruptedView()
        {
            _chartPagePanel.SuspendDrawing();

            _chartTitlePanel.SuspendDrawing();
            _mainPanel.SuspendDrawing();

            try
            {
                foreach (var item in _chartDic.Keys)
                {
                    _mainPanel.Controls.Remove(item);
                    item.Dispose();
                }
                _chartDic.Clear();

                _inShowingPage = null;

                SetControlVisible_ChartPagePanel(false);
                SetControlVisible_ChartTitlePanel(false);
            }
            finally
            {
                _mainPanel.ResumeDrawing();
                _chartTitlePanel.ResumeDrawing();
                _chartPagePanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// Raises the panel in z-order at once. With edit permission, it also moves the card to the
        /// end of the page's card list and flags the order dirty. Example: [A, B, C] with A brought
        /// to front becomes [B, C, A]. A card that is already last, or not found, leaves the list
        /// untouched.
        /// </summary>
        protected void BringChartPanelToFront(ChartPanelBase chartPanel)
        {
            chartPanel.BringToFront();
            UpdateDrawOrder();

            if (IsHasEditPermission)
            {
                var chartIndex = _inShowingPage.CardList.FindIndex(u => u.Id == chartPanel.ChartSetting.Id);
                if (chartIndex >= 0 && chartIndex < _inShowingPage.CardList.Count - 1)
                {
                    var chartElement = _inShowingPage.CardList[chartIndex];
                    _inShowingPage.CardList.RemoveAt(chartIndex);
                    _inShowingPage.CardList.Add(chartElement);

                    _inShowingPage.FlagCardOrderDirty();
                }
            }


        }

        /// <summary>
        /// 不是所有图表都与数据表中的记录有关系，所以不需要检测它相关表的更新情况
        /// </summary>
        protected bool IsChartNeedOpenReferenceTable(ChartCard chartSetting)
        {
            // Nine card types qualify; every other type returns false.
            var cardType = chartSetting.ChartCardType;
            if (cardType == ChartCardType.ListJui
                || cardType == ChartCardType.DualDataList
                || cardType == ChartCardType.Table_JuniorColumn_Senior_Row
                || cardType == ChartCardType.Table_SeniorColumn_Junior_Row
                || cardType == ChartCardType.TwowayIntersectDataTable
                || cardType == ChartCardType.TwowayTriangleDataTable
                || cardType == ChartCardType.DetailDataTable
                || cardType == ChartCardType.DetailStaticTable_HoldOneTable

                || cardType == ChartCardType.ButtonGroup
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects and opens the first referenced table that exists in the project tree and stops there;
        /// other referenced tables are ignored.
        /// </summary>
        protected void OpenChartReferenceTable(ChartCard chartSetting)
        {
            // Formulas here are evaluated with the editor's GetEvalEnv environment. A formula that
            // throws while parsing is skipped silently, and other exceptions are logged by the
            // outer catch.
            if (!IsChartNeedOpenReferenceTable(chartSetting))
            {
                return;
            }

            try
            {
                var allFormulas = new List<string>();
                chartSetting.GetAllFormulas(allFormulas);

                if (allFormulas.Count == 0)
                {
                    return;
                }

                foreach (var formulaStr in allFormulas)
                {
                    try
                    {
                        var tokenEvaluator = new FormulaEvaluator(formulaStr);
                        tokenEvaluator.Env = this.GetEvalEnv();

                        HashSet<Id64> dependTableIds = tokenEvaluator.GetReferredTableIds();

                        foreach (var temp in dependTableIds)
                        {
                            var dependTable = Project.Current.GetTableById(temp);

                            if (dependTable != null)
                            {
                                Program.MainForm.ProjectHierarchy.FindAndSelectNode(dependTable.TreeNode);
                                Program.MainForm.ProjectHierarchy.OpenSelected();
                                return;
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
        }

        /// <summary>
        /// Opens the table behind the panel's formulas. This needs edit permission and does nothing
        /// while a formula is being edited.
        /// </summary>
        protected void ChartPanelLeft_DoubleClicked(ChartPanelBase chartPanel, MouseEventArgs e)
        {
            if (!IsHasEditPermission)
            {
                return;
            }

            if (IsEditingFormula)
            {
                return;
            }

            OpenChartReferenceTable(chartPanel.ChartSetting);
        }

        /// <summary>
        /// Active only while a formula is being edited. Clicking a list or button-group panel puts
        /// GetValue("name") into the open chart-setting editor, replacing at its GetValue position;
        /// other panel types are ignored. Example: a list named Region produces GetValue("Region").
        /// </summary>
        protected void ChartPanelLeft_Clicked(ChartPanelBase chartPanel, MouseEventArgs e)
        {
            if (!IsHasEditPermission)
            {
                return;
            }

            if (!IsEditingFormula)
            {
                return;
            }

            string chartName = string.Empty;


            var panel_list = chartPanel as ChartPanel_List;
            if (panel_list != null)
            {
                chartName = panel_list.ChartSetting.GetChartName();
            }
            else
            {
                var panel_buttongroup = chartPanel as ChartPanel_ButtonGroup;
                if (panel_buttongroup != null)
                {
                    chartName = panel_buttongroup.ChartSetting.GetChartName();
                }
                else
                {
                    return;
                }
            }

            // A null name becomes empty, which yields GetValue("").
            if (string.IsNullOrEmpty(chartName))
            {
                chartName = string.Empty;
            }

            // Without an open chart-setting editor there is nowhere to insert the text, so the
            // click does nothing.
            if (_openingChartSettingEditor == null)
            {
                return;
            }

            var functionText = "GetValue(\"" + chartName + "\")";

            _openingChartSettingEditor.FormulaEditing_ReplaceFunAtPos(functionText, "GetValue");
        }

        /// <summary>
        /// Shows the context menu only for panels registered in _chartDic. Both target fields are
        /// set first, so the menu commands know which panel they act on.
        /// </summary>
        protected void ChartPanelRight_Clicked(ChartPanelBase chartPanel, MouseEventArgs e)
        {
            if (!IsHasEditPermission)
            {
                return;
            }

            if (IsEditingFormula)
            {
                return;
            }
            ChartCard chartSetting;
            if (!_chartDic.TryGetValue(chartPanel, out chartSetting))
            {
                return;
            }

            _willModifyChartPanel = chartPanel;
            _willShowContextMenuChartPanel = chartPanel;
            _ctxChartPanel.ShowContextMenu(chartPanel, e.Location);
        }

        /// <summary>
        /// Prompts with the current title, where null shows as empty. A null result from InputForm
        /// is treated as cancel. The setting is flagged dirty only when the title actually changes,
        /// but the panel repaints on any confirm. _willModifyChartPanel is cleared in the finally
        /// block, so each call consumes the target its caller set.
        /// </summary>
        protected void ModifyChartPanelCaption()
        {
            if (!this.IsHasEditPermission)
            {
                return;
            }

            if (_willModifyChartPanel == null)
            {
                return;
            }

            try
            {
                ChartCard chartSetting;
                if (!_chartDic.TryGetValue(_willModifyChartPanel, out chartSetting))
                {
                    return;
                }
                var text = InputForm.Text("标题输入框", "请输入要显示的标题内容",
                    chartSetting.ChartTitle == null ? string.Empty : chartSetting.ChartTitle,
                    350
                    );

                if (text != null)
                {
                    if (chartSetting.ChartTitle != text)
                    {
                        chartSetting.ChartTitle = text;
                        chartSetting.FlagSettingDirty();
                    }

                    _willModifyChartPanel.Invalidate();
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPanel = null;
            }
        }

        /// <summary>
        /// Sets the target panel and delegates the rename. Both this method and
        /// ModifyChartPanelCaption reset the target afterwards.
        /// </summary>
        protected void OnCaptionArea_DoubleClicked(ChartPanelBase chartPanel, MouseEventArgs e)
        {
            if (IsEditingFormula)
            {
                return;
            }

            this._willModifyChartPanel = chartPanel;
            try
            {
                this.ModifyChartPanelCaption();
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                this._willModifyChartPanel = null;
            }
        }

        /// <summary>
        /// Returns the chart name to show in the drag area while a formula is being edited, and
        /// null at all other times.
        /// </summary>
        protected string OnGetDragAreaDisplayString(ChartPanelBase chartPanel)
        {
            if (!IsEditingFormula)
            {
                return null;
            }
            return chartPanel.ChartSetting.GetChartName();
        }

        #endregion
    }
}
