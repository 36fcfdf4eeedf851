/*
 * Provides a base dialog for editing chart parameters, with a preview chart in the left panel and
 * input controls in a scrollable right panel. Subclasses build controls through the CreateControl_
 * factory methods and describe where they go by returning a RightPanelLayoutSetting from
 * OnGenerateRightPanelLayout. OnInitFormControl runs PopulateLeftPanel, then PopulateRightPanel,
 * then DoLayout. DoLayout walks each layout table row by row, adds its controls to pnlInputControl
 * and stacks the rows downward. The form is shown modelessly, and its DialogResult is reported
 * through the CloseHandle callback when it closes. OK and Preview call overridable hooks, while
 * Cancel sets Cancel and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;
using C1.Win.C1SplitContainer;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表参数编辑窗体的统一基类
    /// </summary>
    public abstract class ChartSettingEditFormBase : C1.Win.C1Ribbon.C1RibbonForm
    {
        /// <summary>
        /// 右侧参数布局的设置
        /// </summary>
        public class RightPanelLayoutSetting
        {
            /// <summary>
            /// 定义右侧的各个元素的分布情况
            /// </summary>
            private List<LayoutTable> _tableList = new List<LayoutTable>();
            /// <summary>
            /// 右侧的布局表的列表
            /// </summary>
            public List<LayoutTable> LayoutTableList { get { return _tableList; } }

            /// <summary>
            /// 定义布局表格
            /// </summary>
            public LayoutTable CreateLayoutTable(int rowsCount, int colsCount)
            {
                // The table is only created here, not registered; DoLayout ignores it until it is
                // passed to AddLayoutTable.
                var result = new LayoutTable(rowsCount, colsCount);
                return result;
            }

            /// <summary>
            /// 加入一个定义好的布局表
            /// </summary>
            public void AddLayoutTable(LayoutTable target)
            {
                // Nothing stops duplicates: a table added twice is walked twice by DoLayout, so
                // its rows take up height twice and its controls end at the second position.
                LayoutTableList.Add(target);
            }

            /// <summary>
            /// 加入一个布局表格
            /// </summary>
            public LayoutTable AddLayoutTable(int rowsCount, int colsCount)
            {
                // Creates and registers the table in one step; the returned table lets the caller
                // set row heights, column widths and cell controls.
                var result = new LayoutTable(rowsCount, colsCount);
                LayoutTableList.Add(result);
                return result;
            }

            public class LayoutRow
            {
                /// <summary>
                /// Defaults to 0, and DoLayout moves down by exactly this amount, so a row whose
                /// height is never set overlaps the row after it.
                /// </summary>
                public int Height;
                public readonly int Index;
                public bool Visible = true;

                public LayoutRow(int index)
                {
                    // The index matches the row's position in its table's row list when it is
                    // created.
                    this.Index = index;
                }
            }

            public class LayoutColumn
            {
                /// <summary>
                /// Defaults to 0; DoLayout moves right by this width after each column, whether or
                /// not the cell is empty.
                /// </summary>
                public int Width;
                public readonly int Index;

                public LayoutColumn(int index)
                {
                    this.Index = index;
                }
            }
            public class LayoutTableCell
            {
                public readonly LayoutRow Row;
                public readonly LayoutColumn Column;
                public readonly LayoutTable Table;
                /// <summary>
                /// A cell can hold several controls, and each one is offset separately from the
                /// cell's top-left corner.
                /// </summary>
                public readonly List<LayoutControlSetting> ControlList = new List<LayoutControlSetting>();
                public LayoutTableCell(LayoutTable table, LayoutRow row, LayoutColumn col)
                {
                    this.Row = row;
                    this.Column = col;
                    this.Table = table;
                }

                /// <summary>
                /// x and y are offsets from the cell origin that DoLayout computes, not panel
                /// coordinates; with left pad 0 and column 0 width 20, a control added to column 1
                /// with x=5 lands at X=25.
                /// </summary>
                public LayoutControlSetting AddControl(System.Windows.Forms.Control target, int x, int y)
                {
                    LayoutControlSetting newItem = new LayoutControlSetting();
                    newItem.Target = target;
                    newItem.LocationX = x;
                    newItem.LocationY = y;
                    ControlList.Add(newItem);
                    return newItem;
                }
            }

            public class LayoutControlSetting
            {
                public Control Target;
                public int LocationX;
                public int LocationY;
                public bool Visible = true;
                public LayoutControlSetting()
                {
                }
            }

            /// <summary>
            /// Stores cells in one flat list in row-major order. The column count is fixed at
            /// construction, while rows can be appended with AddRow.
            /// </summary>
            public class LayoutTable
            {
                private List<LayoutRow> _rowsList = new List<LayoutRow>();
                private List<LayoutColumn> _colsList;
                private List<LayoutTableCell> _cellList = new List<LayoutTableCell>();
                /// <summary>
                /// When true, DoLayout positions only row 0 and takes the controls of every later
                /// row out of the input panel.
                /// </summary>
                public bool Collapse = false; //是否为折叠显示
                public List<LayoutColumn> Columns { get { return _colsList; } }
                public List<LayoutRow> Rows { get { return _rowsList; } }
                public int RowCount { get { return _rowsList.Count; } }
                public int ColCount { get { return _colsList.Count; } }

                /// <summary>
                /// 只定义列的个数,然后再通过方法逐行加入.
                /// </summary>
                /// <param name="colCount"></param>
                public LayoutTable(int colCount)
                {
                    // In this constructor the row and cell lists start empty, so cells exist only
                    // for rows added later through AddRow.
                    _colsList = new List<LayoutColumn>(colCount);
                    for (int i = 0; i < colCount; i++)
                    {
                        _colsList.Add(new LayoutColumn(i));
                    }
                }

                /// <summary>
                /// 创建一个指定行数,列数的表格
                /// </summary>
                /// <param name="rowCount"></param>
                /// <param name="colCount"></param>
                public LayoutTable(int rowCount, int colCount)
                {
                    // Columns are created first, so every new cell can refer to its LayoutColumn
                    // object.
                    _colsList = new List<LayoutColumn>(colCount);
                    for (int i = 0; i < colCount; i++)
                    {
                        _colsList.Add(new LayoutColumn(i));
                    }
                    for (int i = 0; i < rowCount; i++)
                    {
                        _rowsList.Add(new LayoutRow(i));
                    }
                    // Cells are added with rows as the outer loop and columns as the inner loop,
                    // which is the order GetCell's index formula depends on.
                    for (int i = 0; i < rowCount; i++)
                    {
                        for (int k = 0; k < colCount; k++)
                        {
                            _cellList.Add(new LayoutTableCell(this, _rowsList[i], _colsList[k]));
                        }
                    }
                }

                /// <summary>
                /// 添加一行
                /// </summary>
                /// <returns></returns>
                public LayoutRow AddRow()
                {
                    // Taking the current count as the index keeps row indexes contiguous, and
                    // adding one cell per column in column order keeps the list row-major.
                    LayoutRow newRow = new LayoutRow(_rowsList.Count);
                    _rowsList.Add(newRow);
                    for (int i = 0; i < _colsList.Count; i++)
                    {
                        LayoutTableCell newCell = new LayoutTableCell(this, newRow, _colsList[i]);
                        _cellList.Add(newCell);
                    }
                    return newRow;
                }

                public LayoutTableCell GetCell(int rowIndex, int colIndex)
                {
                    // The index is row × ColCount + column; with 3 columns, cell (2,1) is at 2×3+1
                    // = 7. An index past the end of the list makes the List indexer throw
                    // ArgumentOutOfRangeException.
                    return _cellList[rowIndex * _colsList.Count + colIndex];
                }
            }
        }


        /// <summary>
        /// Stays null until PopulateRightPanel assigns it; until then DoLayout returns without
        /// doing anything.
        /// </summary>
        protected RightPanelLayoutSetting _layoutSetting;

        /// <summary>
        /// These default heights are for subclasses to put into LayoutRow.Height; DoLayout reads
        /// only the heights stored on the rows.
        /// </summary>
        protected int LayoutTableTitleRowDefaultHeight = 30;
        protected int LayoutTableDataRowDefaultHeight = 25;

        /// <summary>
        /// 列表底部放置的空白面板的高度
        /// </summary>
        private int _rightPanelBottomPadding = 0;

        /// <summary>
        /// 列表顶部放置的空白面板的高度
        /// </summary>
        private int _rightPanelTopPadding = 35; //默认已经加了标题行

        /// <summary>
        /// A 1×1 placeholder that DoLayout places below the last row, so the auto-scrolling input
        /// panel scrolls far enough to show the bottom padding.
        /// </summary>
        private C1.Win.C1Input.C1Label _holderLabel;

        /// <summary>
        /// Called from FormClosed with this form and its DialogResult, because ShowEditor shows the
        /// form modelessly and cannot return a result.
        /// </summary>
        public Action<ChartSettingEditFormBase, DialogResult> CloseHandle;
        public object UserData;

        private System.ComponentModel.IContainer components = null;
        private C1SplitContainer ctnAll;
        protected C1SplitterPanel pnlTop;
        protected C1SplitterPanel pnlButton;
        private C1.Win.C1Input.C1Button btnOK;
        private C1.Win.C1Input.C1Button btnCancel;
        private C1.Win.C1Input.C1Button btnPreview;
        protected C1SplitContainer ctnViewPanel;
        protected C1SplitterPanel pnlPreviewPanel;
        protected C1SplitterPanel pnlInputControl;

        public ChartSettingEditFormBase()
        {
            // Double buffering is turned on before the child controls are built; the FormClosed
            // hook connects closing to CloseHandle.
            this.DoubleBuffered = true;
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.FormClosed += ChartSettingEditFormBase_FormClosed;
        }

        public virtual void ShowEditor(IWin32Window owner)
        {
            // Show returns at once, so callers must receive the outcome through CloseHandle.
            this.Show(owner);
        }


        /// <summary>
        /// 当编辑窗体关闭时调用,并把编辑结果通过回调方法发送调用者
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartSettingEditFormBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Reports whatever DialogResult holds when the form closes, so any path that closes
            // the form should set it first.
            if (CloseHandle != null)
                CloseHandle(this, this.DialogResult);
        }

        /// <summary>
        /// 归还编辑窗口中的状态,以便把图形控件放到其他窗口上显示
        /// </summary>
        public virtual void FreeChartPanelControl(Action<ChartPanelBase> freeCallback)
        {
        }

        /// <summary>
        /// 加载并配置编辑器窗口中的控件
        /// </summary>
        protected virtual void OnInitFormControl()
        {
            //调用这2个基础办法生成界面上的控件,然后调用DoLayout方法整体逐项整理一次.
            PopulateLeftPanel();
            // The left panel is filled first. DoLayout must run after PopulateRightPanel because
            // it returns early while _layoutSetting is null.
            PopulateRightPanel();
            DoLayout();
        }

        protected virtual void PopulateRightPanel()
        {
            // Each call replaces the current layout model with a new one from the override.
            _layoutSetting = OnGenerateRightPanelLayout();
        }

        //需要集体生产左侧面板上的预览控件
        protected virtual void PopulateLeftPanel()
        {
            OnInitPreviewControl();
        }

        /// <summary>
        /// 构造LeftPanel上的预览控件.
        /// </summary>
        protected virtual void OnInitPreviewControl()
        {
        }

        protected virtual RightPanelLayoutSetting OnGenerateRightPanelLayout()
        {
            // The default layout is empty, so DoLayout places no controls and only handles the
            // bottom placeholder.
            return new RightPanelLayoutSetting();
        }

        /// <summary>
        /// The default arguments differ from the field initialisers: calling this with no arguments
        /// raises the bottom padding from 0 to 10, which makes DoLayout add the placeholder label.
        /// </summary>
        protected void SetRightPanelPadding(int topPadding = 35, int bottomPadding = 10)
        {
            _rightPanelTopPadding = topPadding;
            _rightPanelBottomPadding = bottomPadding;
        }

        protected virtual int GetLayoutTableLeftPad()
        {
            return 0;
        }

        /// <summary>
        /// These default column widths are offered to subclasses for LayoutColumn.Width; DoLayout
        /// uses only the width stored on each column.
        /// </summary>
        protected virtual int GetLayoutTableFirstColumDefaultWidth()
        {
            return 20;
        }

        protected virtual int GetLayoutTableSecondColumDefaultWidth()
        {
            //用于布置标准输入框的情况,可以根据编辑栏的位置布局在右侧
            return 100;
        }

        protected virtual int GetLayoutTableThreeColumnDefaultWidth()
        {
            return 310; //特别大,用于布置可能非常长的label之类的
        }

        /// <summary>
        /// 创建一个章节表头的说明,建议使用比普通字号大一挡的字体
        /// </summary>
        /// <returns></returns>
        protected virtual C1.Win.C1Input.C1Label CreateControl_LayoutTableTitle(string title)
        {
            C1.Win.C1Input.C1Label result = new C1.Win.C1Input.C1Label();
            result.Value = title;
            result.Font = LayoutTableTitleFont;
            return result;
        }

        /// <summary>
        /// The fonts are static, so every editor form shares the same Font objects.
        /// </summary>
        protected static readonly Font LayoutTableTitleFont = new Font(new FontFamily("微软雅黑"), 10, FontStyle.Bold);
        protected static readonly Font GroupBarTextFont = new Font("微软雅黑", 10, FontStyle.Bold);

        protected virtual C1.Win.C1Input.C1Label CreateControl_Label(string initValue, int width = 45, int height = 15)
        {
            C1.Win.C1Input.C1Label result = new C1.Win.C1Input.C1Label();
            result.Value = initValue;
            // AutoSize is turned off so the given width and height take effect and the label
            // cannot resize itself to its text.
            result.AutoSize = false;
            result.Width = width;
            result.Height = height;
            result.TextAlign = ContentAlignment.MiddleLeft;
            return result;
        }

        protected virtual C1.Win.C1Input.C1TextBox CreateControl_StringInput(string initValue, int width = 30, int height = 15)
        {
            C1.Win.C1Input.C1TextBox result = new C1.Win.C1Input.C1TextBox();
            result.Value = initValue;
            result.Width = width;
            result.Height = height;
            return result;
        }

        protected virtual C1.Win.C1Input.C1TextBox CreateControl_NumberInput(string initValue, int width = 30, int height = 15)
        {
            C1.Win.C1Input.C1TextBox result = new C1.Win.C1Input.C1TextBox();
            // NumericInput is set before Value, and the initial number is passed in as a string.
            result.NumericInput = true;
            result.Value = initValue;
            result.Width = width;
            result.Height = height;
            return result;
        }

        protected virtual System.Windows.Forms.GroupBox CreateControl_GroupBox(string title, int width, int height)
        {
            System.Windows.Forms.GroupBox result = new GroupBox();
            result.Width = width;
            result.Height = height;
            result.Text = title;
            return result;
        }

        protected virtual C1.Win.C1Input.C1ComboBox CreateControl_Combox(int width = 45, int height = 15)
        {
            // Built as NoSelectC1ComboBox; the casts reach members declared on its C1 base types.
            // DropDownList style limits input to picking from the list.
            C1.Win.C1Input.C1ComboBox result = new NoSelectC1ComboBox();
            ((C1.Win.C1Input.C1TextBox)result).AutoSize = false;
            ((C1.Win.C1Input.C1TextBox)result).Width = width;
            ((C1.Win.C1Input.C1TextBox)result).Height = height;
            ((C1.Win.C1Input.C1TextBox)result).VerticalAlign = C1.Win.C1Input.VerticalAlignEnum.Center;
            ((C1.Win.C1Input.C1DropDownControl)result).DropDownStyle = C1.Win.C1Input.DropDownStyle.DropDownList;
            result.HideSelection = true;
            return result;
        }

        /// <summary>
        /// 创建一个复选框
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        protected virtual C1.Win.C1Input.C1CheckBox CreateControl_CheckBox(int width = 45, int height = 15)
        {
            C1.Win.C1Input.C1CheckBox result = new C1.Win.C1Input.C1CheckBox();
            result.AutoSize = false;
            result.Width = width;
            result.Height = height;
            result.TextAlign = ContentAlignment.MiddleLeft;
            return result;
        }

        protected virtual SingleBorderRichTextBox CreateControl_FormulaInput(string initValue, int width, int height)
        {
            SingleBorderRichTextBox result = new SingleBorderRichTextBox();
            result.Width = width;
            result.Height = height;
            result.Text = initValue;
            return result;
        }

        protected virtual ChartPanelBase OnCreatePreviewControl(ChartCardType type)
        {
            // The chart is made 50 pixels smaller than the preview panel in each direction. With
            // the 462×528 designer size it becomes 412×478, which AddChartPreviewControl centres
            // with a 25-pixel margin.
            ChartPanelBase ctrl = ChartEditor.CreateChartRenderPanel(type);
            ctrl.Width = pnlPreviewPanel.Width - 50;
            ctrl.Height = pnlPreviewPanel.Height - 50;
            return ctrl;
        }

        protected void AddChartPreviewControl(ChartPanelBase target)
        {
            var panelWidth = this.pnlPreviewPanel.Width;
            var panelHeight = this.pnlPreviewPanel.Height;
            var ctrlWidth = target.Width;
            var ctrlHeight = target.Height;
            this.pnlPreviewPanel.Controls.Add(target);
            // Centres the control using integer division; a control larger than the panel gets a
            // negative Left or Top.
            target.Left = (panelWidth - ctrlWidth) / 2;
            target.Top = (panelHeight - ctrlHeight) / 2;
        }

        protected virtual void DoLayout()
        {
            if (_layoutSetting == null)
                return;

            // A negative top padding is clamped to 0, so tables never start above the panel's top
            // edge.
            int curY = Math.Max(_rightPanelTopPadding, 0);
            foreach (var guide in _layoutSetting.LayoutTableList)
            {
                // A table with no rows is skipped and takes up no vertical space.
                if (guide.RowCount == 0)
                    continue;
                int maxRowNeedLayout = guide.RowCount;
                // A collapsed table lays out only its first row; the loop further down removes the
                // controls of its other rows.
                if (guide.Collapse)
                    maxRowNeedLayout = 1;
                for (int i = 0; i < maxRowNeedLayout; i++)
                {
                    // Each row starts again at the left pad, and curX then adds up column widths
                    // across the row.
                    int curX = GetLayoutTableLeftPad();
                    for (int j = 0; j < guide.ColCount; j++)
                    {
                        var cell = guide.GetCell(i, j);
                        if (cell.ControlList.Count == 0)
                        {
                            // Empty cells still move x forward by the column width, so controls in
                            // later columns stay aligned.
                            curX += guide.Columns[j].Width;
                            continue;
                        }
                        foreach (var item in cell.ControlList)
                        {
                            // Only controls that are not yet on the input panel are added, so
                            // DoLayout can run again to reposition controls without adding them
                            // twice.
                            if (item.Target.Parent != pnlInputControl)
                                pnlInputControl.Controls.Add(item.Target);
                            item.Target.Location = new Point(curX + item.LocationX, curY + item.LocationY);
                        }
                        curX += guide.Columns[j].Width;
                    }
                    // Row heights add up across rows and tables: with a top padding of 35 and rows
                    // 30 and 25 high, the rows start at 35 and 65, and the next table starts at
                    // 90.
                    curY += guide.Rows[i].Height;
                }
                // Rows beyond maxRowNeedLayout have their controls removed from the panel. Running
                // DoLayout again with Collapse false adds them back through the parent check
                // above.
                for (int i = maxRowNeedLayout; i < guide.RowCount; i++)
                {
                    for (int j = 0; j < guide.ColCount; j++)
                    {
                        var cell = guide.GetCell(i, j);
                        if (cell.ControlList.Count == 0)
                            continue;
                        foreach (var item in cell.ControlList)
                        {
                            pnlInputControl.Controls.Remove(item.Target);
                        }
                    }
                }
            }
            // With no bottom padding, the placeholder is taken off the panel if it was added
            // earlier.
            if (_rightPanelBottomPadding <= 0)
            {
                if (_holderLabel != null && _holderLabel.Parent != null)//移除
                    pnlInputControl.Controls.Remove(_holderLabel);
            }
            else
            {
                if (_holderLabel == null)
                    _holderLabel = new C1.Win.C1Input.C1Label() { AutoSize = false, Width = 1, Height = 1 };
                if (_holderLabel.Parent != pnlInputControl)
                    pnlInputControl.Controls.Add(_holderLabel);
                // With curY at 90 and a bottom padding of 10, the label's top is 99, so the
                // content ends at Y 100 and the panel can scroll down to it.
                _holderLabel.Top = curY + _rightPanelBottomPadding - 1;
                _holderLabel.Left = 0;
            }
        }

        /// <summary>
        /// 如果需要编辑参数后再进行预览,则有该方法.
        /// </summary>
        /// <returns></returns>
        public abstract ChartCard GetInputResult();//返回一个ChartCard类型供调用者使用.

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close so that CloseHandle receives Cancel.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The base OnButtonOkClick does nothing, so setting DialogResult and closing the form
            // are left to overrides.
            OnButtonOkClick();
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            // Preview neither closes the form nor changes DialogResult; all of its work happens in
            // the override.
            OnButtonPreviewClick();
        }

        protected virtual void OnButtonOkClick()
        {
        }

        protected virtual void OnButtonPreviewClick()
        {
        }

        /// <summary>
        /// 选中编辑栏中光标处的引用表达式或者单词
        /// </summary>
        public virtual void FormulaEditing_SelectRefExpAtPos() { }

        /// <summary>
        /// 替换编辑栏中选中的文本,并使之获得焦点
        /// </summary>
        public virtual void FormulaEditing_ReplaceSelectedTextAndFocus(string t) { }

        /// <summary>
        /// 向当前编辑框中的光标处插入一个带引用的公式
        /// </summary>
        public virtual void FormulaEditing_ReplaceRefAtPos(string text) { }

        /// <summary>
        /// 选中光标所处的函数标识
        /// </summary>
        /// <param name="funcName"></param>
        public virtual void FormulaEditig_SelectFunExpAtPos(string funcName) { }

        /// <summary>
        /// 根据函数菜单树中选中返回的函数替换编辑光标处的函数表达式,并且使之获得焦点
        /// </summary>
        public virtual void FormulaEditing_ReplaceFunAtPos(string text, string funcName) { }

        public virtual bool FormulaEditing_UseWildcard()
        {
            // The base editor reports that wildcards are not used.
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only when disposing from managed code and the
            // container exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the nested split layout. ctnAll holds the top content panel and a 40-pixel button
        /// bar. Inside the top panel, ctnViewPanel places the 462-pixel preview panel on the left
        /// and the 461-pixel auto-scrolling input panel on the right. The buttons are anchored to
        /// the bottom right, and their Click handlers are connected here.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctnAll = new C1SplitContainer();
            this.pnlTop = new C1SplitterPanel();
            this.ctnViewPanel = new C1SplitContainer();
            this.pnlPreviewPanel = new C1SplitterPanel();
            this.pnlInputControl = new C1SplitterPanel();
            this.pnlButton = new C1SplitterPanel();
            this.btnPreview = new C1.Win.C1Input.C1Button();
            this.btnCancel = new C1.Win.C1Input.C1Button();
            this.btnOK = new C1.Win.C1Input.C1Button();
            ((System.ComponentModel.ISupportInitialize)(this.ctnAll)).BeginInit();
            this.ctnAll.SuspendLayout();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ctnViewPanel)).BeginInit();
            this.ctnViewPanel.SuspendLayout();
            this.pnlButton.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOK)).BeginInit();
            this.SuspendLayout();
            // 
            // ctnAll
            // 
            this.ctnAll.AutoSizeElement = C1.Framework.AutoSizeElement.Both;
            this.ctnAll.BackColor = System.Drawing.SystemColors.Control;
            this.ctnAll.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctnAll.FixedLineColor = System.Drawing.Color.Transparent;
            this.ctnAll.LineBelowHeader = false;
            this.ctnAll.Location = new System.Drawing.Point(0, 0);
            this.ctnAll.Name = "ctnAll";
            this.ctnAll.Panels.Add(this.pnlTop);
            this.ctnAll.Panels.Add(this.pnlButton);
            this.ctnAll.Size = new System.Drawing.Size(924, 569);
            this.ctnAll.SplitterColor = System.Drawing.Color.Transparent;
            this.ctnAll.SplitterMovingColor = System.Drawing.Color.Transparent;
            this.ctnAll.SplitterWidth = 1;
            this.ctnAll.TabIndex = 0;
            this.ctnAll.UseParentVisualStyle = false;
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.ctnViewPanel);
            this.pnlTop.Height = 528;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Resizable = false;
            this.pnlTop.Size = new System.Drawing.Size(924, 528);
            this.pnlTop.SizeRatio = 100D;
            this.pnlTop.TabIndex = 0;
            // 
            // ctnViewPanel
            // 
            this.ctnViewPanel.AutoSizeElement = C1.Framework.AutoSizeElement.Both;
            this.ctnViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctnViewPanel.FixedLineColor = System.Drawing.Color.Transparent;
            this.ctnViewPanel.LineBelowHeader = false;
            this.ctnViewPanel.Location = new System.Drawing.Point(0, 0);
            this.ctnViewPanel.Name = "ctnViewPanel";
            this.ctnViewPanel.Panels.Add(this.pnlPreviewPanel);
            this.ctnViewPanel.Panels.Add(this.pnlInputControl);
            this.ctnViewPanel.Size = new System.Drawing.Size(924, 528);
            this.ctnViewPanel.SplitterColor = System.Drawing.Color.Transparent;
            this.ctnViewPanel.SplitterMovingColor = System.Drawing.Color.Transparent;
            this.ctnViewPanel.SplitterWidth = 1;
            this.ctnViewPanel.TabIndex = 0;
            this.ctnViewPanel.UseParentVisualStyle = false;
            // 
            // pnlPreviewPanel
            // 
            this.pnlPreviewPanel.Dock = C1.Win.C1SplitContainer.PanelDockStyle.Left;
            this.pnlPreviewPanel.Location = new System.Drawing.Point(0, 0);
            this.pnlPreviewPanel.Name = "pnlPreviewPanel";
            this.pnlPreviewPanel.Resizable = false;
            this.pnlPreviewPanel.Size = new System.Drawing.Size(462, 528);
            this.pnlPreviewPanel.TabIndex = 0;
            this.pnlPreviewPanel.Width = 462;
            // 
            // pnlInputControl
            // 
            this.pnlInputControl.AutoScroll = true;
            this.pnlInputControl.Dock = C1.Win.C1SplitContainer.PanelDockStyle.Right;
            this.pnlInputControl.Location = new System.Drawing.Point(463, 0);
            this.pnlInputControl.Name = "pnlInputControl";
            this.pnlInputControl.Resizable = false;
            this.pnlInputControl.Size = new System.Drawing.Size(461, 528);
            this.pnlInputControl.TabIndex = 1;
            this.pnlInputControl.Width = 461;
            // 
            // pnlButton
            // 
            this.pnlButton.BackColor = System.Drawing.SystemColors.Control;
            this.pnlButton.Controls.Add(this.btnPreview);
            this.pnlButton.Controls.Add(this.btnCancel);
            this.pnlButton.Controls.Add(this.btnOK);
            this.pnlButton.Dock = C1.Win.C1SplitContainer.PanelDockStyle.Bottom;
            this.pnlButton.Height = 40;
            this.pnlButton.KeepRelativeSize = false;
            this.pnlButton.Location = new System.Drawing.Point(0, 529);
            this.pnlButton.Name = "pnlButton";
            this.pnlButton.Resizable = false;
            this.pnlButton.Size = new System.Drawing.Size(924, 40);
            this.pnlButton.SizeRatio = 10D;
            this.pnlButton.TabIndex = 1;
            // 
            // btnPreview
            // 
            this.btnPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPreview.Location = new System.Drawing.Point(508, 0);
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.Size = new System.Drawing.Size(75, 25);
            this.btnPreview.TabIndex = 2;
            this.btnPreview.Text = "预览";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(777, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(644, 0);
            this.btnOK.Name = "btnOK";
            this.btnOK.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // ChartSettingEditFormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(924, 569);
            this.Controls.Add(this.ctnAll);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChartSettingEditFormBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "图表参数配置";
            ((System.ComponentModel.ISupportInitialize)(this.ctnAll)).EndInit();
            this.ctnAll.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ctnViewPanel)).EndInit();
            this.ctnViewPanel.ResumeLayout(false);
            this.pnlButton.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOK)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
