/*
 * Handles the chart editor's context-menu commands for chart panels, page tabs and the page title,
 * along with the grid placement and naming helpers they use. Chart-panel commands act on
 * _willModifyChartPanel, which is null when the menu was not opened on a chart panel, and page
 * commands act on _willModifyChartPage. Each CommandStateQuery handler decides from these targets
 * whether its item is visible, and most click handlers clear the target in a finally block so that
 * it serves a single command. Cards are found through _chartDic, which maps chart panels to their
 * ChartCard settings, and through the shown page's card list. Setting changes call
 * FlagSettingDirty only when a value actually differs, then repaint.
 */
#region 引用命名空间

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1Command;
using C1.Win.C1InputPanel;
using Galtetro;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using MessageBox = Galtetro.UI.Controls.MessageBox;

#endregion

namespace Galtetro.UI.Platform
{
    public partial class ChartEditor : ISetTheme
    {
        #region private & protected & public

        /// <summary>
        /// Replaces the targeted panel with a card of targetType built by ConvertToOtherChartType
        /// from the old settings. Data-label options that the new kind does not offer are adjusted,
        /// a new GUID and a name are set, and the new card is added before the old panel and card
        /// are removed. Dependency references and the input listener are then rebuilt for the shown
        /// page. Does nothing when no panel is targeted.
        /// </summary>
        protected void ConvertCurrentEditChartPanelType(ChartCardType targetType)
        {
            if (_willModifyChartPanel == null)
            {
                return;
            }

            var orgSetting = _willModifyChartPanel.ChartSetting;
            var convertedSetting = orgSetting.ConvertToOtherChartType(targetType);

            // Pie labels lose the DataPointValue and SeriesName flags. A column chart that shows
            // point values therefore converts to a pie whose labels keep only its other content
            // flags.
            if (convertedSetting is ChartCard_Pie pieSettingIns)
            {
                pieSettingIns.DataLabelContent = pieSettingIns.DataLabelContent.RemoveFlag(
                    ChartDataLabelContent.DataPointValue | ChartDataLabelContent.SeriesName);
                if (pieSettingIns.DataLabelPosition != ChartDataLabelPosition.InCenter &&
                    pieSettingIns.DataLabelPosition != ChartDataLabelPosition.InEnd)
                {
                    // Auto - Not available for Pie Charts - will place inside the slice
                    pieSettingIns.DataLabelPosition = ChartDataLabelPosition.InCenter;
                }
            }
            else if (convertedSetting is ChartCard_CartesianChart cartesianSettingIns)
            {
                // This is the reverse of the pie mapping. A pie with InCenter labels becomes a
                // cartesian chart with End labels, and its percentage flag is dropped.
                cartesianSettingIns.DataLabelContent =
                    cartesianSettingIns.DataLabelContent.RemoveFlag(ChartDataLabelContent.PercentageOfWhole);

                if (cartesianSettingIns.DataLabelPosition == ChartDataLabelPosition.InCenter ||
                    cartesianSettingIns.DataLabelPosition == ChartDataLabelPosition.InEnd)
                {
                    // InCenter - Not available for Cartesian Charts - will place inside the column
                    // InEnd - Not available for Cartesian Charts - will place inside the point
                    cartesianSettingIns.DataLabelPosition = ChartDataLabelPosition.End;
                }
            }

            // The old name is offered first, and orgSetting is passed as except because the old
            // card is still registered at this point.
            var settingOrgChartName = orgSetting.GetChartName();
            MakeChartNameUnique(convertedSetting, settingOrgChartName, orgSetting);

            // A fresh GUID keeps the converted card distinct from orgSetting, which stays on the
            // page until it is removed below.
            convertedSetting.ChartGuid = ChartCard.GenerateNewChartGuid();
            // Drawing stays suspended across the add and the remove. The finally resumes drawing
            // and clears the target even if a step throws.
            _mainPanel.SuspendDrawing();
            try
            {
                // The panel and page are captured before AddChartCard runs, so the removals below
                // act on the ones the menu was opened for.
                var currentEditPanel = _willModifyChartPanel;
                var currentInShowingPage = _inShowingPage;

                // 添加新创建的面板
                AddChartCard(convertedSetting, true);

                // 移除旧面板
                _mainPanel.Controls.Remove(currentEditPanel);
                _chartDic.Remove(currentEditPanel);

                // 更新 page 里的设置版本
                Chart.RemoveChartCard(currentInShowingPage, orgSetting);
            }
            finally
            {
                _mainPanel.ResumeDrawing();
                _willModifyChartPanel = null;
            }

            // Runs after the swap, so references are rebuilt from the page's updated card list.
            // The input listener is keyed by the new GUID, not the old one.
            UpdateChartElementDependReferences(_inShowingPage.CardList);
            AttachInputValueChangeListener(convertedSetting.ChartGuid);
        }

      
        /// <summary>
        /// The center and left title-alignment items appear only on a chart panel whose type is
        /// neither 选项钮组 nor 列表框. The next handler applies the same rule, and the two must stay in
        /// step.
        /// </summary>
        private void CmdChartTitleAlignCenter_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                // 表示不是在一个图表面板上显示的菜单
                e.Visible = false;
                return;
            }

