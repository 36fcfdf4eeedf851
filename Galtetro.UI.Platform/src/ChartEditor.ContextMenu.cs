/*
 * Builds the chart editor's right-click menus and handles the chart panel menu commands that
 * decide their own visibility. InitContextMenu creates five C1ContextMenu instances: one for the
 * empty main panel, one for the empty page strip, one for a page button, one for the title panel
 * and one for a chart panel. It wires each command's Click handler and, where present, its
 * CommandStateQuery handler. The state-query handlers run when C1Command asks for an item's state.
 * They read _willModifyChartPanel, the chart panel the menu is acting on, and hide items that do
 * not fit it, such as converting a chart to the type it already has. The trace command sets that
 * field back to null after use.
 */
using C1.Win.C1Command;
using C1.Win.C1Report;
using Galtetro.Model;
using Galtetro.UI.Platform.Properties;
using Galtetro.UI.Controls;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using LiveChartsCore.Kernel;

namespace Galtetro.UI.Platform
{
    public partial class ChartEditor : ISetTheme
    {
        #region 右键菜单
        /// <summary>
        /// Must run before any of the five menu fields is shown, because every menu and command is
        /// created here. Each menu gets its items in the order of its CommandLinks.Add calls, not
        /// the order the commands are declared. A link with Delimiter = true starts a new visual
        /// group in the menu.
        /// </summary>
        private void InitContextMenu()
        {
            // This menu holds only insert and paste. The paste item's state is decided each time
            // by CmdPasteChart_CommandStateQuery.
            _ctxMainPanelEmpty = new C1ContextMenu();
            C1Command cmdInsertChart = new C1Command() { Text = "插入图表" };
            cmdInsertChart.Image = Resources.ctx_InsertChart16;
            cmdInsertChart.Click += CmdInsertChart_Click;
            C1CommandLink lnkInsertChart = new C1CommandLink();
            lnkInsertChart.Command = cmdInsertChart;
            C1Command cmdPasteChart = new C1Command() { Text = "粘贴图表" };
            cmdPasteChart.Image = Properties.ContextResources.ctxPaste; 
            cmdPasteChart.Click += _cmdPasteChart_Click;
            // The paste command is the only item on this menu with a state query, so it is the
            // only one whose state can change per opening.
            cmdPasteChart.CommandStateQuery += CmdPasteChart_CommandStateQuery;
            C1CommandLink lnkPasteChart = new C1CommandLink();
            lnkPasteChart.Command = cmdPasteChart;
            _ctxMainPanelEmpty.CommandLinks.Add(lnkInsertChart);
            _ctxMainPanelEmpty.CommandLinks.Add(lnkPasteChart);

            // This menu holds add-page and hide-tab. The page-button menu below reuses both
            // commands through new links, because a C1CommandLink belongs to one menu while a
            // C1Command can back several.
            _ctxPagePanelEmpty = new C1ContextMenu();
            var cmdAdd = new C1Command() { Text = "新增页面" };
            cmdAdd.Image = Resources.ctx_InsertChartPage;
            cmdAdd.Click += CmdAddChartPage_Click;
            var lnkAdd = new C1CommandLink();
            lnkAdd.Command = cmdAdd;
            var cmdRemove = new C1Command() { Text = "隐藏页签" };
            cmdRemove.Image = Resources.HideNodes16;
            cmdRemove.Click += CmdHideChartPage_Click;
            _ctxPagePanelEmpty.CommandLinks.Add(lnkAdd);
            // A new link is built inline here because the page-button menu needs its own link to
            // cmdRemove. Delimiter = true sets hide-tab apart from add-page.
            _ctxPagePanelEmpty.CommandLinks.Add(new C1CommandLink() { Command = cmdRemove, Delimiter = true });

            // Menu for a right-clicked page button. In order it holds add, rename, delete, move
            // left, move right and hide tab. Rename, delete and both moves each have a state
            // query, so the menu can adapt to the clicked page.
            _ctxPageButtonRightClick = new C1ContextMenu();
            var cmdModify = new C1Command() { Text = "重命名页面" };
            cmdModify.Image = Properties.ContextResources.ctxMofify;
            cmdModify.Click += CmdModifyChartPage_Click;
            cmdModify.CommandStateQuery += CmdModifyChartPage_CommandStateQuery;
            var lnkModify = new C1CommandLink();
            lnkModify.Command = cmdModify;
            var cmdRemovePage = new C1Command() { Text = "删除页面" };
            cmdRemovePage.Image = Properties.ContextResources.ctxDelete;
            cmdRemovePage.Click += CmdRemoveChartPage_Click;
            cmdRemovePage.CommandStateQuery += CmdRemoveChartPage_CommandStateQuery;
            var lnkRemovePage = new C1CommandLink();
            lnkRemovePage.Command = cmdRemovePage;

            // The move-left and move-right commands and their links are kept in fields rather than
            // locals, so they stay reachable after this method returns.
            _cmdLeftMoveChartPage = new C1Command() { Text = "前移页面" };
            _cmdLeftMoveChartPage.Image = Resources.back;
            _cmdLeftMoveChartPage.Click += CmdLeftMoveChartPage_Click;
            _cmdLeftMoveChartPage.CommandStateQuery += CmdLeftMoveChartPage_CommandStateQuery;
            // The delimiter on move-left groups the two move items apart from add, rename and
            // delete above them.
            _lnkLeftMoveChartPage = new C1CommandLink() { Delimiter = true };
            _lnkLeftMoveChartPage.Command = _cmdLeftMoveChartPage;

            _cmdRightMoveChartPage = new C1Command() { Text = "后移页面" };
            _cmdRightMoveChartPage.Image = Resources.forward;
            _cmdRightMoveChartPage.Click += CmdRightMoveChartPage_Click;
            _cmdRightMoveChartPage.CommandStateQuery += CmdRightMoveChartPage_CommandStateQuery;
            _lnkRightMoveChartPage = new C1CommandLink();
            _lnkRightMoveChartPage.Command = _cmdRightMoveChartPage;

            // cmdAdd gets a second, inline link here. lnkAdd already belongs to
            // _ctxPagePanelEmpty.
            _ctxPageButtonRightClick.CommandLinks.Add(new C1CommandLink() { Command = cmdAdd });
            _ctxPageButtonRightClick.CommandLinks.Add(lnkModify);
            _ctxPageButtonRightClick.CommandLinks.Add(lnkRemovePage);
            _ctxPageButtonRightClick.CommandLinks.Add(_lnkLeftMoveChartPage);
            _ctxPageButtonRightClick.CommandLinks.Add(_lnkRightMoveChartPage);
            _ctxPageButtonRightClick.CommandLinks.Add(new C1CommandLink() { Command = cmdRemove, Delimiter = true });

            #region 标题

            // The title-panel menu has no state queries, so all seven items appear every time it
            // opens.
            _ctxTitlePanel = new C1ContextMenu();
            C1Command cmdModifyTitle = new C1Command() { Text = "修改标题" };
            cmdModifyTitle.Image = Properties.ContextResources.ctxMofify;
            cmdModifyTitle.Click += CmdModifyTitle_Click;
            C1CommandLink lnkModifyTitle = new C1CommandLink();
            lnkModifyTitle.Command = cmdModifyTitle;

            C1Command cmdLeftAlignTitle = new C1Command() { Text = "居左显示" };
            cmdLeftAlignTitle.Image = Properties.ContextResources.ParagraphAlignLeft;
            cmdLeftAlignTitle.Click += CmdLeftAlignTitle_Click;
            // Left align starts the alignment group. Font size below starts the size group, and
            // hide title gets a group of its own.
            C1CommandLink lnkLeftAlignTitle = new C1CommandLink() { Delimiter = true };
            lnkLeftAlignTitle.Command = cmdLeftAlignTitle;

            C1Command cmdMiddleAlignTitle = new C1Command() { Text = "居中显示" };
            cmdMiddleAlignTitle.Image = Properties.ContextResources.ParagraphAlignCenter;
            cmdMiddleAlignTitle.Click += CmdMiddleAlignTitle_Click;
            C1CommandLink lnkMiddleAlignTitle = new C1CommandLink();
            lnkMiddleAlignTitle.Command = cmdMiddleAlignTitle;

            C1Command cmdModifyTitleFontSize = new C1Command() { Text = "设置字号" };
            cmdModifyTitleFontSize.Image = Properties.ContextResources.ctxFont;
            cmdModifyTitleFontSize.Click += CmdModifyTitleFontSize_Click;
            C1CommandLink lnkModifyTitleFontSize = new C1CommandLink() { Delimiter = true };
            lnkModifyTitleFontSize.Command = cmdModifyTitleFontSize;

            // The increase and decrease font-size commands get no image, unlike the other commands
            // on this menu.
            C1Command cmdIncreaseTitleFontSize = new C1Command() { Text = "放大字号" };
            cmdIncreaseTitleFontSize.Click += CmdIncreaseTitleFontSize_Click;
            C1CommandLink lnkIncreaseTitleFontSize = new C1CommandLink();
            lnkIncreaseTitleFontSize.Command = cmdIncreaseTitleFontSize;

            C1Command cmdDecreaseTitleFontSize = new C1Command() { Text = "缩小字号" };
            cmdDecreaseTitleFontSize.Click += CmdDecreaseTitleFontSize_Click;
            C1CommandLink lnkDecreaseTitleFontSize = new C1CommandLink();
            lnkDecreaseTitleFontSize.Command = cmdDecreaseTitleFontSize;

            C1Command cmdHideTitle = new C1Command() { Text = "隐藏标题" };
            cmdHideTitle.Click += CmdHideTitle_Click;
            cmdHideTitle.Image = Resources.HideNodes16;
            var lnkHideTitle = new C1CommandLink() { Delimiter = true };
            lnkHideTitle.Command = cmdHideTitle;

            _ctxTitlePanel.CommandLinks.Add(lnkModifyTitle);
            _ctxTitlePanel.CommandLinks.Add(lnkLeftAlignTitle);
            _ctxTitlePanel.CommandLinks.Add(lnkMiddleAlignTitle);
            _ctxTitlePanel.CommandLinks.Add(lnkModifyTitleFontSize);
            _ctxTitlePanel.CommandLinks.Add(lnkIncreaseTitleFontSize);
            _ctxTitlePanel.CommandLinks.Add(lnkDecreaseTitleFontSize);
            _ctxTitlePanel.CommandLinks.Add(lnkHideTitle);
            #endregion

            // Chart panel menu. Its state queries hide items that do not apply to
            // _willModifyChartPanel. Settings, copy and delete have no state query.
            _ctxChartPanel = new C1ContextMenu();
            var cmdSetting = new C1Command() { Text = "配置" };
            cmdSetting.Image = Resources.ctx_ChartSetting;
            cmdSetting.Click += _cmdSettingForm_Click;
            C1CommandLink lnkSetting = new C1CommandLink();
            lnkSetting.Command = cmdSetting;
            var cmdCopyData = new C1Command() { Text = "复制" };
            cmdCopyData.Image = Properties.ContextResources.ctxCopy;
            cmdCopyData.Click += _cmdCopyChart_Click;
            C1CommandLink lnkCopyData = new C1CommandLink();
            lnkCopyData.Command = cmdCopyData;
            var cmdDelete = new C1Command() { Text = "删除" };
            cmdDelete.Click += _cmdDelete_Click;
            cmdDelete.Image = Properties.ContextResources.ctxDelete;
            C1CommandLink lnkDelete = new C1CommandLink();
            lnkDelete.Command = cmdDelete;

            // Expand-all and collapse-all appear only for a ChartPanel_List whose IsNodeTree
            // returns true. The delimiter sets them apart from settings, copy and delete.
            C1Command cmdExpandAll = new C1Command() { Text = "全部展开" };
            cmdExpandAll.Click += CmdExpandAll_Click;
            cmdExpandAll.CommandStateQuery += CmdExpandAll_CommandStateQuery;
             var lnkExpandAll = new C1CommandLink( ) { Delimiter = true };
            lnkExpandAll.Command = cmdExpandAll;

            C1Command cmdCollapseAll = new C1Command() { Text = "全部收缩" };
            cmdCollapseAll.Click += CmdCollapseAll_Click;
            cmdCollapseAll.CommandStateQuery += CmdCollapseAll_CommandStateQuery;
             var lnkCollapseAll = new C1CommandLink();
            lnkCollapseAll.Command = cmdCollapseAll;

            // A C1CommandMenu, so its nine linked commands open as a submenu. It is stored in a
            // field, and its own state query hides the whole submenu for card kinds that cannot be
            // converted.
            _cmdConvertToOtherChart = new C1CommandMenu() { Text = "转换图表类型" };
            _cmdConvertToOtherChart.Image = Properties.Resources.ctxConvertToOtherChartType;
            _cmdConvertToOtherChart.CommandStateQuery += _cmdConvertToOtherChart_CommandStateQuery;

            // Each conversion command pairs a Click that passes one ChartCardType with a state
            // query that hides the item when the chart already has that type. For example, on a 饼图
            // chart only the other eight types are listed.
            var cmdChangeChart_ZhuXingTu = new C1Command() { Text = "柱形图" };
            cmdChangeChart_ZhuXingTu.Click += CmdConvertToZhuXingTu_Click;
            cmdChangeChart_ZhuXingTu.CommandStateQuery += CmdConvertToZhuXingTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_ZhuXingTu });

