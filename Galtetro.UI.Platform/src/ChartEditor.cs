/*
 * Builds and runs the chart dashboard editor. The root split container holds a vertical command
 * toolbar on the left. Beside it, a page-tab strip, a title strip and a grid layout panel that
 * hosts chart panels are stacked top to bottom. Toolbar commands and mouse events on these strips
 * lead into editing actions such as insert, refresh, theme, showing or hiding strips, and PDF
 * export, and several handlers do nothing while a chart setting dialog is open. _chartDic links
 * each hosted chart panel to its chart card; refresh, resize, drag-end and export all walk it, and
 * each panel works out its pixel bounds from its card's cell coordinates. Multi-step updates
 * suspend drawing and resume it in finally blocks, so a failure does not leave the panels frozen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;

using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Micoat.Audit;
using C1.Win.C1SplitContainer;
using C1.Win.C1Command;
using Galtetro.UI.Platform.Properties;
using C1.Win.C1Themes;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class ChartEditor : ISetTheme
    {
        /// <summary>
        /// Root split container returned by View; the toolbar panel and the main panel, with its
        /// page strip, title strip and layout panel, are all nested inside it.
        /// </summary>
        private C1SplitContainer _windowContainer;
        private ChartLayoutDesignPanel _mainPanel;
        private C1SplitterPanel _pnlToolbar;
        private C1ToolBar _tbr;
        public C1SplitContainer View
        {
            get
            {
                return _windowContainer;
            }
        }

        private C1Command _showChartPage;
        private C1Command _showChartTitle;
        private C1Command _insertChart;
        private C1Command _setChartStyle;
        private C1CommandLink _setChartStyleLink;
        private C1CommandLink _exportImageLink;

        /// <summary>
        /// Fixed pixel sizes for the toolbar width, page strip height and title strip height;
        /// during PDF export the title strip's current height is also scaled to the export grid.
        /// </summary>
        private int _toolBarPanelWidth = 80;
        private int _chartPagePanelHeight = 60;
        private int _chartTitleHeight = 60;


        /// <summary>
        /// Timer and step values for automatically scrolling the main panel; the drag-end handler
        /// calls StopAutoScroll before it recomputes positions.
        /// </summary>
        private System.Threading.Timer _autoScrollTimer;
        private int _autoScrollDownSpeed = 10;
        private int _autoScrollUpSpeed = 20;
        private int _autoScrollOffset = -2;
        private int _lastScrollDownStopPostion = -1;
        private int _lastScrollUpStopPostion = -1;
        /// <summary>
        /// ExportPDF_Click sets this to false for the whole export and restores it in its finally
        /// block, so it stays false while off-screen render panels are filled.
        /// </summary>
        private bool _isNeedRefreshMainPanelOnRefreshChartPanel = true;

        /// <summary>
        /// When true, _mainPanel_SizeChanged returns at once and the grid cell width is not
        /// recomputed.
        /// </summary>
        protected bool _isSuspendResizeEvent = false;//true临时禁止响应控件尺寸发生变化的Resize事件处理
        /// <summary>
        /// 图表页数据视图模型
        /// </summary>
        public Chart Chart { get; set; }
        /// <summary>
        /// AutoHideOrShowVerticalScrollBar moves this invisible control below the lowest chart
        /// panel, or back to the origin, so the main panel's auto-scroll area follows the chart
        /// content.
        /// </summary>
        protected InvisibleControl _holderPlaceControl;//占位辅助控件
        /// <summary>
        /// While this is non-null, IsEditingFormula is true and the mouse and page-switch handlers
        /// ignore input.
        /// </summary>
        protected ChartSettingEditFormBase _openingChartSettingEditor;//当前打开的图表设置对话框

        //当前被选中的图表控件面板
        protected ChartPanelBase _currentSelectedChartControl = null;
        /// <summary>
        /// 当前鼠标经过的图表控件面板
        /// </summary>
        protected ChartPanelBase _currentMouseHoveringControl = null;

        protected ChartPanelBase _willModifyChartPanel;
        protected ChartPanelBase _willShowContextMenuChartPanel;
        /// <summary>
        /// The drag-end handler compares this with None to tell a border resize apart from a plain
        /// move.
        /// </summary>
        protected ChartPanelBase.BorderDragArea _chartPanelSizeChangeMode;

        protected Point _dragStartLeftTopCornerCellIndex;
        protected Point _dragStartRightBottomCornerCellIndex;
        protected Point _dragStartChartControlPosition;//开始拖动时控件位置
        protected Size _dragStartChartControlSize;//开始拖动时控件尺寸
        protected Point _dragStartCursorPosition;//鼠标开始拖动位置

        protected bool _ctxChartPanelIsInShowing = false;//右键菜单当前是否显示中
        protected ChartPage _inShowingPage;//当前显示的页

        /// <summary>
        /// 当前是否处于图表公式编辑中
        /// </summary>
        public bool IsEditingFormula
        {
            // Only the reference is checked, so the editing state lasts exactly as long as a
            // dialog is stored here.
            get{  return _openingChartSettingEditor != null;  }
        }
        #region 右键菜单

        protected C1ContextMenu _ctxPagePanelEmpty;//图表页按钮面板空白区域右键菜单

        protected C1ContextMenu _ctxPageButtonRightClick;//图表页按钮右键菜单

        protected C1ContextMenu _ctxMainPanelEmpty;//右键菜单：图表控件面板空白区域

        protected C1ContextMenu _ctxTitlePanel;//右键菜单：图表标题区域

        protected C1ContextMenu _ctxChartPanel;
        #endregion

        /// <summary>
        /// 保存上次在图表编辑面板上空白区域点击右键鼠标的面板逻辑位置【用于右键菜单->粘贴功能】
        /// </summary>
        protected Point _ctxMainPanelLastEmptyPopupPosition;

        protected C1Command _cmdLeftMoveChartPage;
        protected C1Command _cmdRightMoveChartPage;

        protected C1CommandLink _lnkLeftMoveChartPage;
        protected C1CommandLink _lnkRightMoveChartPage;

        protected C1CommandMenu _cmdConvertToOtherChart;

        private ChartPagePanelEx _chartPagePanel;//图表页按钮区域Panel
        private ChartTitlePanelEx _chartTitlePanel;
        private Color _tileHotBorderColor;
        /// <summary>
        /// tile按钮鼠标悬浮时边框的颜色
        /// </summary>
        public Color TileHotBorderColor
        {
            get { return _tileHotBorderColor; }
        }
        /// <summary>
        /// Keys are the hosted panels; refresh, grid resizing and PDF export all iterate these
        /// keys, so a panel missing from it is skipped by all of them.
        /// </summary>
        private Dictionary<ChartPanelBase, ChartCard> _chartDic = new Dictionary<ChartPanelBase, ChartCard>();//图表控件和数据文档中图表卡片的对应关系

        private List<ChartDependChartData> _chartDependReferecnes = new List<ChartDependChartData>();//图表被依赖数据

        /// <summary>
        /// Ticks every 100 ms; the constructor only hooks the Tick handler and does not start the
        /// timer.
        /// </summary>
        protected Timer _controlHoveringCheckTimer = new Timer() { Interval = 100 };//检查当前鼠标经过的图表控件的定时器
        protected ChartCard _copyedChartElement;
        /// <summary>
        /// While true, _chartPagePanel_OnPageChanged ignores selection changes on the page strip.
        /// </summary>
        private bool _suspendChartPageChangeEvent = false;//是否禁用图表页切换

        /// <summary>
        /// 图表主题改变前缓存MainPanel上控件面板的状态数据，切换主题结束后恢复缓存数据并做相应的调整
        /// </summary>
        private List<Chart.ChartCardPanelCacheData> _chartPanelCacheDataListOnChangeChartStyle = null;

        private ChartPage _willModifyChartPage;
        public Color GroupTextColor { get; set; }
        /// <summary>
        /// 当前是否具有编辑权限
        /// </summary>
        protected bool IsHasEditPermission
        {
            // Checks run in order: a loaded chart, then the license tier, then write permission on
            // the chart's tree node; the first failure returns false, and the null check keeps
            // Chart.TreeNode from being read when no chart is loaded.
            get
            {
                if (Chart == null)
                {
                    return false;
                }
                //检测套餐等级是否允许编辑
                if (!SoftwareLicenseManager.IsAllowEditChart())
                {
                    return false;
                }
                //检测账户权限是否允许编辑
                if (!(Chart.TreeNode.HasWritePermission()))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Builds the layout before the context menus, then creates the placeholder control, wires
        /// the hover timer and registers with the theme manager so theme changes reach this editor.
        /// </summary>
        public ChartEditor()
        {
            InitLayoutPanel();
            InitContextMenu();

            _holderPlaceControl = new InvisibleControl();

            _controlHoveringCheckTimer.Tick += new EventHandler(_controlHoveringCheckTimer_Tick);
            ThemeManager.GetInstance().Register(this);

        }
        

        /// <summary>
        /// Docks the fixed-width toolbar panel on the left and a main panel beside it; inside, a
        /// nested container stacks the page strip, title strip and layout panel in the order they
        /// are added, and toolbar links appear top to bottom in the order they are added.
        /// </summary>
        private void InitLayoutPanel()
        {
            _windowContainer = new C1SplitContainer() { Dock = DockStyle.Fill };

            _pnlToolbar = new C1SplitterPanel() { Dock = PanelDockStyle.Left, Width = _toolBarPanelWidth, KeepRelativeSize = false, Resizable = false, Collapsible = false, MinWidth = 0 };
            _windowContainer.Panels.Add(_pnlToolbar);

            C1SplitterPanel pnlMain = new C1SplitterPanel() { Dock = PanelDockStyle.Top, KeepRelativeSize = true, Collapsible = false, DoubleBuffered = true, AutoScroll = true, Resizable = false };
            _windowContainer.Panels.Add(pnlMain);



            //上部包含图表页面标题按钮与表格                    
            C1SplitContainer sp1 = new C1SplitContainer() { Dock = DockStyle.Fill, SplitterWidth = 0 };
            // The nested container's SplitterWidth of 0 leaves no gap between the page strip, the
            // title strip and the layout panel.
            pnlMain.Controls.Add(sp1);

            _chartPagePanel = new ChartPagePanelEx() { Dock = PanelDockStyle.Top, Height = _chartPagePanelHeight, Collapsible = false, DoubleBuffered = true, AutoScroll = false, Resizable = false, KeepRelativeSize = false, MinHeight = 0 };
            _chartTitlePanel = new ChartTitlePanelEx() { Dock = PanelDockStyle.Top, Height = _chartTitleHeight, Collapsible = false, DoubleBuffered = true, AutoScroll = false, Resizable = false, KeepRelativeSize = false, MinHeight = 0 };

            // The layout panel scrolls on its own; its scroll extent depends on where the
            // placeholder control sits.
            _mainPanel = new ChartLayoutDesignPanel() { Dock = PanelDockStyle.Top, KeepRelativeSize = true, Collapsible = false, DoubleBuffered = true, AutoScroll = true, Resizable = false };

            sp1.Panels.Add(_chartPagePanel);
            sp1.Panels.Add(_chartTitlePanel);
            sp1.Panels.Add(_mainPanel);



            // Horizontal = false lays the buttons out vertically, each showing text and image.
            _tbr = new C1ToolBar() { Dock = DockStyle.Fill, Horizontal = false, MinButtonSize = 40, ButtonLookVert = ButtonLookFlags.Text | ButtonLookFlags.Image };
            _pnlToolbar.Controls.Add(_tbr);

            _insertChart = new C1Command() { Text = "插入图表", Image = Resources.InsertChart };
            _insertChart.Click += this.InsertChart_Click;
            _tbr.CommandLinks.Add(new C1CommandLink() { Command = _insertChart });

            C1Command _refreshChart = new C1Command() { Text = "刷新看板", Image = Resources.CalculateChart };
            _refreshChart.Click += this.CalculateChart_Click;
            _tbr.CommandLinks.Add(new C1CommandLink() { Command = _refreshChart });

            // With CheckAutoToggle, clicking flips Checked, and ShowChartPage_Click treats Checked
            // as the state the user just asked for.
            _showChartPage = new C1Command() { Text = "显示页签", Image = Resources.chartEdit_ShowPage, CheckAutoToggle = true };
            _showChartPage.Click += this.ShowChartPage_Click;
            // Delimiter = true draws a separator before this link, splitting the toolbar into
            // groups.
            _tbr.CommandLinks.Add(new C1CommandLink() { Command = _showChartPage, Delimiter = true });

            // Toggled the same way as the page command; ShowChartTitle_Click reads the new Checked
            // value.
            _showChartTitle = new C1Command() { Text = "显示标题", Image = Resources.chartEdit_ShowTitle, CheckAutoToggle = true };
            _showChartTitle.Click += this.ShowChartTitle_Click;
            _tbr.CommandLinks.Add(new C1CommandLink() { Command = _showChartTitle });

            _setChartStyle = new C1Command() { Text = "设置主题", Image = Resources.SetChartStyle };
            _setChartStyle.Click += this.SetChartStyle_Click;

            _setChartStyleLink = new C1CommandLink() { Command = _setChartStyle };
            _tbr.CommandLinks.Add(_setChartStyleLink);


            C1Command _exportPdf = new C1Command() { Image = Resources.PdfExport, Text = "导出PDF" };
            _exportPdf.Click += this.ExportPDF_Click;
            _tbr.CommandLinks.Add(new C1CommandLink() { Command = _exportPdf, Delimiter = true });

            // 帮助中心
            C1Command _cmdHelpCenter = new C1Command() { Image = Resources.HelpCenter, Text = "帮助中心", Visible = SoftwareLicenseManager.IsShowHelpDocumentButton() };
            // The help command is created either way, but its visibility depends on the license
            // check.
            _cmdHelpCenter.Click += CmdHelpCenter_Click;
            _tbr.CommandLinks.Add(new C1CommandLink() { Command = _cmdHelpCenter, Delimiter = true });


            //控制滚动条
            _mainPanel.SizeChanged += this._mainPanel_SizeChanged;
            // Mouse and drag events on the layout panel drive context menus and the end-of-drag
            // re-layout.
            _mainPanel.MouseDown += this._mainPanel_MouseDown;
            _mainPanel.MouseUp += this._mainPanel_MouseUp;
            _mainPanel.DragMovingHandle += this._mainPanel_DragMovingHandle;
            _mainPanel.DragEndHandle += this._mainPanel_DragEndHandle;

            _chartPagePanel.MouseDown += _chartPagePanel_MouseDown;
            // These callbacks are assigned with =, so each replaces any callback set before rather
            // than adding to it.
            _chartPagePanel.SelectedValueChangedHandle = this._chartPagePanel_OnPageChanged;
            _chartPagePanel.MouseRightClickButtonEventHandle = this._pageButtonRightClick;
            // Asked before a clicked page button becomes selected; it returns false while a
            // setting dialog is open, so the page stays put.
            _chartPagePanel.AllowChangeSelectedButtonOnClick = this._chartPagePanel_AllowResponsePageButtonClickEvent;

            _chartTitlePanel.MouseDown += this._chartTitlePanel_MouseDown;
            _chartTitlePanel.MouseDoubleClick += this._chartTitlePanel_MouseDoubleClick;
        }

        /// <summary>
        /// Renders every hosted panel again at a fixed export grid of 111 by 60 pixels, keeping the
        /// on-screen spacing, and places each image by its card's cell coordinates. An optional
        /// title bitmap goes on top, and the page is saved as a PDF sized to the grid width and the
        /// lowest occupied row.
        /// </summary>
        private void ExportPDF_Click(object sender, ClickEventArgs e)
        {
            this._isNeedRefreshMainPanelOnRefreshChartPanel = false;
            try
            {
                // An empty page returns before the dialog; the finally block still restores the
                // refresh flag.
                if (_inShowingPage == null || _inShowingPage.CardList.Count == 0)
                {
                    MessageBox.Show(MessageBoxIcon.None, "当前页面上没有任何内容!", MessageBoxButtons.OK);
                    return;
                }
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "PDF 文件|*.pdf";
                dlg.DefaultExt = "pdf";
                // The default file name is the page name, or the chart's tree node name when the
                // page has no name.
                dlg.FileName = (string.IsNullOrEmpty(_inShowingPage.PageName) ? Chart.TreeNode.Name : _inShowingPage.PageName) + ".pdf";
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string file = dlg.FileName;
                ChartExporter_Pdf exporter = new ChartExporter_Pdf();
                exporter.GridCellWidth = 111;
                exporter.GridCellHeight = 60;
                exporter.GridHorizontalSpace = this._mainPanel.GridHorizontalSpace;
                exporter.GridVerticalSpace = this._mainPanel.GridVerticalSpace;

                int titleHeight = 0;
                if (_inShowingPage.ShowTitle)//转换显示标题高度H
                {
                    // Scales the on-screen title height to the export grid; for example, an
                    // on-screen cell height of 80 with spacing 10 gives a factor of
                    // (60+10)/(80+10), so a 60-pixel title becomes 46.
                    float adjustFactor = ((exporter.GridCellHeight + exporter.GridVerticalSpace) * 1f) / ((_mainPanel.GridCellHeight + _mainPanel.GridVerticalSpace));//调整因子 
                    titleHeight = (int)(this._chartTitlePanel.Height * adjustFactor);
                }
               
                int maxBlockX = 0;//记录当前页的最大块X位置
                int maxBlockY = 0;//记录当前页的最大块Y位置
                List<ChartPanelBase> allPanels = _chartDic.Keys.ToList();
                // Sorting by ZOrder makes panels with a larger ZOrder get added to the exporter
                // later.
                allPanels.Sort((ChartPanelBase left, ChartPanelBase right) =>
                {
                    return left.ChartSetting.ZOrder.CompareTo(right.ChartSetting.ZOrder);
                });
                int offsetX = 0;
                for (int i = 0; i < allPanels.Count; i++)
                {
                    ChartPanelBase panel = allPanels[i];
                    ChartCard chartSetting = _chartDic[panel];
                    // Works on a clone of the card so that filling the off-screen render panel
                    // cannot change the live card.
                    ChartCard newChartSetting = chartSetting.Clone();
                    ChartPanelBase renderPanel = CreateChartRenderPanel(newChartSetting.ChartCardType);
                    int widthPixel = 0;//panel控件宽度
                    int heightPixel = 0;//panel控件高度
                    if (newChartSetting.Width > 1)
                    {
                        // Span in pixels is (cells-1)*(cell+spacing)+cell; for example, 3 cells
                        // with spacing 10 gives 2*121+111 = 353.
                        widthPixel = ((newChartSetting.Width - 1) * (exporter.GridCellWidth + exporter.GridHorizontalSpace) + exporter.GridCellWidth);
                    }
                    else
                    {
                        // A width of 1 gives 111 and a width of 0 gives 0, and the check below
                        // skips any panel with a zero span.
                        widthPixel = (newChartSetting.Width * exporter.GridCellWidth);
                    }
                    if (newChartSetting.Height > 1)
                    {
                        heightPixel = ((newChartSetting.Height - 1) * (exporter.GridCellHeight + exporter.GridVerticalSpace) + exporter.GridCellHeight);
                    }
                    else
                    {
                        heightPixel = (newChartSetting.Height * exporter.GridCellHeight);
                    }
                    if (widthPixel > 0 && heightPixel > 0)
                    {
                        // Adds the live panel's outside border space on both sides so the render
                        // panel keeps the same frame as on screen.
                        widthPixel = widthPixel + panel.BorderOutSideSpace * 2;//增加边缘和边框占用的宽度
                        heightPixel = heightPixel + panel.BorderOutSideSpace * 2;//增加边缘和边框占用的高度
                        renderPanel.Width = widthPixel;
                        renderPanel.Height = heightPixel;

                        maxBlockX = Math.Max(maxBlockX, newChartSetting.LocationX + newChartSetting.Width - 1);
                        maxBlockY = Math.Max(maxBlockY, newChartSetting.LocationY + newChartSetting.Height - 1);

                        RefreshChartPanelContent(renderPanel, newChartSetting);
                        // Copies the live panel's selection and scroll into the render panel so
                        // the export shows what the user currently sees.
                        object selectedValue = panel.GetSelectedValue();
                        renderPanel.SetSelectedValue(selectedValue);
                        renderPanel.ScrollSelectedValueToView();

                        int panelRenderX = 0;//panel渲染到文档的X坐标
                        int panelRenderY = 0;//panel渲染到文档的Y坐标
                        if (newChartSetting.LocationX > 0)
                        {
                            // X pitch is cell plus horizontal spacing; for example, LocationX 2
                            // with spacing 10 gives 2*121 = 242.
                            panelRenderX = ((newChartSetting.LocationX - offsetX) * (exporter.GridCellWidth + exporter.GridHorizontalSpace));
                        }
                        if (newChartSetting.LocationY > 0)
                        {
                            panelRenderY = (newChartSetting.LocationY * (exporter.GridCellHeight + exporter.GridVerticalSpace));

                        }
                        // Every panel is pushed down by the scaled title height so the title
                        // bitmap added at y 0 sits above the charts.
                        panelRenderY += titleHeight;
                        exporter.AddImage(panelRenderX, panelRenderY, renderPanel.ExportImage_AsPDFSubImage());
                    }
                }          
                float docWidth = 0f;
                float docHeight = 0f;
                {//计算横向宽度，多余的全部隐藏                  
                    // Width covers exactly the layout panel's column count, and content beyond it
                    // is cut off; for example, 12 columns with spacing 10 gives 12*121-10 = 1442.
                    docWidth = (_mainPanel.GridCellHorizontalCount * (exporter.GridCellWidth + exporter.GridHorizontalSpace)) - exporter.GridHorizontalSpace;
                }

                {//计算需要画看竖向高度，多余的全部隐藏                      
                    // maxBlockY is the last occupied row index; for example, 4 with spacing 10
                    // gives 4*70+60 = 340 before the title height is added.
                    if (maxBlockY >= 1)
                    {
                        docHeight = (maxBlockY * (exporter.GridCellHeight + exporter.GridVerticalSpace)) + exporter.GridCellHeight;
                    }
                    else 
                    {
                        docHeight = exporter.GridCellHeight;//仅保留一行高度
                    }
                    docHeight += titleHeight;
                }
                exporter.BackgroundColor = _mainPanel.BackColor;
                // Builds a throwaway title panel that copies the live strip's font size, text,
                // colors and alignment, draws it into a bitmap of the document width and the
                // scaled title height, and places it at the origin.
                if (_inShowingPage.ShowTitle)
                {
                    int width = (int)docWidth;
                    int height = titleHeight;                    
                    //先创建位图对应的panel控件
                    C1SplitContainer container = new C1SplitContainer();
                    container.Width = width;
                    container.Height = height;
                    var sub = new ChartTitlePanelEx() { Dock = PanelDockStyle.Top, KeepRelativeSize = false, };
                    sub.FontSize = _chartTitlePanel.FontSize;
                    sub.TitleText = _chartTitlePanel.TitleText;
                    sub.BackColor = _chartTitlePanel.BackColor;
                    sub.ForeColor = _chartTitlePanel.ForeColor;
                    sub.TextHAlignment = _chartTitlePanel.TextHAlignment;
                    container.Panels.Add(sub);

                    sub.Left = 0;
                    sub.Top = 0;
                    sub.Width = width;

                    sub.Height = height;
                    Bitmap bm = new Bitmap(width, height);
                    sub.DrawToBitmap(bm, new Rectangle(0, 0, width, height));
                    exporter.AddImage(0, 0, bm);
                }

                // The document size computed above sets the page size; the panel images are
                // positioned inside it.
                exporter.GeneratePdf(docWidth, docHeight, file);
                MessageBox.Show(MessageBoxIcon.None, "文件导出成功!", MessageBoxButtons.OK);
                
            }
            catch (Exception ex)
            {
                // Any failure while rendering or writing is logged and shown to the user with the
                // exception message.
                LogWriter.Log(ex, "导出图表PDF失败!");
                MessageBox.Show(MessageBoxIcon.Error, "导出PDF文件失败：" + Environment.NewLine + ex.Message, MessageBoxButtons.OK, "错误");
            }
            finally
            {
                // Restores the refresh flag on every path: success, cancel, empty page or error.
                this._isNeedRefreshMainPanelOnRefreshChartPanel = true;
            }
        }

        private void CmdHelpCenter_Click(object sender, ClickEventArgs e)
        {
            Program.MainForm.ShowHelpSidebar();   
        }

        /// <summary>
        /// Recomputes the dependent tables first so the panels read fresh data, then fills each
        /// panel in _chartDic again with drawing and layout suspended; an exception ends the loop,
        /// so later panels keep their old content.
        /// </summary>
        private void CalculateChart_Click(object sender, ClickEventArgs e)
        {
            this.CalculateChartDependTables();
            this._mainPanel.SuspendDrawing();
            this._mainPanel.SuspendLayout();
            try
            {
                //重新读取各个图表面板数据
                foreach (var panel in _chartDic.Keys)
                {
                    this.RefreshChartPanelContent(panel, panel.ChartSetting);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                // ResumeLayout has its own try so that ResumeDrawing still runs even if layout
                // fails.
                try
                {
                    _mainPanel.ResumeLayout();
                }
                catch
                {
                }
                this._mainPanel.ResumeDrawing();
            }
        }

        void SetChartStyle_Click(object sender, ClickEventArgs e)
        {
            this.SetChartStyle();
        }

        /// <summary>
        /// Shows or hides the title strip to match the command's new checked state.
        /// </summary>
        void ShowChartTitle_Click(object sender, ClickEventArgs e)
        {
            if (_showChartTitle.Checked)
            {
                ShowChartTitle();
            }
            else
            {
                HideChartTitle();
            }
        }

        /// <summary>
        /// Shows or hides the page strip to match the command's new checked state.
        /// </summary>
        void ShowChartPage_Click(object sender, ClickEventArgs e)
        {
            if (_showChartPage.Checked)
            {
                ShowChartPage();
            }
            else
            {
                HideChartPage();
            }
        }

        void InsertChart_Click(object sender, ClickEventArgs e)
        {
            this.InsertChart();
        }

        /// <summary>
        /// Only a left double-click opens title editing, and never while a setting dialog is open.
        /// </summary>
        void _chartTitlePanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (IsEditingFormula)//正在修改图表属性时，禁止操作
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                this.ModifyChartTitle();
            }
        }

        /// <summary>
        /// A right click opens the title strip menu only for users who may edit; other buttons are
        /// ignored.
        /// </summary>
        void _chartTitlePanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (IsEditingFormula)//正在修改图表属性时，禁止操作
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                if (!IsHasEditPermission)
                {
                    return;
                }
                _ctxTitlePanel.ShowContextMenu(_chartTitlePanel, e.Location);
            }


        }

        /// <summary>
        /// Right-clicking a page button first switches to that page, even without edit permission,
        /// and keeps the page in _willModifyChartPage for the menu commands; the menu is shown only
        /// if editing is allowed.
        /// </summary>
        void _pageButtonRightClick(RoundButton_TransparentBackground btn, MouseEventArgs mevent)
        {
            if (IsEditingFormula)//正在修改图表属性时，禁止操作
            {
                return;
            }
            _willModifyChartPage = btn.UserData as ChartPage;
            if (_willModifyChartPage == null)
            {
                return;
            }
            // All four areas stop drawing during the switch and resume in reverse order, so the
            // switch appears at once.
            _mainPanel.SuspendDrawing();
            _chartPagePanel.SuspendDrawing();
            _chartTitlePanel.SuspendDrawing();
            _pnlToolbar.SuspendDrawing();
            try
            {
                SwitchToChartPage(_willModifyChartPage);
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _pnlToolbar.ResumeDrawing();
                _chartTitlePanel.ResumeDrawing();
                _chartPagePanel.ResumeDrawing();
                _mainPanel.ResumeDrawing();
            }
            if (IsHasEditPermission)
            {
                _ctxPageButtonRightClick.ShowContextMenu(btn, mevent.Location);
            }
            

        }


        /// <summary>
        /// A right click on the empty part of the page strip shows its menu only when editing is
        /// allowed.
        /// </summary>
        void _chartPagePanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (IsEditingFormula)//正在修改图表属性时，禁止操作
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                if (!IsHasEditPermission)
                {
                    return;
                }
                _ctxPagePanelEmpty.ShowContextMenu(_chartPagePanel, e.Location);
            }
        }   

        /// <summary>
        /// 是否允许响应图表页按钮的点击切换
        /// </summary>  
        bool _chartPagePanel_AllowResponsePageButtonClickEvent()
        {
            if (IsEditingFormula)//正在修改图表属性时，禁止操作
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 当前图表页改变
        /// </summary>  
        void _chartPagePanel_OnPageChanged() 
        {
            if (IsEditingFormula)//正在修改图表属性时，禁止操作
            {
                return;
            }
            if (_suspendChartPageChangeEvent)
            {
                return;
            }
            var selButton = _chartPagePanel.SelectedButton;
            if (selButton == null)
            {
                return;
            }
            ChartPage newSelectedPage = selButton.UserData as ChartPage;
            if (newSelectedPage == null)
            {
                return;
            }
            if (_inShowingPage == newSelectedPage)//如果新选中的图表页就是当前显示的图表页，则直接退出
            {
                return;
            }
            _chartPagePanel.SuspendDrawing();
            _chartTitlePanel.SuspendDrawing();
            _mainPanel.SuspendDrawing();
            _pnlToolbar.SuspendDrawing();
            try
            {
                SaveChartPageCachedata(_inShowingPage);
                SwitchToChartPage(newSelectedPage);
                PopulateChartTitlePanel(_inShowingPage, true);
                // In full screen the toolbar is hidden again after the switch, so it stays out of
                // view on the new page.
                if (Program.MainForm.IsInFullScreen)
                {
                    HideControl_ToolBar();
                }

            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                _pnlToolbar.ResumeDrawing();
                _mainPanel.ResumeDrawing();
                _chartTitlePanel.ResumeDrawing();
                _chartPagePanel.ResumeDrawing();
            }
        }
        
        /// <summary>
        /// Every resize of the layout panel recomputes the grid cell width unless resize handling
        /// is suspended.
        /// </summary>
        void _mainPanel_SizeChanged(object sender, EventArgs e)
        {
            if (_isSuspendResizeEvent)
            {
                return;
            }
            this.AutoAdjustMainPanelGridCellSize();
        }
        
        /// <summary>
        /// 根据控制面板的宽度和单元格数量及控件相对单元格的逻辑坐标位置自动调整每个图表控件Panel自身和父控件的尺寸和位置
        /// </summary>
        protected void AutoAdjustMainPanelGridCellSize(bool isEndOnGridWidthNotChanged = false)
        {
            Size mainPanelSize = _mainPanel.Size;
            //计算时需要减去垂直滚动条占用的宽度
            if (_mainPanel.VerticalScroll.Visible) 
            {
                mainPanelSize.Width = mainPanelSize.Width - SystemInformation.VerticalScrollBarWidth;
            }
            //计算自动调整后的单元格尺寸宽度
            int targetCellWidth = (mainPanelSize.Width - _mainPanel.GridHorizontalSpace) / _mainPanel.GridCellHorizontalCount;
            //计算表格整体宽度多余出来的部分
            int extraWidth = mainPanelSize.Width - _mainPanel.GridHorizontalSpace - (targetCellWidth * _mainPanel.GridCellHorizontalCount);
            int pendingWidth = 0;
            if (extraWidth > 0)
            {
                pendingWidth = extraWidth / 2;
            }
            _mainPanel.LeftAndRightEdgePadding = _mainPanel.GridHorizontalSpace + pendingWidth;
            int targetGridWidth = targetCellWidth - _mainPanel.GridHorizontalSpace;
            // The cell width never drops below 50, so on a very narrow panel the grid no longer
            // fits the visible width.
            targetGridWidth = Math.Max(50, targetGridWidth);//目标网格宽度不能小于50
            // With the flag set and the width unchanged, it returns before resetting the cell
            // height and moving the panels.
            if (isEndOnGridWidthNotChanged && (_mainPanel.GridCellWidth == targetGridWidth))
            {
                return;
            }
            _mainPanel.GridCellWidth = targetGridWidth;
            // The cell height always goes back to the fixed default; only the width follows the
            // panel size.
            this._mainPanel.GridCellHeight = ChartLayoutDesignPanel.GridCellDefaultHeight;
            _mainPanel.SuspendLayout();
            try
            {
                //应用到各个控件
                foreach (var panel in this._chartDic.Keys)
                {
                    // Each panel gets its bounds from its card's cell coordinates and the current
                    // scroll offset, so a scrolled view stays aligned.
                    panel.ReCalculatePostionAndSize(_mainPanel.AutoScrollPosition, panel.ChartSetting);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _mainPanel.ResumeLayout(true);
            }
        }

        protected void AutoHideOrShowVerticalScrollBar()
        {
            //检测内部的滚动条是否需要隐藏
            int panelBottomEdge = this.GetChartControlBottomEdgeMaxValue();
            // Compares the lowest chart edge with the visible height to decide where the
            // placeholder goes.
            Point holderControlPosition = this.GetMainPanelControlLogicalPosition(_holderPlaceControl);
            if (panelBottomEdge <= _mainPanel.ClientSize.Height)
            {
                Point targetControlLocation = new Point(0, 0);
                if (holderControlPosition != targetControlLocation)
                {
                    // Everything fits, so the placeholder goes to the origin and adds no extra
                    // scroll extent.
                    SetMainPanelControlLogicalPosition(_holderPlaceControl, targetControlLocation);
                }
            }
            else
            {
                // Places the placeholder one vertical spacing below the lowest chart so the scroll
                // range reaches past the last chart; it moves only when the target differs, which
                // avoids needless layout passes.
                Point targetControlLocation = new Point(0, panelBottomEdge + _mainPanel.GridVerticalSpace);
                if (holderControlPosition != targetControlLocation)
                {
                    this.SetMainPanelControlLogicalPosition(_holderPlaceControl, targetControlLocation);
                }
            }
        }

        /// <summary>
        /// 移动或调整面板上的图表控件完成，重新计算控件的位置和尺寸并刷新面板
        /// </summary>
        void _mainPanel_DragEndHandle(object sender, Control dragTarget, MouseEventArgs args)
        {
            _mainPanel.SuspendDrawing();
            _mainPanel.SuspendLayout();
            try
            {
                StopAutoScroll();
                ChartPanelBase needRepopulatePanel = null;
                ChartPanelBase panel = dragTarget as ChartPanelBase;
                if (panel != null)
                {
                    panel.IsInDraging = false;
                    panel.ReCalculatePostionAndSize(_mainPanel.AutoScrollPosition, panel.ChartSetting);
                    // Only a border resize, not a plain move, marks photo and photo-wall panels to
                    // be filled again.
                    if (_chartPanelSizeChangeMode != ChartPanelBase.BorderDragArea.None)
                    {
                        ChartCardType cardType = panel.ChartSetting.ChartCardType;
                        if (cardType == ChartCardType.Photo || cardType == ChartCardType.PhotoWall)
                        {
                            needRepopulatePanel = panel;
                        }
                    }

                }
                this.AutoHideOrShowVerticalScrollBar();

                //界面调整良好后缩放MainPanel的单元格尺寸
                //应用最终调整计算各个控件的尺寸和位置
                this.AutoAdjustMainPanelGridCellSize(true);
                //窗格调整后刷新照片对象，通过窗格缩放大小适配调整照片大小       
                if (needRepopulatePanel != null)
                {
                    // Runs after the grid adjustment so the photo is scaled to the panel's final
                    // size.
                    needRepopulatePanel.Populdate(needRepopulatePanel.ChartSetting);
                    needRepopulatePanel.Invalidate();
                }
                _mainPanel.Cursor = Cursors.Default;
                // Grid lines are hidden and the cursor is reset once the drag is over.
                _mainPanel.ShowGridLine = false;
                _mainPanel.Invalidate();
            }
            catch (Exception)
            {
            }
            finally
            {
                _mainPanel.ResumeLayout(true);
                _mainPanel.ResumeDrawing();
            }
        }
    }
}