            var chartTye = _willModifyChartPanel.ChartSetting.ChartCardType;
            if (chartTye == ChartCardType.选项钮组 ||
                chartTye == ChartCardType.列表框)
            {
                // 这两种类型的图表，只能为图例指定水平对齐设置
                e.Visible = false;
                return;
            }

            e.Visible = true;
        }

        private void CmdChartTitleAlignLeft_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                // 表示不是在一个图表面板上显示的菜单
                e.Visible = false;
                return;
            }
            
            var chartTye = _willModifyChartPanel.ChartSetting.ChartCardType;
            if (chartTye == ChartCardType.选项钮组 ||
                chartTye == ChartCardType.列表框)
            {
                // 这两种类型的图表，只能为图例指定水平对齐设置
                e.Visible = false;
                return;
            }

            e.Visible = true;
        }

        /// <summary>
        /// No handler here clears _copyedChartElement, so after the first copy the paste item stays
        /// visible.
        /// </summary>
        private void CmdPasteChart_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            e.Visible = _copyedChartElement != null;
        }

        /// <summary>
        /// Saves the targeted panel as an image file chosen in a save dialog. Any exception is
        /// logged and shown in a message box. Unlike the other chart-panel commands, this one does
        /// not clear _willModifyChartPanel.
        /// </summary>
        private void CmdExportChart_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                return;
            }

            try
            {
                // The title names the file only when the caption area is shown. A hidden caption
                // or an empty title falls back to the fixed default name.
                var fn = string.Empty;
                if (_willModifyChartPanel.IsNeedShowCaptionArea())
                {
                    fn = _willModifyChartPanel.ChartSetting.ChartTitle;
                }

                if (string.IsNullOrEmpty(fn))
                {
                    fn = "未命名图表";
                }

                var dlg = new SaveFileDialog
                {
                    FileName = fn,
                    DefaultExt = ".png",
                    Filter = "图片文件(*.png)|*.*"
                };
                var dr = dlg.ShowDialog();
                if (dr != DialogResult.OK)
                {
                    return;
                }

                // The image is produced only after the dialog returns OK, so cancelling does no
                // rendering. A null bitmap is reported and nothing is written.
                var bmp = _willModifyChartPanel.ExportImage();
                if (bmp == null)
                {
                    MessageBox.Show(MessageBoxIcon.None, "图片生成失败，请重新生成!", MessageBoxButtons.OK, "提示");
                    return;
                }

                bmp.Save(dlg.FileName);
                MessageBox.Show(MessageBoxIcon.None, "图片保存成功!", MessageBoxButtons.OK, "提示");
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
                MessageBox.Show(MessageBoxIcon.None, "图片导出失败:" + ex.Message, MessageBoxButtons.OK, "错误!");
            }
        }

        /// <summary>
        /// With no panel targeted, the item is left visible. On a panel it appears only for the ten
        /// chart types listed below, so other card kinds cannot be exported from this menu.
        /// </summary>
        private void CmdExportChart_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                // 表示不是在一个图表面板上显示的菜单
                e.Visible = true;
                return;
            }

            var visible = false;
            var chartTye = _willModifyChartPanel.ChartSetting.ChartCardType;
            if (chartTye == ChartCardType.柱形图 ||
                chartTye == ChartCardType.圆环图 ||
                chartTye == ChartCardType.折线图 ||
                chartTye == ChartCardType.点线图 ||
                chartTye == ChartCardType.甘特图 ||
                chartTye == ChartCardType.瀑布图 ||
                chartTye == ChartCardType.雷达图 ||
                chartTye == ChartCardType.饼图 ||
                chartTye == ChartCardType.面积图 ||
                chartTye == ChartCardType.散点图)
            {
                visible = true;
            }

            e.Visible = visible;
        }

        /// <summary>
        /// 设置命令项是否要显示，当面板需要显示标题区域显示时才要显示。
        /// </summary>
        private void SetCommandVisibleWhichDependChartPanelCaption(
            CommandStateQueryEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                // 表示不是在一个图表面板上显示的菜单
                e.Visible = true;
                return;
            }

            // IsNeedShowCaptionArea is the same test the export command uses before it takes the
            // title as a file name.
            if (!_willModifyChartPanel.IsNeedShowCaptionArea())
            {
                // 某些情况下面板图表的标题区域并没有显示出来
                e.Visible = false;
                return;
            }

            e.Visible = true;
        }

        /// <summary>
        /// 编辑图表的标题 CellStyle
        /// </summary>
        private void CmdChartPanelTitleAlign_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            SetCommandVisibleWhichDependChartPanelCaption(e);
        }

        /// <summary>
        /// 修改图表的标题
        /// </summary>
        private void CmdModifyChartPanelTitle_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            SetCommandVisibleWhichDependChartPanelCaption(e);
        }
        #endregion

        #region 事件响应函数

        /// <summary>
        /// Both caption-alignment clicks delegate to helpers that also clear the targeted panel.
        /// </summary>
        private void CmdChartPanelTitleAlignCeneter_Click(object sender, ClickEventArgs e)
        {
            AlignmentChartPanelCaption_Center();
        }

        private void CmdChartPanelTitleAlignLeft_Click(object sender, ClickEventArgs e)
        {
            AlignmentChartPanelCaption_Left();
        }

        /// <summary>
        /// 修改显示的图表的标题
        /// </summary>
        private void CmdModifyChartPanelTitle_Click(object sender, ClickEventArgs e)
        {
            ModifyChartPanelCaption();
        }

        private void CmdInsertChart_Click(object sender, ClickEventArgs e)
        {
            InsertChart();
        }


        /// <summary>
        /// 隐藏标题
        /// </summary>
        private void CmdHideTitle_Click(object sender, ClickEventArgs e)
        {
            // Page-title commands act on _inShowingPage, not on the context-menu target, and do
            // nothing when no page is shown.
            if (_inShowingPage == null)
            {
                return;
            }

            // ShowTitle is cleared and the page flagged dirty only if the title was shown, but the
            // title panel is repopulated either way.
            if (_inShowingPage.ShowTitle)
            {
                _inShowingPage.ShowTitle = false;
                _inShowingPage.FlagSettingDirty();
            }

            PopulateChartTitlePanel(_inShowingPage, true);
        }
       
        /// <summary>
        /// 减小标题字体
        /// </summary>
        private void CmdDecreaseTitleFontSize_Click(object sender, ClickEventArgs e)
        {
            if (_inShowingPage == null)
            {
                return;
            }

            // The step is 2 and both bounds are exclusive. From 8 the size becomes 6, but from 7
            // the result 5 is rejected and the size stays 7.
            float newSize = _inShowingPage.TitleFontSize - 2;
            if (newSize <= 5f)
            {
                return;
            }

            if (newSize >= 150f)
            {
                return;
            }

            // The page is marked dirty only on a real change. The title panel is refreshed from
            // the page and repainted regardless.
            if (_inShowingPage.TitleFontSize != newSize)
            {
                _inShowingPage.TitleFontSize = newSize;
                _inShowingPage.FlagSettingDirty();
            }

            // 刷新到面板
            _chartTitlePanel.FontSize = _inShowingPage.TitleFontSize;
            _chartTitlePanel.Invalidate();
        }

        /// <summary>
        /// 增大标题字体
        /// </summary>
        private void CmdIncreaseTitleFontSize_Click(object sender, ClickEventArgs e)
        {
            if (_inShowingPage == null)
            {
                return;
            }

            // This mirrors the decrease handler. From 147 the size becomes 149, but from 149 the
            // result 151 is rejected, so the largest size reachable by stepping is 148 or 149.
            float newSize = _inShowingPage.TitleFontSize + 2;
            if (newSize <= 5f)
            {
                return;
            }

            if (newSize >= 150f)
            {
                return;
            }

            if (_inShowingPage.TitleFontSize != newSize)
            {
                _inShowingPage.TitleFontSize = newSize;
                _inShowingPage.FlagSettingDirty();
            }

            // 刷新到面板
            _chartTitlePanel.FontSize = _inShowingPage.TitleFontSize;
            _chartTitlePanel.Invalidate();
        }

        /// <summary>
        /// 修改标题字体大小
        /// </summary>
        private void CmdModifyTitleFontSize_Click(object sender, ClickEventArgs e)
        {
            // A typed size must lie strictly between 5 and 150, and fractions such as 5.5 pass.
            // Unlike the step buttons, a rejected value shows a message.
            var minFontSize = 5;
            var maxFontSize = 150;
            if (_inShowingPage == null)
            {
                return;
            }

            // The dialog's default is the current size rounded to one decimal; for example, 12.34
            // becomes 12.3.
            var defaultValue = (decimal)Math.Round(_inShowingPage.TitleFontSize, 1);

            decimal? value = InputForm.Numeric("字号输入框", "请输入要字号大小", defaultValue);
            // No value from the numeric dialog leaves the size unchanged.
            if (!value.HasValue)
            {
                return;
            }

            if (value <= minFontSize)
            {
                MessageBox.Show(MessageBoxIcon.None, "字号太小！", MessageBoxButtons.OK, "错误!");
                return;
            }

            if (value >= maxFontSize)
            {
                MessageBox.Show(MessageBoxIcon.None, "字号太大！", MessageBoxButtons.OK, "错误!");
                return;
            }

            if (_inShowingPage.TitleFontSize != (float)(value.Value))
            {
                _inShowingPage.TitleFontSize = (float)(value.Value);
                _inShowingPage.FlagSettingDirty();
            }

            // 刷新到面板
            _chartTitlePanel.FontSize = _inShowingPage.TitleFontSize;
            _chartTitlePanel.Invalidate();
        }

        /// <summary>
        /// 标题中间对齐
        /// </summary>
        private void CmdMiddleAlignTitle_Click(object sender, ClickEventArgs e)
        {
            // The page is flagged dirty only if the alignment differs. The title panel takes the
            // page's alignment and is repainted in both cases.
            if (_inShowingPage == null)
            {
                return;
            }

            if (_inShowingPage.TitleHAlignment != TextHorizontalAlignment.Center)
            {
                _inShowingPage.TitleHAlignment = TextHorizontalAlignment.Center;
                _inShowingPage.FlagSettingDirty();
            }

            // 刷新到面板
            _chartTitlePanel.TextHAlignment = _inShowingPage.TitleHAlignment;
            _chartTitlePanel.Invalidate();
        }
        
        /// <summary>
        /// 标题左边对齐
        /// </summary>
        private void CmdLeftAlignTitle_Click(object sender, ClickEventArgs e)
        {
            if (_inShowingPage == null)
            {
                return;
            }

            if (_inShowingPage.TitleHAlignment != TextHorizontalAlignment.Left)
            {
                _inShowingPage.TitleHAlignment = TextHorizontalAlignment.Left;
                _inShowingPage.FlagSettingDirty();
            }

            // 刷新到面板
            _chartTitlePanel.TextHAlignment = _inShowingPage.TitleHAlignment;
            _chartTitlePanel.Invalidate();
        }

        /// <summary>
        /// 修改标题显示内容
        /// </summary>
        private void CmdModifyTitle_Click(object sender, ClickEventArgs e)
        {
            ModifyChartTitle();
        }

        /// <summary>
        /// The rename item is shown only while the targeted page can still be found in
        /// Chart.PageList by its PageGuid.
        /// </summary>
        private void CmdModifyChartPage_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            bool visible = false;
            if (Chart != null && _willModifyChartPage != null)
            {
                var findIndex = Chart.PageList.FindIndex(u => u.PageGuid == _willModifyChartPage.PageGuid);
                if (findIndex >= 0)
                {
                    visible = true;
                }
            }

            e.Visible = visible;
        }
        private void CmdModifyChartPage_Click(object sender, ClickEventArgs e)
        {
            ModifyChartPageName();
        }
        /// <summary>
        /// Renames _willModifyChartPage through a text dialog, provided edit permission is granted
        /// and the page is still in Chart.PageList. A null result leaves the name unchanged, while
        /// an empty string is accepted and stored. Errors are logged, and the target page is
        /// cleared in the finally block.
        /// </summary>
        private void ModifyChartPageName()
        {
            if (!IsHasEditPermission)
            {
                return;
            }

            if (_willModifyChartPage == null)
            {
                return;
            }

            try
            {
                var findIndex = Chart.PageList.FindIndex(u => u.PageGuid == _willModifyChartPage.PageGuid);
                if (findIndex < 0)
                {
                    return;
                }

                var name = InputForm.Text("标签名称输入框", "请输入要显示的标签名称",
                    _willModifyChartPage.PageName ?? string.Empty, 350);
                if (name == null)
                {
                    return;
                }

                if (_willModifyChartPage.PageName != name)
                {
                    _willModifyChartPage.PageName = name;
                    _willModifyChartPage.FlagSettingDirty();
                }

                // The page panel is repopulated even when the name did not change.
                PopulateChartPagePanel(false);
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPage = null;
            }
        }

        /// <summary>
        /// Left-move is shown only when the target sits at index 1 or later, so the first page
        /// never offers it.
        /// </summary>
        private void CmdLeftMoveChartPage_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            bool visible = false;
            if (Chart != null && _willModifyChartPage != null)
            {
                int findIndex = Chart.PageList.FindIndex(u => u.PageGuid == _willModifyChartPage.PageGuid);
                if (findIndex > 0)
                {
                    visible = true;
                }
            }

            e.Visible = visible;
        }

        private void CmdLeftMoveChartPage_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPage == null)
            {
                return;
            }

            try
            {
                // Swaps the page with its left neighbour. For example, [A, B, C] with B targeted
                // becomes [B, A, C]. FlagPageOrderDirty then records the new order on Chart rather
                // than on a page.
                var findIndex = Chart.PageList.FindIndex(u => u.PageGuid == _willModifyChartPage.PageGuid);
                if (findIndex <= 0)
                {
                    return;
                }

                ChartPage findPage = Chart.PageList[findIndex];
                ChartPage leftPage = Chart.PageList[findIndex - 1];
                Chart.PageList[findIndex] = leftPage;
                Chart.PageList[findIndex - 1] = findPage;

                Chart.FlagPageOrderDirty();

                PopulateChartPagePanel(false);
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPage = null;
            }
        }

        /// <summary>
        /// Right-move is shown only when the target is found and is not last; with three pages,
        /// indexes 0 and 1 qualify.
        /// </summary>
        private void CmdRightMoveChartPage_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            bool visible = false;
            if (Chart != null && _willModifyChartPage != null)
            {
                int findIndex = Chart.PageList.FindIndex(u => u.PageGuid == _willModifyChartPage.PageGuid);
                if (findIndex >= 0 && findIndex < Chart.PageList.Count - 1)
                {
                    visible = true;
                }
            }

            e.Visible = visible;
            // The right-move link gets a delimiter only when the left-move command is hidden. This
            // reads _cmdLeftMoveChartPage.Visible, so it depends on that item's state having been
            // set first.
            if (visible)
            {
                if (_cmdLeftMoveChartPage.Visible)
                {
                    _lnkRightMoveChartPage.Delimiter = false;
                }
                else
                {
                    _lnkRightMoveChartPage.Delimiter = true;
                }
            }
        }

        private void CmdRightMoveChartPage_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPage == null)
            {
                return;
            }

            try
            {
                // Swaps the page with its right neighbour; leftPage holds the page at findIndex +
                // 1. For example, [A, B, C] with B targeted becomes [A, C, B].
                int findIndex = Chart.PageList.FindIndex(u => u.PageGuid == _willModifyChartPage.PageGuid);
                if (findIndex < 0 || findIndex >= Chart.PageList.Count - 1)
                {
                    return;
                }

                ChartPage findPage = Chart.PageList[findIndex];
                ChartPage leftPage = Chart.PageList[findIndex + 1];
                Chart.PageList[findIndex] = leftPage;
                Chart.PageList[findIndex + 1] = findPage;

                Chart.FlagPageOrderDirty();

                PopulateChartPagePanel(false);
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPage = null;
            }
        }

        private void CmdRemoveChartPage_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // The item is hidden when the chart has a single page, so the last page cannot be
            // removed here. Unlike the other page items, this check does not look at
            // _willModifyChartPage.
            e.Visible = Chart != null && Chart.PageList.Count > 1;
        }

        private void CmdRemoveChartPage_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPage == null)
            {
                return;
            }

            var selOption = MessageBox.Show(
                MessageBoxIcon.None,
                "确定要删除当前页面吗？",
                MessageBoxButtons.OKCancel, "消息");

            if (selOption != DialogResult.OK)
            {
                return;
            }

            try
            {
                // RemovePage runs only after the user confirms with OK. Any exception it throws is
                // logged, and the target page is cleared afterwards.
                RemovePage(_willModifyChartPage);
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPage = null;
            }
        }

        private void CmdHideChartPage_Click(object sender, ClickEventArgs e)
        {
            HideChartPage();
        }

        /// <summary>
        /// 添加一个新的图表页面
        /// </summary>
        private void CmdAddChartPage_Click(object sender, ClickEventArgs e)
        {
            // The title panel is repopulated after the switch, from whichever page _inShowingPage
            // then holds.
            ChartPage page = AddNewChartPage(true);
            SwitchToChartPage(page);
            PopulateChartTitlePanel(_inShowingPage, true);
        }

        /// <summary>
        /// Popup and Closed form a pair. While the chart-panel menu is open, the flag is set and
        /// tooltips on the menu's panel are disabled. Both are restored on close, and a null panel
        /// is skipped.
        /// </summary>
        private void _ctxChartPanel_Closed(object sender, EventArgs e)
        {
            _ctxChartPanelIsInShowing = false;
            _willShowContextMenuChartPanel?.SetAllowShowTooltip(true);
        }

        private void _ctxChartPanel_Popup(object sender, EventArgs e)
        {
            _ctxChartPanelIsInShowing = true;
            _willShowContextMenuChartPanel?.SetAllowShowTooltip(false);
        }


        /// <summary>
        /// Looks up the targeted panel's card in _chartDic and sets its title alignment to center,
        /// marking the card dirty only on a change. Exceptions are ignored, and the target is
        /// cleared in the finally block. The left-alignment helper below follows the same steps.
        /// </summary>
        private void AlignmentChartPanelCaption_Center()
        {
            if (_willModifyChartPanel == null)
            {
                // 表示不是在一个图表面板上显示的菜单
                return;
            }

            try
            {
                if (!_chartDic.TryGetValue(_willModifyChartPanel, out ChartCard chartSetting))
                {
                    // 点击右键编辑菜单确保产生菜单时的目标图表面板存在，在这里绝大部分情况下不会没找到。
                    return;
                }

                if (chartSetting.ChartTitleAlignment != ChartTextHorizontalAlignment.Center)
                {
                    chartSetting.ChartTitleAlignment = ChartTextHorizontalAlignment.Center;
                    chartSetting.FlagSettingDirty();
                }

                _willModifyChartPanel.Invalidate();
            }
            catch (Exception)
            {
            }
            finally
            {
                _willModifyChartPanel = null;
            }
        }

        private void AlignmentChartPanelCaption_Left()
        {
            if (_willModifyChartPanel == null)
            {
                // 表示不是在一个图表面板上显示的菜单
                return;
            }

            try
            {
                if (!_chartDic.TryGetValue(_willModifyChartPanel, out ChartCard chartSetting))
                {
                    // 点击右键编辑菜单确保产生菜单时的目标图表面板存在，在这里绝大部分情况下不会没找到。
                    return;
                }

                if (chartSetting.ChartTitleAlignment != ChartTextHorizontalAlignment.Left)
                {
                    chartSetting.ChartTitleAlignment = ChartTextHorizontalAlignment.Left;
                    chartSetting.FlagSettingDirty();
                }

                _willModifyChartPanel.Invalidate();
            }
            catch (Exception)
            {
            }
            finally
            {
                _willModifyChartPanel = null;
            }
        }

        /// <summary>
        /// Stores a clone of the targeted card in _copyedChartElement, which makes the paste item
        /// visible. Cloning at copy time keeps later edits to the source card out of what gets
        /// pasted.
        /// </summary>
        private void _cmdCopyChart_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                return;
            }

            try
            {
                ChartPanelBase findPanel = _willModifyChartPanel;
                if (!_chartDic.TryGetValue(findPanel, out ChartCard findSetting))
                {
                    return;
                }

                _copyedChartElement = findSetting.Clone();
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
        /// Pastes a fresh clone of the copied card at the grid cell where the main-panel menu was
        /// last opened on empty space. Drawing is suspended during the paste, and errors are
        /// logged.
        /// </summary>
        private void _cmdPasteChart_Click(object sender, ClickEventArgs e)
        {
            if (_copyedChartElement == null)
            {
                return;
            }

            _mainPanel.SuspendDrawing();
            try
            {
                // 把当前设计面板上的右键菜单点击位置转换为内容空间的坐标
                Point mousePositionInMainPanelContent = GetMainPanelLogicalPosition(_ctxMainPanelLastEmptyPopupPosition);
                Point cellPosition = _mainPanel.GetGridCellIndex(mousePositionInMainPanelContent.X, mousePositionInMainPanelContent.Y);
                // A click above the first row maps to row 0.
                if (cellPosition.Y < 0)
                {
                    cellPosition.Y = 0;
                }

                // Moves the column left until the card fits. With 12 columns, a width of 4 and a
                // click in column 10, columns 10 and 9 overflow and column 8 fits, since 8 + 4 =
                // 12. If no column fits, or the column is negative, the card goes to column 0.
                int fit = 0;
                for (var x = cellPosition.X; x >= 0; x--)
                {
                    if (x + _copyedChartElement.Width <= _mainPanel.GridCellHorizontalCount)
                    {
                        fit = x;
                        break;
                    }
                }

                cellPosition.X = fit;

                // Cloning again on each paste keeps two pastes from sharing one ChartCard
                // instance. The one-argument MakeChartNameUnique renames button-group and list-box
                // cards even if the copied name is free.
                ChartCard newChartPanel = _copyedChartElement.Clone();
                newChartPanel.LocationX = cellPosition.X;
                newChartPanel.LocationY = cellPosition.Y;
                newChartPanel.ChartGuid = ChartCard.GenerateNewChartGuid();

                MakeChartNameUnique(newChartPanel);

                AddChartCard(newChartPanel, true);
                UpdateChartElementDependReferences(_inShowingPage.CardList);

                AttachInputValueChangeListener(newChartPanel.ChartGuid);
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
        /// Gives ChartCard_AnNiuZu and ChartCard_LieBiaoKuang cards a fresh numbered name; cards of
        /// any other type keep their names.
        /// </summary>
        protected void MakeChartNameUnique(ChartCard target)
        {
            if (target is ChartCard_AnNiuZu buttonGroupCard)
            {
                buttonGroupCard.ChartName = CreateUniqueChartName("选项钮{0}");
                return;
            }


            if (target is ChartCard_LieBiaoKuang insLb)
            {
                insLb.ChartName = CreateUniqueChartName("列表框{0}");
                return;
            }
        }

        /// <summary>
        /// Keeps suggestName unless it is empty or IsChartNameRepeat reports it as taken, with
        /// except passed through; otherwise a fresh numbered name is used. For other card types,
        /// suggestName is ignored and nothing changes.
        /// </summary>
        protected void MakeChartNameUnique(ChartCard target, string suggestName, ChartCard except)
        {
            if (target is ChartCard_AnNiuZu anNiuZuIns)
            {
                bool needCreateUniqueName =
                    string.IsNullOrEmpty(suggestName) ||
                    IsChartNameRepeat(suggestName, except);
                anNiuZuIns.ChartName = needCreateUniqueName ? CreateUniqueChartName("选项钮{0}") : suggestName;
                return;
            }
            
                
            if (target is ChartCard_LieBiaoKuang lieBiaoKuangIns)
            {
                bool needCreateUniqueName =
                    string.IsNullOrEmpty(suggestName) ||
                    IsChartNameRepeat(suggestName, except);
                lieBiaoKuangIns.ChartName = needCreateUniqueName ? CreateUniqueChartName("列表框{0}") : suggestName;
                return;
            }
        }
        /// <summary>
        /// Collects every non-empty card name in _chartDic into a case-insensitive set, then fills
        /// {0} with 1, 2 and so on, returning the first result not in the set. For example, with
        /// 列表框1 and 列表框3 taken, it returns 列表框2. Without a Chart, it returns the number 1
        /// unchecked.
        /// </summary>
        private string CreateUniqueChartName(string nameFormat)
        {
            if (Chart == null)
            {
                return string.Format(nameFormat, "1");
            }

            var referenceChartNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var chartElement in _chartDic.Values)
            {
                var chartName = chartElement.GetChartName();
                if (!string.IsNullOrEmpty(chartName))
                {
                    referenceChartNames.Add(chartName);
                }
            }

            // 确保生成的名称独一无二
            for (var i = 1; i < int.MaxValue; i++)
            {
                string successor = string.Format(nameFormat, i);
                if (!referenceChartNames.Contains(successor))
                {
                    return successor;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the same case-insensitive name set and runs the same numbering search as
        /// CreateUniqueChartName, returning the first free name rather than a flag.
        /// </summary>
        private string IsChartNameExist(
            string nameFormat, ChartCard except)
        {
            if (Chart == null)
            {
                return string.Format(nameFormat, "1");
            }

            var referenceChartNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var chartElement in _chartDic.Values)
            {
                var chartName = chartElement.GetChartName();
                if (!string.IsNullOrEmpty(chartName))
                {
                    referenceChartNames.Add(chartName);
                }
            }

            // 确保生成的名称独一无二
            for (var i = 1; i < int.MaxValue; i++)
            {
                string successor = string.Format(nameFormat, i);
                if (!referenceChartNames.Contains(successor))
                {
                    return successor;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first free grid cell for target, scanning row by row from the top-left, rows
        /// 0 to 9999. A candidate must fit inside the columns, meaning X + Width ≤
        /// GridCellHorizontalCount; with 12 columns and a width of 4, only columns 0 to 8 qualify.
        /// It must also not overlap any card in _chartDic. If nothing qualifies, (0, 0) is
        /// returned.
        /// </summary>
        protected Point FindAblePutChartGridCell(ChartCard target)
        {
            List<ChartCard> chartElements = _chartDic.Values.ToList();
            List<Rectangle> occupyRectangles = new List<Rectangle>();
            foreach (var chartSetting in chartElements)
            {
                occupyRectangles.Add(new Rectangle(chartSetting.LocationX, chartSetting.LocationY, chartSetting.Width,
                    chartSetting.Height));
            }

            for (var y = 0; y < 10000; y++)
            {
                for (var x = 0; x < _mainPanel.GridCellHorizontalCount; x++)
                {
                    var noOccupy = false;
                    var rt = new Rectangle(x, y, target.Width, target.Height);
                    if (rt.Right - 1 < _mainPanel.GridCellHorizontalCount)
                    {
                        noOccupy = !occupyRectangles.Any(u => IsOverlap(u, rt));
                    }

                    if (noOccupy)
                    {
                        return new Point(rt.X, rt.Y);
                    }
                }
            }

            return new Point(0, 0);
        }

        /// <summary>
        /// Treats rectangles as inclusive cell ranges, with right = Left + Width − 1. Cards that
        /// only share an edge do not overlap: (0,0,4,2) covers columns 0 to 3 and (4,0,2,2) starts
        /// at column 4, so the result is false. (0,0,4,2) and (3,1,2,2) share cell (3,1), so the
        /// result is true.
        /// </summary>
        public static bool IsOverlap(Rectangle r1, Rectangle r2)
        {
            int r1Right = r1.Left + (r1.Width - 1);
            int r2Right = r2.Left + (r2.Width - 1);
            int r1Bottom = r1.Top + (r1.Height - 1);
            int r2Bottom = r2.Top + (r2.Height - 1);

            var isOverlapX = r1.Left <= r2Right && !(r1Right < r2.Left);
            var isOverlapY = r1.Top <= r2Bottom && !(r1Bottom < r2.Top);
            return isOverlapX && isOverlapY;
        }

        /// <summary>
        /// Opens the setting editor for the targeted panel's card. It does nothing while
        /// IsEditingFormula is true or the panel has no card in _chartDic. BeginEditFormula is
        /// called before the editor is shown.
        /// </summary>
        private void _cmdSettingForm_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                return;
            }

            if (IsEditingFormula)
            {
                return;
            }
            _mainPanel.SuspendDrawing();
            try
            {
                ChartPanelBase willModifyPanel = _willModifyChartPanel;
                if (!_chartDic.TryGetValue(willModifyPanel, out ChartCard chartSetting))
                {
                    return;
                }

                ChartSettingEditFormBase frm = CreateChartSettingEditForm(chartSetting);
                if (frm == null)
                {
                    return;
                }


                // The editor carries the panel it was opened for in UserData and reports its
                // closing through OnChartSettingEditorClosed and FormClosed.
                // _openingChartSettingEditor holds the open form.
                frm.UserData = willModifyPanel;
                frm.CloseHandle = OnChartSettingEditorClosed;

                // 预编辑设置器打开之前，先停止鼠标悬浮事件检测,当重新创建出当前编辑的图表面板控件。

                StopMouseHoverChecking();

                frm.FormClosed += EditorForm_FormClosed;
                _openingChartSettingEditor = frm;
                BeginEditFormula();
                 
                InvalidNeedRenderStringOnDragArea();
                 
                frm.ShowEditor(Program.MainForm.View);
            }
            catch (Exception ex)
            {
                // A failure after BeginEditFormula calls EndEditFormula here, so the editing state
                // begun above does not remain set.
                EndEditFormula();
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPanel = null;
                _mainPanel.ResumeDrawing();
            }
        }
        /// <summary>
        /// Repaints every panel whose card returns a non-null chart name. Panels without a setting
        /// or a name are skipped.
        /// </summary>
        private void InvalidNeedRenderStringOnDragArea()
        {
            // 刷新依赖关系
            foreach (ChartPanelBase chartElementPanel in _chartDic.Keys)
            {
                if (chartElementPanel.ChartSetting != null)
                {
                    var s = chartElementPanel.ChartSetting.GetChartName();
                    if (s != null)
                    {
                        chartElementPanel.Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the targeted chart after the user confirms, but not while IsEditingFormula is
        /// true. The card is removed from _chartDic, from the page, and from _chartDependReferecnes
        /// by its GUID, and the panels that depend on it are refreshed. The panel is then removed
        /// from the main panel and freed.
        /// </summary>
        private void _cmdDelete_Click(object sender, ClickEventArgs e)
        {
            if (_willModifyChartPanel == null)
            {
                return;
            }

            if (IsEditingFormula)
            {
                return;
            }

            DialogResult selOption = MessageBox.Show(MessageBoxIcon.None,
                "确定要删除当前图表吗？", MessageBoxButtons.OKCancel, "消息");
            if (selOption != DialogResult.OK)
            {
                return;
            }

            _mainPanel.SuspendDrawing();
            try
            {
                ChartPanelBase willModifyPanel = _willModifyChartPanel;
                if (_chartDic.TryGetValue(willModifyPanel, out var chartSetting))
                {
                    _chartDic.Remove(willModifyPanel);
                    Chart.RemoveChartCard(_inShowingPage, chartSetting);
                    
                    if (_chartDependReferecnes != null)
                    {
                        // FindIndex returns -1 when the card has no reference entry, which skips
                        // the removal.
                        int findIndex = _chartDependReferecnes.FindIndex(u =>
                            u.CurrentChartGuid == chartSetting.ChartGuid);
                        if (findIndex >= 0 && findIndex < _chartDependReferecnes.Count)
                        {
                            _chartDependReferecnes.RemoveAt(findIndex);
                        }
                            
                        // 刷新受影响的图表面板
                        List<ChartPanelBase> dependPanels =
                            GetDependChartElementPanels(chartSetting);
                        // Every dependent panel is rebuilt from its own setting inside one
                        // SuspendLayout and ResumeLayout pair, so the main panel lays out once
                        // after all the refreshes.
                        if (dependPanels != null && dependPanels.Count > 0)
                        {
                            _mainPanel.SuspendLayout();
                            try
                            {
                                foreach (ChartPanelBase dependPanel in dependPanels)
                                {
                                    RefreshChartPanelControl(dependPanel, dependPanel.ChartSetting, false);
                                }
                            }
                            finally
                            {
                                _mainPanel.ResumeLayout();
                            }
                        }
                    }
                }
               
                // Hover-leave runs before the panel is removed and freed. Removal and freeing
                // happen even when the panel had no card in _chartDic.
                willModifyPanel.OnMouseHoveringLeave();
                _mainPanel.Controls.Remove(willModifyPanel);
                FreeChartPanel(willModifyPanel);

            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _willModifyChartPanel = null;
                _mainPanel.ResumeDrawing();
            }
        }

        #endregion

    }
}