            var cmdChangeChart_DuiJiZhuXingTu = new C1Command() { Text = "堆积柱形图" };
            cmdChangeChart_DuiJiZhuXingTu.Click += CmdConvertToDuiJiZhuXingTu_Click;
            cmdChangeChart_DuiJiZhuXingTu.CommandStateQuery += CmdConvertToDuiJiZhuXingTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_DuiJiZhuXingTu });

            var cmdChangeChart_ZheXianTu = new C1Command() { Text = "折线图" };
            cmdChangeChart_ZheXianTu.Click += CmdConvertToZheXianTu_Click;
            cmdChangeChart_ZheXianTu.CommandStateQuery += CmdConvertToZheXianTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_ZheXianTu });

            var cmdChangeChart_PingHuaZheXianTu = new C1Command() { Text = "平滑折线图" };
            cmdChangeChart_PingHuaZheXianTu.Click += CmdConvertToPingHuaZheXianTu_Click;
            cmdChangeChart_PingHuaZheXianTu.CommandStateQuery += CmdConvertToPingHuaZheXianTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_PingHuaZheXianTu });

            var cmdChangeChart_TiaoXingTu = new C1Command() { Text = "条形图" };
            cmdChangeChart_TiaoXingTu.Click += CmdConvertToTiaoXingTu_Click;
            cmdChangeChart_TiaoXingTu.CommandStateQuery += CmdConvertToTiaoXingTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_TiaoXingTu });

            var cmdChangeChart_DuiJiTiaoXingTu = new C1Command() { Text = "堆积条形图" };
            cmdChangeChart_DuiJiTiaoXingTu.Click += CmdConvertToDuiJiTiaoXingTu_Click;
            cmdChangeChart_DuiJiTiaoXingTu.CommandStateQuery += CmdConvertToDuiJiTiaoXingTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_DuiJiTiaoXingTu });

            var cmdChangeChart_ZuHeTu = new C1Command() { Text = "组合图" };
            cmdChangeChart_ZuHeTu.Click += CmdConvertToZuHeTu_Click;
            cmdChangeChart_ZuHeTu.CommandStateQuery += CmdConvertToZuHeTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_ZuHeTu });

            var cmdChangeChart_BingTu = new C1Command() { Text = "饼图" };
            cmdChangeChart_BingTu.Click += CmdConvertToBingTu_Click;
            cmdChangeChart_BingTu.CommandStateQuery += CmdConvertToBingTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_BingTu });

            var cmdChangeChart_YuanHuanTu = new C1Command() { Text = "圆环图" };
            cmdChangeChart_YuanHuanTu.Click += CmdConvertToYuanHuanTu_Click;
            cmdChangeChart_YuanHuanTu.CommandStateQuery += CmdConvertToYuanHuanTu_CommandStateQuery;
            _cmdConvertToOtherChart.CommandLinks.Add(new C1CommandLink() { Command = cmdChangeChart_YuanHuanTu });

            // The delimiter here separates the conversion submenu from the title items above.
            // Trace data source, also with a delimiter, follows it.
            var lnkConvertToOtherChart = new C1CommandLink() { Command = _cmdConvertToOtherChart, Delimiter = true };

            // A second "修改标题" command, separate from cmdModifyTitle on the title-panel menu. It
            // uses its own Click handler and a state query, so it acts on a chart panel's title
            // rather than the page title.
            var cmdModifyChartTitle = new C1Command() { Text = "修改标题" };
            cmdModifyChartTitle.Click += CmdModifyChartPanelTitle_Click;
            cmdModifyChartTitle.CommandStateQuery += CmdModifyChartPanelTitle_CommandStateQuery;
            cmdModifyChartTitle.Image = Properties.ContextResources.ctxMofify;
            C1CommandLink lnkModifyChartTitle = new C1CommandLink() { Delimiter = true };
            lnkModifyChartTitle.Command = cmdModifyChartTitle;

            var cmdChartTitleAlignLeft = new C1Command() { Text = "标题居左" };
            cmdChartTitleAlignLeft.Image = Properties.ContextResources.ParagraphAlignLeft;
            cmdChartTitleAlignLeft.Click += CmdChartPanelTitleAlignLeft_Click;
            cmdChartTitleAlignLeft.CommandStateQuery += CmdChartTitleAlignLeft_CommandStateQuery;
            C1CommandLink lnkChartTitleAlignLeft = new C1CommandLink() { Command = cmdChartTitleAlignLeft };
            var cmdChartTitleAlignCenter = new C1Command() { Text = "标题居中" };
            cmdChartTitleAlignCenter.Image = Properties.ContextResources.ParagraphAlignCenter;  
            cmdChartTitleAlignCenter.Click += CmdChartPanelTitleAlignCeneter_Click;
            cmdChartTitleAlignCenter.CommandStateQuery += CmdChartTitleAlignCenter_CommandStateQuery;
            C1CommandLink lnkChartTitleAlignCenter = new C1CommandLink() { Command = cmdChartTitleAlignCenter };

            // The trace link always carries a delimiter. Whether the export link after it also
            // gets one is decided at query time by CmdTraceDataSource_CommandStateQuery.
            var cmdTraceDataSource = new C1Command() { Text = "追踪数据源" };
            cmdTraceDataSource.Image = Resources.GroupBarIcon_DataSource;
            cmdTraceDataSource.Click += CmdTraceDataSource_Click;
            cmdTraceDataSource.CommandStateQuery += CmdTraceDataSource_CommandStateQuery;
            var lnkTraceDataSource = new C1CommandLink() { Command = cmdTraceDataSource, Delimiter = true };

            // Export image is a C1CommandMenu that has both a Click handler and a state query.
            C1CommandMenu cmdExportImage = new C1CommandMenu() { Text = "导出图片" };
            cmdExportImage.CommandStateQuery += CmdExportChart_CommandStateQuery;
            cmdExportImage.Image = Properties.Resources.TreeImage;
            cmdExportImage.Click += CmdExportChart_Click;
            C1CommandLink lnkExportImage = new C1CommandLink() { Delimiter = true };
            lnkExportImage.Command = cmdExportImage;
            // Kept in a field so the trace command's state query can turn this link's separator on
            // or off.
            _exportImageLink = lnkExportImage;

            // The order below fixes the visual sequence. Settings, copy and delete come first;
            // then expand and collapse; then title edit and alignment; then convert; then trace;
            // then export.
            _ctxChartPanel.CommandLinks.Add(lnkSetting);
            _ctxChartPanel.CommandLinks.Add(lnkCopyData);
            _ctxChartPanel.CommandLinks.Add(lnkDelete);
            _ctxChartPanel.CommandLinks.Add(lnkExpandAll);
            _ctxChartPanel.CommandLinks.Add(lnkCollapseAll);
            _ctxChartPanel.CommandLinks.Add(lnkModifyChartTitle);
            _ctxChartPanel.CommandLinks.Add(lnkChartTitleAlignLeft);
            _ctxChartPanel.CommandLinks.Add(lnkChartTitleAlignCenter);


            _ctxChartPanel.CommandLinks.Add(lnkConvertToOtherChart);
            _ctxChartPanel.CommandLinks.Add(lnkTraceDataSource);
            _ctxChartPanel.CommandLinks.Add(lnkExportImage);

            // The Popup and Closed handlers are attached only to the chart panel menu, not to the
            // other four menus.
            _ctxChartPanel.Popup += _ctxChartPanel_Popup;
            _ctxChartPanel.Closed += _ctxChartPanel_Closed;
           
        }

        #region 追踪数据源
        /// <summary>
        /// Shows the trace item only when IsChartNeedOpenReferenceTable accepts the target chart's
        /// settings. It also adjusts the export link's separator so the menu shows exactly one
        /// separator between the convert item and the trace/export group.
        /// </summary>
        private void CmdTraceDataSource_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // With no target panel, this returns without setting e.Visible and leaves the export
            // separator as it was last set.
            if (_willModifyChartPanel == null) return;
            var setcard = _willModifyChartPanel.ChartSetting;
            if (this.IsChartNeedOpenReferenceTable(setcard))
            {
                // Trace is visible and its link already draws a separator, so export drops its own
                // separator and sits in the same group as trace.
                this._exportImageLink.Delimiter = false;
                e.Visible = true;
            }
            else
            {
                // Trace is hidden, so export takes the separator itself. Without it, export would
                // join the convert item's group.
                this._exportImageLink.Delimiter = true;
                e.Visible = false;
            }
        }

        /// <summary>
        /// Opens the reference table for the target chart's settings. It does nothing if no panel
        /// is targeted.
        /// </summary>
        private void CmdTraceDataSource_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPanel == null) return;
            this.OpenChartReferenceTable(_willModifyChartPanel.ChartSetting);
            // Clearing the target means any later command that reads _willModifyChartPanel sees
            // null until the field is set again.
            _willModifyChartPanel = null;
        }

        #endregion

        ///<summary>是列表情况才允许显示，非列表情况隐藏</summary>
        private void CmdCollapseAll_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // The as-cast yields null both when no panel is targeted and when the panel is not a
            // ChartPanel_List. Either case hides the item.
            var panel = _willModifyChartPanel as ChartPanel_List;
            if (panel == null)
            {
                e.Visible = false;
            }
            else
            {
                // Even a list panel shows the item only when IsNodeTree returns true, meaning it
                // holds a node tree.
                e.Visible = panel.IsNodeTree();
            }
        }
        private void CmdCollapseAll_Click(object sender, ClickEventArgs e)
        {
            // The same cast guard as the state query. For a non-list or null target the click does
            // nothing.
            var panel = _willModifyChartPanel as ChartPanel_List;
            if (panel != null)
            {
                panel.CollapseAllNode();
            }
        }
        ///<summary>是列表情况才允许显示，非列表情况隐藏</summary>
        private void CmdExpandAll_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // This mirrors the collapse-all query. The two items are always shown or hidden
            // together for the same panel.
            var panel = _willModifyChartPanel as ChartPanel_List;
            if (panel == null)
            {
                e.Visible = false;
            }
            else
            {
                e.Visible = panel.IsNodeTree();
            }
        }

        /// <summary>
        /// Expands every node of a list panel. Any other target is ignored.
        /// </summary>
        private void CmdExpandAll_Click(object sender, ClickEventArgs e)
        {
            var panel = _willModifyChartPanel as ChartPanel_List;
            if (panel != null)
            {
                panel.ExpandAllNode();
            }
        }

        #region 修改图表相关

        #region 转换图表类型

        /// <summary>
        /// Each of the nine queries below hides the entry matching the target's current type. When
        /// no panel is targeted, IsModifyChartPanelBeChartType returns false, so every entry would
        /// be visible; the parent submenu is hidden in that case instead.
        /// </summary>
        private void CmdConvertToZuHeTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.组合图);
        }

        private void CmdConvertToYuanHuanTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.圆环图);
        }

        private void CmdConvertToBingTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.饼图);
        }

        private void CmdConvertToDuiJiTiaoXingTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.堆积条形图);
        }

        private void CmdConvertToTiaoXingTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.条形图);
        }

        private void CmdConvertToPingHuaZheXianTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.平滑折线图);
        }

        private void CmdConvertToZheXianTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.折线图);
        }

        private void CmdConvertToDuiJiZhuXingTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.堆积柱形图);

        }

        private void CmdConvertToZhuXingTu_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = !this.IsModifyChartPanelBeChartType(Model.ChartCardType.柱形图);
        }
        



        /// <summary>
        /// Each of the nine click handlers below only forwards its fixed ChartCardType to
        /// ConvertCurrentEditChartPanelType. Adding a type means adding a command, a Click handler
        /// and a state query in all three places.
        /// </summary>
        private void CmdConvertToZuHeTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.组合图);
        }

        private void CmdConvertToYuanHuanTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.圆环图);
        }

        private void CmdConvertToBingTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.饼图);
        }

        private void CmdConvertToDuiJiTiaoXingTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.堆积条形图);
        }

        private void CmdConvertToTiaoXingTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.条形图);
        }

        private void CmdConvertToPingHuaZheXianTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.平滑折线图);
        }

        private void CmdConvertToZheXianTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.折线图);
        }

        private void CmdConvertToDuiJiZhuXingTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.堆积柱形图);
        }

        private void CmdConvertToZhuXingTu_Click(object sender, ClickEventArgs e)
        {
            this.ConvertCurrentEditChartPanelType(Model.ChartCardType.柱形图);
        }
        #endregion


        #endregion

        /// <summary>当前修改的图表类型和target类型是否一致</summary>
        private bool IsModifyChartPanelBeChartType(Model.ChartCardType targetType) 
        {
            // A null target counts as a mismatch. The sibling conversion queries therefore treat
            // "no panel" as "not this type".
            if (this._willModifyChartPanel == null) return false;
            return this._willModifyChartPanel.ChartSetting.ChartCardType == targetType;
        }

        /// <summary>
        /// Hides the conversion submenu when no panel is targeted, or when the target's settings
        /// are one of five card kinds. Any other settings object shows it. A new card kind that
        /// cannot be converted must be added to this check, or the submenu will appear for it.
        /// </summary>
        private void _cmdConvertToOtherChart_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (this._willModifyChartPanel == null)
            {
                e.Visible = false;
                return;
            }
             
            // These are type tests on the settings object itself, not comparisons of its
            // ChartCardType value. A subclass of any listed card kind is also excluded.
            var setcard = this._willModifyChartPanel.ChartSetting;
            if (setcard is Model.ChartCard_AnNiuZu
                || setcard is Model.ChartCard_LieBiaoKuang
                || setcard is Model.ChartCard_WenBenKuang
                || setcard is Model.ChartCard_ZhiBiaoKa
                || setcard is Model.ChartCard_JinDuHuan
                )
            {
                e.Visible = false; //列表 按钮组 文本 
            }
            else
            {
                e.Visible = true;
            }
            
        }
         

        #endregion


    }
     
}
