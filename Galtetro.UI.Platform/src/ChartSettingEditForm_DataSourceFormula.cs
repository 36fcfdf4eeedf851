/*
 * Provides the base dialog for chart settings that edit a data-source formula; subclasses lay out
 * rows with the AddInputArea and AddInputRow helpers. Each formula area is recorded as a
 * FormulatEditInputAreaData in _formulaInputList, and that list then drives border painting,
 * theming, function menus, routing of toolbar commands, syntax coloring and the formula-editing
 * hooks. ShowEditor fixes the call order: build controls (which attaches TextChanged), set the
 * view, load initial values, apply the theme, fill menus, then show. After Shown, a 150 ms timer
 * polls the Win32 focus. It records which area type is being edited, and the FormulaEditing_*
 * overrides read that to pick the box they change.
 */
using C1.Win.C1Command;
using C1.Win.C1Input;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 根据数据源形式设计的图表设置参数窗口
    /// </summary>
    public abstract partial class ChartSettingEditForm_DataSourceFormula : ChartSettingEditFormBase
    {
        /// <summary>
        /// Win32 GetFocus returns the handle of the window that has keyboard focus in the calling
        /// thread's queue, or zero if none has it. The timer ticks on the UI thread, so this
        /// reports the UI thread's focus.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetFocus();
        /// <summary>
        /// Created anew in the Shown handler and stopped in FormClosed, so focus is polled only
        /// while the window is shown rather than through per-control focus events.
        /// </summary>
        private Timer _focusTimer;
        /// <summary>
        /// Holds the control reported on the previous change, so OnControlGotFocus fires once per
        /// focus move and not on every tick.
        /// </summary>
        private Control _lastFocusedControl;
        #region 控件

        /// <summary>
        /// Editor that owns this dialog; the group bars read their text and line colour from its
        /// GroupTextColor.
        /// </summary>
        protected ChartEditor _owner;

        /// <summary>
        /// Groups the controls of one formula area: input box, optional hint label, optional
        /// toolbar and its function context menu. Lookups match the box and commands by reference
        /// to find their area again.
        /// </summary>
        protected class FormulatEditInputAreaData
        {
            /// <summary>
            /// Assigned by AddInputArea_FormulaInputArea and compared by reference in
            /// GetFormualInputArea and OnRefreshInEdtingFormualInputBox.
            /// </summary>
            public SingleBorderRichTextBox _formulaInputBox;
            /// <summary>
            /// Created only when hintLabelHeight &gt; 0; while it is null, SelectionChanged shows
            /// no hint for this area.
            /// </summary>
            public C1.Win.C1Input.C1Label _label_FunctionHint;
            /// <summary>图表编辑菜单栏</summary>
            public C1.Win.C1Command.C1ToolBar _functionToolBar;
            /// <summary>图表编辑菜单按钮右键菜单</summary>
            public C1.Win.C1Command.C1ContextMenu _ctxOtherFun;
            /// <summary>图表编辑菜单命令列表</summary>
            public List<C1.Win.C1Command.C1Command> CommandList;
            /// <summary>
            /// 数据输入区域类型
            /// </summary>
            public FormulaInputAreaType _inputAreaType = FormulaInputAreaType.DefaultFormula;
        }

        /// <summary>
        /// 数据输入区域类型
        /// </summary>
        protected enum FormulaInputAreaType
        {
            /// <summary>
            /// Means no formula box has focus; with this value the current-area getters return null
            /// and the editing hooks do nothing.
            /// </summary>
            None = 0,
            DefaultFormula = 1,
            SecondrayFormula = 2,
        }

        /// <summary>
        /// 公式编辑输入区控件集合，支持多公式编辑，未说明条件的情况下，选择第一区域
        /// </summary>
        protected List<FormulatEditInputAreaData> _formulaInputList;

        /// <summary>图例选择框</summary>
        protected C1.Win.C1Input.C1ComboBox _combox_legend;

        /// <summary>当前正在编辑的公式输入区类型</summary>
        protected FormulaInputAreaType _currentInEditingFormulaInputBox;

        #endregion

        /// <summary>
        /// Only stores the owner and hooks Shown and FormClosed; the controls are built later by
        /// ShowEditor, not here.
        /// </summary>
        public ChartSettingEditForm_DataSourceFormula(ChartEditor owner)
        {
            _owner = owner;

            this.Shown += ChartSettingEditForm_DataSourceFormula_Shown;
            this.FormClosed += ChartSettingEditForm_DataSourceFormula_FormClosed;
        }

        /// <summary>
        /// Returns early when the form closes before it was ever shown and no timer exists.
        /// </summary>
        private void ChartSettingEditForm_DataSourceFormula_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_focusTimer == null)
            {
                return;
            }
            _focusTimer.Stop();
        }

        /// <summary>
        /// Stops any earlier timer before creating a new one. At 150 ms a focus change is noticed
        /// within about that long.
        /// </summary>
        private void ChartSettingEditForm_DataSourceFormula_Shown(object sender, EventArgs e)
        {
            if (_focusTimer != null)
            {
                _focusTimer.Stop();
                _focusTimer = null;
            }
            _focusTimer = new Timer();
            _focusTimer.Interval = 150;
            _focusTimer.Tick += FocusTimer_Tick;
            _focusTimer.Start();
        }

        /// <summary>
        /// Each tick maps the focused handle to a managed Control and skips a zero handle, a handle
        /// with no Control, and controls of other forms. Example: the user clicks the secondary
        /// formula box; the next tick finds it differs from _lastFocusedControl and calls
        /// OnControlGotFocus, which sets _currentInEditingFormulaInputBox to SecondrayFormula.
        /// Every exception is swallowed so that one failing tick cannot escape the timer event.
        /// </summary>
        private void FocusTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                IntPtr handle = GetFocus();
                if (handle == IntPtr.Zero)
                {
                    return; // 无控件获得焦点
                }

                // Control.FromHandle returns null for a window not created by a Windows Forms
                // control.
                Control control = Control.FromHandle(handle);
                if (control == null || control.FindForm() != this)
                {
                    return; // 不是当前窗体的控件
                }
                // 如果焦点控件变化，则触发事件
                if (control == _lastFocusedControl)
                {
                    return;
                }
                _lastFocusedControl = control;
                OnControlGotFocus(control);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Base initialisation runs first, then AttachEvent. AttachEvent only sees areas already in
        /// _formulaInputList at this point, so a box registered later gets no syntax-colouring
        /// handler.
        /// </summary>
        protected override void OnInitFormControl()
        {
            base.OnInitFormControl();

            AttachEvent();
        }

        /// <summary>
        /// Runs right after OnInitControlTheme in ShowEditor, so this colour is not overwritten by
        /// the theme pass.
        /// </summary>
        protected virtual void AfterThemeUpdate()
        { 
            //公式窗体的按钮区域使用和头部一样的颜色
            this.pnlButton.BackColor = this.pnlTop.BackColor;
        }

        /// <summary>
        /// The order matters. Formula areas and their toolbars are created during
        /// OnInitFormControl, and the theme, border and context-menu steps then iterate
        /// _formulaInputList, so they must come after it. AfterThemeUpdate must follow the theme
        /// step to keep its colour.
        /// </summary>
        public override void ShowEditor(IWin32Window owner)
        {
            //控件初始化
            this.pnlInputControl.Paint += PnlInputControl_Paint;
            // Builds the controls and registers the formula areas; every later step in this
            // sequence depends on the list this fills.
            OnInitFormControl();

            //视图初始化
            OnInitFormView();

            //设置默认值，支持重写后覆盖
            OnPopulateControlInitValue();

            //初始化界面控件外观
            OnInitControlTheme();
            // Applied after the theme pass so the button panel keeps the header colour.
            AfterThemeUpdate();

            // 工具栏和右键菜单
            OnInitToolBarContextMenu();

            //打开窗口前的准备工作
            OnPrepareToShow();

            //显示窗口，同时此句会触发OnFormLoad方法
            Show(owner);
        }

        /// <summary>
        /// Draws a one-pixel frame on the input panel around each formula box. Example: a box at
        /// (10,20), 100×50, gives rect (9,19,101,51). DrawRectangle with a 1-pixel pen puts the
        /// right edge at x=110 and the bottom at y=70, just outside the box's pixels 10..109 and
        /// 20..69. The frame therefore sits one pixel outside on every side.
        /// </summary>
        private void PnlInputControl_Paint(object sender, PaintEventArgs e)
        {
            if (_formulaInputList != null)
            {
                foreach (FormulatEditInputAreaData f in _formulaInputList)
                {
                    if (f._formulaInputBox != null)
                    {
                        // Location is in the box's parent coordinates and is used as-is on the
                        // panel's Graphics.
                        Point ctrlLocation = f._formulaInputBox.Location;
                        // 定义要绘制边框的矩形
                        Rectangle rect = new Rectangle(ctrlLocation.X, ctrlLocation.Y, f._formulaInputBox.Width, f._formulaInputBox.Height);
                        // 设置矩形尺寸，使边框稍大于控件
                        rect.X -= 1; // 左边向外扩展1像素
                        rect.Y -= 1; // 上边向外扩展1像素
                        rect.Width += 1;  // 宽度扩展1像素
                        rect.Height += 1; // 高度扩展1像素

                        // 创建 Pen 对象来绘制边框
                        using (Pen borderPen = new Pen(OnGetFormulaInputBoxBorderColor(), 1))
                        {
                            // 绘制边框
                            e.Graphics.DrawRectangle(borderPen, rect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Default frame colour is the header panel's background; override to change it.
        /// </summary>
        protected virtual Color OnGetFormulaInputBoxBorderColor()
        {
            return this.pnlTop.BackColor;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>初始化窗口外观</summary>
        protected virtual void OnInitFormView()
        {
            // Uses the chart-setting icon from the current theme.
            this.Icon = Theme.SelectedJalrorioTheme.GetThemedIcon(Resources.ctx_ChartSetting);

            // Example: a subclass returning "Bar" gives the title "图表参数配置 (Bar)". Null or empty
            // gives the bare title with no brackets.
            string chartTypeName = OnGetChartTypeName();
            if (!string.IsNullOrEmpty(chartTypeName))
            {
                chartTypeName = " (" + chartTypeName + ")";
            }
            else
            {
                chartTypeName = string.Empty;
            }
            this.Text = "图表参数配置" + chartTypeName;
        }

        /// <summary>
        /// Base returns null, so the title gets no chart-type suffix unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual string OnGetChartTypeName()
        {
            return null;
        }

        /// <summary>显示窗口前初始化界面控件属性值</summary>
        protected virtual void OnPopulateControlInitValue()
        {
        }

        /// <summary>
        /// Hook for last adjustments; runs after menus are filled and just before Show.
        /// </summary>
        protected virtual void OnPrepareToShow()
        {
        }

        /// <summary>初始化界面控件外观</summary>
        protected virtual void OnInitControlTheme()
        {
            // Themes the whole control tree first; the adjustments below then overwrite specific
            // colours.
            Theme.SetCurrentTree(this);

            if (_formulaInputList != null)
            {
                // Only for three named themes, the text colour is found by theming a throwaway
                // label and reading its ForeColor, and toolbars repaint their menu text in that
                // colour. For other themes the flag stays false, and effectiveForeColor (black) is
                // not applied.
                bool useSpecialThemeColorSetting = false;// 版本1.0中柔和主题下文本框的文字颜色有特殊给与的要求
                Color effectiveForeColor = Color.Black;
                string theme = Theme.SelectedJalrorioTheme.Name;
                if (theme == "jalrorio_Office2016Blue" || theme == "jalrorio_Office2016Red" || theme == "jalrorio_Office2016Green")
                {
                    useSpecialThemeColorSetting = true;

                    C1.Win.C1Input.C1Label myLabel = new C1.Win.C1Input.C1Label();
                    Theme.SetCurrentObject(myLabel);
                    effectiveForeColor = myLabel.ForeColor;
                }

                foreach (FormulatEditInputAreaData u in _formulaInputList)
                {
                    if (u._functionToolBar != null)
                    {
                        // Toolbars take the input panel's background so they blend into the
                        // formula area.
                        u._functionToolBar.BackColor = pnlInputControl.BackColor;
                        if (useSpecialThemeColorSetting)
                        {
                            // The repaint settings apply only to toolbars of type
                            // C1ToolBarEx_MenuTextRepaint. The three toolbar builders in this
                            // class all create that type.
                            var menuTxtRepaint = u._functionToolBar as C1ToolBarEx_MenuTextRepaint;
                            if (menuTxtRepaint != null)
                            {
                                menuTxtRepaint.IsRepaintText = true;    // 重绘菜单文字之前有些主题下，当鼠标进入或点击时文字会变白
                                menuTxtRepaint.RepaintTextColor = effectiveForeColor;
                            }
                        }
                    }
                    if (u._formulaInputBox != null)
                    {
                        // Formula boxes take the panel's border colour, overriding what the theme
                        // gave them.
                        u._formulaInputBox.BorderColor = pnlInputControl.BorderColor;
                    }
                }
            }
        }

        /// <summary>初始化菜单栏按钮菜单</summary>
        protected virtual void OnInitToolBarContextMenu()
        {
            // Only DefaultFormula areas get their context menu filled here. Areas of other types
            // keep whatever their menu already holds.
            if (_formulaInputList == null)
            {
                return;
            }
            foreach (FormulatEditInputAreaData u in _formulaInputList)
            {
                if (u._inputAreaType == FormulaInputAreaType.DefaultFormula)
                {
                    // _ctxOtherFun的内容继续生成
                    if (u._ctxOtherFun != null)
                    {
                        PopulateOtherFunctionsToContextMenu(u._formulaInputBox, u._ctxOtherFun);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a two-level menu from PublicFunctionInfos: one submenu per Category, in the order
        /// GroupBy first meets each category. Each submenu holds the functions the main form allows
        /// in the current view. A category submenu is added even when none of its functions pass
        /// that filter. Clicking a function inserts "Name()" over the selection. Example: inserting
        /// "Sum()" at caret 2 leaves the caret at 7 with no selection, so SelectionStart becomes
        /// 7+0-1 = 6, between the parentheses.
        /// </summary>
        protected void PopulateOtherFunctionsToContextMenu(RichTextBoxEx dataSourceFormulaInput, C1ContextMenu ctxOtherFunc)
        {
            List<FunctionInfo> allFunInfos = Galtetro.Model.FunctionInfo.PublicFunctionInfos;
            // 先按分类分组
            var groupsByCategory = allFunInfos.GroupBy(f => f.Category);
            foreach (var group in groupsByCategory)
            {
                C1CommandMenu categoryMenu = new C1CommandMenu();
                categoryMenu.Text = group.Key;

                C1CommandLink categoryCommandLink = new C1CommandLink(categoryMenu);
                ctxOtherFunc.CommandLinks.Add(categoryCommandLink);

                foreach (FunctionInfo f in group)
                {
                    if (Program.MainForm.IsAllowShowFunctionInfoAtCurrentView(f))
                    {
                        C1Command funMenu = new C1Command();
                        funMenu.Text = f.Name;

                        C1CommandLink funCommandLink = new C1CommandLink(funMenu);

                        // The lambda captures this iteration's f and the target box, so each menu
                        // item inserts its own function into the box it was built for.
                        funMenu.Click += (s, e) =>
                        {
                            dataSourceFormulaInput.SelectedText = f.Name + "()";
                            dataSourceFormulaInput.SelectionStart = dataSourceFormulaInput.SelectionStart + dataSourceFormulaInput.SelectionLength - 1;
                        };

                        categoryMenu.CommandLinks.Add(funCommandLink);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a three-column table with one row: column 0 is left blank, column 1 holds the
        /// label and column 2 the text box. Both are offset down by (height − label height)/2; with
        /// a 25-pixel row and a 25-pixel label the offset is 0. A null initValue becomes an empty
        /// string. Returns the text box so the caller can read it later.
        /// </summary>
        protected C1.Win.C1Input.C1TextBox AddInputArea_TextBox(RightPanelLayoutSetting layoutSetting, string labelName, string initValue, int height = 25)
        {
            var layoutTable = layoutSetting.AddLayoutTable(0, 3);

            layoutTable.Columns[0].Width = GetLayoutTableFirstColumDefaultWidth();
            layoutTable.Columns[1].Width = GetLayoutTableSecondColumDefaultWidth();
            layoutTable.Columns[2].Width = GetLayoutTableThreeColumnDefaultWidth();

            // Despite the names, r1c1 is the row index 0, and r1c2 and r1c3 are the column indexes
            // 1 and 2.
            int r1c1 = 0, r1c2 = 1, r1c3 = 2;
            int foemulaInputWidth = layoutTable.Columns[2].Width;

            // 第1行
            var layoutTableRow1 = layoutTable.AddRow();
            layoutTableRow1.Height = height;
            C1.Win.C1Input.C1Label label1 = CreateControl_Label(labelName, layoutTable.Columns[1].Width, height);
            C1.Win.C1Input.C1TextBox textBoxControl = CreateControl_StringInput(initValue == null ? string.Empty : initValue, foemulaInputWidth, 15);
            var cellRow1Column1 = layoutTable.GetCell(r1c1, r1c2);
            var cellRow1Column2 = layoutTable.GetCell(r1c1, r1c3);
            cellRow1Column1.AddControl(label1, 0, (layoutTableRow1.Height - label1.Height) / 2);
            cellRow1Column2.AddControl(textBoxControl, 0, (layoutTableRow1.Height - label1.Height) / 2);
            return textBoxControl;
        }

        /// <summary>
        /// Virtual hook: by default only the DefaultFormula area gets a toolbar. An override can
        /// use the _Fun or _TreeListAndFun builders for other areas. With no toolbar,
        /// _functionToolBar stays null and the box is placed at the top of its cell.
        /// </summary>
        protected virtual void OnCreateFormulaInputAreaToolBar(FormulaInputAreaType inputAreaType, FormulatEditInputAreaData inputArea, int width, int height)
        {
            if (inputAreaType != FormulaInputAreaType.DefaultFormula)
            {
                //除了默认数据源公式编辑器才加菜单，第二数据源公式编辑器和排序编辑器没有菜单
                return;
            }

            // 这里的命令目前统一为Table("")函数和TableH("")函数，如果后期有变化可以重写方法逻辑
            CreateFormulaInputAreaToolBar_TableFunAndOtherFun(inputArea, width, height);
        }

        /// <summary>
        /// Creates four text-only commands on a new toolbar of exactly width × height. Storing them
        /// in the area's CommandList is what lets GetFormualInputArea(C1Command) route a click back
        /// to this area's box. A separate set of command objects is created for each area.
        /// </summary>
        protected void CreateFormulaInputAreaToolBar_TableFunAndOtherFun(FormulatEditInputAreaData inputArea, int width, int height)
        {
            C1.Win.C1Command.C1Command cmdTable = new C1.Win.C1Command.C1Command();
            cmdTable.Text = "Table函数";

            C1.Win.C1Command.C1Command cmdTableH = new C1.Win.C1Command.C1Command();
            cmdTableH.Text = "TableH函数";

            C1.Win.C1Command.C1Command cmdTableCross = new C1.Win.C1Command.C1Command();
            cmdTableCross.Text = "TableCross函数";

            C1.Win.C1Command.C1Command cmdOtherFun = new C1.Win.C1Command.C1Command();
            cmdOtherFun.Text = "其他函数";

            List<C1.Win.C1Command.C1Command> commandList = new List<C1.Win.C1Command.C1Command>();
            commandList.Add(cmdTable);
            commandList.Add(cmdTableH);
            commandList.Add(cmdTableCross);
            commandList.Add(cmdOtherFun);

            cmdTable.Click += CmdDataTable_Click;
            cmdTableH.Click += CmdDataTableH_Click;
            cmdTableCross.Click += CmdDataTableCross_Click;
            cmdOtherFun.Click += CmdOtherFunc_Click;

            // Starts empty; OnInitToolBarContextMenu fills it with the function categories, but
            // only for DefaultFormula areas.
            inputArea._ctxOtherFun = new C1.Win.C1Command.C1ContextMenu();

            //创建菜单栏
            C1ToolBarEx_MenuTextRepaint toolBar = new C1ToolBarEx_MenuTextRepaint();
            // Docking is off and AutoSize is disabled, so the toolbar keeps the given size and the
            // layout cell positions it.
            toolBar.Dock = DockStyle.None;
            toolBar.AutoSize = false;
            toolBar.Width = width;
            toolBar.Height = height;

            inputArea._functionToolBar = toolBar;
            inputArea.CommandList = commandList;
            foreach (C1.Win.C1Command.C1Command c in commandList)
            {
                C1.Win.C1Command.C1CommandLink cmdLink = new C1.Win.C1Command.C1CommandLink(c);
                cmdLink.ButtonLook = C1.Win.C1Command.ButtonLookFlags.Text;
                toolBar.CommandLinks.Add(cmdLink);
            }
        }

        /// <summary>
        /// Same construction as the Table builder, but with a single "函数" command that opens the
        /// area's context menu.
        /// </summary>
        protected void CreateFormulaInputAreaToolBar_Fun(FormulatEditInputAreaData inputArea, int width, int height)
        {
            C1.Win.C1Command.C1Command cmdOtherFun = new C1.Win.C1Command.C1Command();
            cmdOtherFun.Text = "函数";

            List<C1.Win.C1Command.C1Command> commandList = new List<C1.Win.C1Command.C1Command>();
            commandList.Add(cmdOtherFun);

            cmdOtherFun.Click += CmdOtherFunc_Click;

            inputArea._ctxOtherFun = new C1.Win.C1Command.C1ContextMenu();

            //创建菜单栏
            C1ToolBarEx_MenuTextRepaint toolBar = new C1ToolBarEx_MenuTextRepaint();
            toolBar.Dock = DockStyle.None;
            toolBar.AutoSize = false;
            toolBar.Width = width;
            toolBar.Height = height;

            inputArea._functionToolBar = toolBar;
            inputArea.CommandList = commandList;
            foreach (C1.Win.C1Command.C1Command c in commandList)
            {
                C1.Win.C1Command.C1CommandLink cmdLink = new C1.Win.C1Command.C1CommandLink(c);
                cmdLink.ButtonLook = C1.Win.C1Command.ButtonLookFlags.Text;
                toolBar.CommandLinks.Add(cmdLink);
            }
        }

        /// <summary>
        /// Same construction with two commands: "TreeList函数" inserts TreeList(), and "函数" opens the
        /// context menu.
        /// </summary>
        protected void CreateFormulaInputAreaToolBar_TreeListAndFun(FormulatEditInputAreaData inputArea, int width, int height)
        {
            C1.Win.C1Command.C1Command cmdTreeList = new C1.Win.C1Command.C1Command();
            cmdTreeList.Text = "TreeList函数";

            C1.Win.C1Command.C1Command cmdOtherFun = new C1.Win.C1Command.C1Command();
            cmdOtherFun.Text = "函数";

            List<C1.Win.C1Command.C1Command> commandList = new List<C1.Win.C1Command.C1Command>();
            commandList.Add(cmdTreeList);
            commandList.Add(cmdOtherFun);

            cmdTreeList.Click += CmdTreeList_Click;
            cmdOtherFun.Click += CmdOtherFunc_Click;

            inputArea._ctxOtherFun = new C1.Win.C1Command.C1ContextMenu();

            //创建菜单栏
            C1ToolBarEx_MenuTextRepaint toolBar = new C1ToolBarEx_MenuTextRepaint();
            toolBar.Dock = DockStyle.None;
            toolBar.AutoSize = false;
            toolBar.Width = width;
            toolBar.Height = height;

            inputArea._functionToolBar = toolBar;
            inputArea.CommandList = commandList;
            foreach (C1.Win.C1Command.C1Command c in commandList)
            {
                C1.Win.C1Command.C1CommandLink cmdLink = new C1.Win.C1Command.C1CommandLink(c);
                cmdLink.ButtonLook = C1.Win.C1Command.ButtonLookFlags.Text;
                toolBar.CommandLinks.Add(cmdLink);
            }
        }

        /// <summary>增加输入区 - 公式输入区</summary>
        /// <param name="layoutSetting">布局配置</param>
        /// <param name="inputAreaType">数据输入区类型</param>
        /// <param name="toolBarHeight">菜单栏高度，负值：不显示；零：显示但不占位影响布局；大于零：显示并根据参数设置的高度占位影响布局</param>
        /// <param name="inputBoxHeight">输入框高度</param>
        /// <param name="hintLabelHeight">提示文本高度</param>
        /// <param name="areaHeight">区域总高度，负值或零：自动计算高度；大于零：使用指定高度</param>
        /// <param name="rowLabelText">输入行绑定label的文字</param>
        protected void AddInputArea_FormulaInputArea(
            RightPanelLayoutSetting layoutSetting,
            FormulaInputAreaType inputAreaType = FormulaInputAreaType.DefaultFormula,
            int toolBarHeight = 25,
            int inputBoxHeight = 220,
            int hintLabelHeight = 0,
            int areaHeight = -1,
            string rowLabelText = "数据源：")
        {
            // Adds one formula area: a single-row table whose cell at column 1 stacks an optional
            // toolbar above the input box. Row height is the box height, plus toolBarHeight when
            // that is ≥ 0, plus hintLabelHeight when that is > 0, unless areaHeight > 0 replaces
            // the total. Example with defaults: 220 + 25 = 245. Adding hintLabelHeight 40 gives
            // 285, and areaHeight 300 forces 300. A negative toolBarHeight creates no toolbar.
            var layoutTable = layoutSetting.AddLayoutTable(0, 3);

            layoutTable.Columns[0].Width = GetLayoutTableFirstColumDefaultWidth();
            layoutTable.Columns[1].Width = GetLayoutTableSecondColumDefaultWidth();
            layoutTable.Columns[2].Width = GetLayoutTableThreeColumnDefaultWidth();

            int r1c1 = 0, r1c2 = 1;
            // The box spans the label and value columns, so it is as wide as columns 1 and 2
            // together.
            int foemulaInputWidth = layoutTable.Columns[1].Width + layoutTable.Columns[2].Width;

            //创建输入区数据结构
            FormulatEditInputAreaData formulaData = new FormulatEditInputAreaData();
            formulaData._inputAreaType = inputAreaType;
            // The list is created on first use, and each call appends one area. Lookups by type
            // return the first match, so with two areas of the same type only the first is found
            // by type.
            if (_formulaInputList == null)
            {
                _formulaInputList = new List<FormulatEditInputAreaData>();
            }
            _formulaInputList.Add(formulaData);

            // 第5行
            var layoutTableRow = layoutTable.AddRow();

            int rowHeight = inputBoxHeight;
            int layoutHeight = 0;//布局高度
            if (toolBarHeight >= 0)
            {
                rowHeight += toolBarHeight;
                layoutHeight += toolBarHeight;
            }
            if (hintLabelHeight > 0)
            {
                rowHeight += hintLabelHeight;
            }

            if (areaHeight > 0)
            {
                rowHeight = areaHeight;
            }

            layoutTableRow.Height = rowHeight;
            var cellCol = layoutTable.GetCell(r1c1, r1c2);// 最低两列的长度。
            int innerTop = 0;//显示在table中最下级控件距离上级table的偏移值
            if (toolBarHeight >= 0)
            {
                // The hook may leave _functionToolBar null, for example for non-default areas, in
                // which case nothing is added above the box.
                this.OnCreateFormulaInputAreaToolBar(formulaData._inputAreaType, formulaData, foemulaInputWidth, toolBarHeight);
                if (formulaData._functionToolBar != null && formulaData._functionToolBar.CommandLinks.Count > 0)
                {
                    // The box starts one pixel below the toolbar; a 25-pixel toolbar puts the box
                    // at top 26.
                    innerTop = formulaData._functionToolBar.Height + 1;//+1为了在原来的显示基础上向下偏移1像素
                    cellCol.AddControl(formulaData._functionToolBar, 0, 0);//菜单栏
                }
            }
            // Created after the toolbar so that innerTop already accounts for the toolbar's
            // height.
            formulaData._formulaInputBox = CreateControl_FormulaInput(string.Empty, foemulaInputWidth, inputBoxHeight);
            cellCol.AddControl(formulaData._formulaInputBox, 0, innerTop);
            innerTop += inputBoxHeight;
            if (hintLabelHeight > 0)
            {
                // The hint label is stored on the area, where SelectionChanged finds it to show
                // the function hint.
                formulaData._label_FunctionHint = CreateControl_Label("", foemulaInputWidth, hintLabelHeight);
                formulaData._label_FunctionHint.TextAlign = ContentAlignment.TopLeft;
            }

            // KeyDown handles plain-text paste and SelectionChanged drives the hint; TextChanged
            // for colouring is attached later by AttachEvent.
            formulaData._formulaInputBox.KeyDown += DataSourceFormulaInput_KeyDown;
            formulaData._formulaInputBox.SelectionChanged += DataSourceFormulaInput_SelectionChanged;
        }

        /// <summary>
        /// Set by AddInputRow_Combox so the overload with an out parameter can hand back the label
        /// that call created.
        /// </summary>
        private C1.Win.C1Input.C1Label _lastCreateLabel;

        /// <summary>增加输入区 - 图例位置设置</summary>
        protected void AddInputRow_Legend(RightPanelLayoutSetting layoutSetting)
        {
            // Builds the legend row with four options tagged with ChartLegendPosition, at indexes
            // 0..3: NotShow, Right, Top, Bottom. GetLegendSelectionIndex and
            // GetLegendComboxSelectedValue rely on these tags.
            var layoutTable = layoutSetting.AddLayoutTable(0, 3);

            layoutTable.Columns[0].Width = GetLayoutTableFirstColumDefaultWidth();
            layoutTable.Columns[1].Width = GetLayoutTableSecondColumDefaultWidth();
            layoutTable.Columns[2].Width = GetLayoutTableThreeColumnDefaultWidth();

            int r1c1 = 0, r1c2 = 1, r1c3 = 2;
            int comboxLegendWidth = layoutTable.Columns[2].Width;
            // 第1行
            var layoutTableRow1 = layoutTable.AddRow();
            layoutTableRow1.Height = 25;
            C1.Win.C1Input.C1Label label1 = CreateControl_Label("图例：", layoutTable.Columns[1].Width - 1, layoutTableRow1.Height);
            _combox_legend = CreateControl_Combox(comboxLegendWidth, layoutTableRow1.Height);
            AddComboxOption(_combox_legend, ChartLegendPosition.NotShow, "不显示图例");
            AddComboxOption(_combox_legend, ChartLegendPosition.Right, "显示在右侧");
            AddComboxOption(_combox_legend, ChartLegendPosition.Top, "显示在上方");
            AddComboxOption(_combox_legend, ChartLegendPosition.Bottom, "显示在下方");

            var cellRow1Column1 = layoutTable.GetCell(r1c1, r1c2);
            var cellRow1Column2 = layoutTable.GetCell(r1c1, r1c3);
            cellRow1Column1.AddControl(label1, 0, (layoutTableRow1.Height - label1.Height) / 2);
            cellRow1Column2.AddControl(_combox_legend, 0, (layoutTableRow1.Height - label1.Height) / 2);
        }

        /// <summary>
        /// Searches the tags in order and returns the index of the first one equal to position; Top
        /// gives 2. With no combo or no match it returns 0, which is NotShow in the order the
        /// legend row uses.
        /// </summary>
        protected int GetLegendSelectionIndex(ChartLegendPosition position)
        {
            if (_combox_legend == null)
            {
                return 0;
            }
            int n = _combox_legend.Items.Count;
            for (int i = 0; i < n; i++)
            {
                var d = GetComboxOptionUserData(_combox_legend, i);
                if (d != null)
                {
                    // Unboxing assumes every tagged option is a ChartLegendPosition, as the legend
                    // row adds them.
                    ChartLegendPosition curr = (ChartLegendPosition)d;
                    if (position == curr)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>增加输入区 - 分类选择框</summary>
        /// <param name="layoutSetting">布局配置</param>
        /// <returns>分类选择框控件</returns>
        protected C1.Win.C1Input.C1ComboBox AddInputRow_Combox(RightPanelLayoutSetting layoutSetting, string labelName, int height = 25)
        {
            // Same three-column, single-row layout as the text box row, with the label one pixel
            // narrower than its column.
            var layoutTable = layoutSetting.AddLayoutTable(0, 3);

            layoutTable.Columns[0].Width = GetLayoutTableFirstColumDefaultWidth();
            layoutTable.Columns[1].Width = GetLayoutTableSecondColumDefaultWidth();
            layoutTable.Columns[2].Width = GetLayoutTableThreeColumnDefaultWidth();

            int r1c1 = 0, r1c2 = 1, r1c3 = 2;
            int combox1Width = layoutTable.Columns[2].Width;

            // 第1行
            var layoutTableRow1 = layoutTable.AddRow();
            layoutTableRow1.Height = height;
            C1.Win.C1Input.C1Label label1 = CreateControl_Label(labelName, layoutTable.Columns[1].Width - 1, layoutTableRow1.Height);
            C1.Win.C1Input.C1ComboBox combox = CreateControl_Combox(combox1Width, layoutTableRow1.Height);
            var cellRow1Column1 = layoutTable.GetCell(r1c1, r1c2);
            var cellRow1Column2 = layoutTable.GetCell(r1c1, r1c3);
            cellRow1Column1.AddControl(label1, 0, (layoutTableRow1.Height - label1.Height) / 2);
            cellRow1Column2.AddControl(combox, 0, (layoutTableRow1.Height - label1.Height) / 2);

            _lastCreateLabel = label1;

            return combox;
        }

        /// <summary>增加输入区 - 分类选择框(带label引用)</summary>
        /// <param name="layoutSetting">布局配置</param>
        /// <param name="labelName">标签名称</param>
        /// <param name="label">输出参数：生成的label对象引用</param>
        /// <returns>分类选择框控件</returns>
        protected C1.Win.C1Input.C1ComboBox AddInputRow_Combox(RightPanelLayoutSetting layoutSetting, string labelName, out C1.Win.C1Input.C1Label label, int height = 25)
        {
            // Reads _lastCreateLabel immediately after the call that set it, so it is the label of
            // this row.
            var combox = AddInputRow_Combox(layoutSetting, labelName, height);
            label = _lastCreateLabel;

            return combox;
        }

        /// <summary>增加输入区 - 复选框</summary>
        /// <param name="layoutSetting">布局配置</param>
        /// <returns>复选框控件</returns>
        protected C1.Win.C1Input.C1CheckBox[] AddInputRow_CheckBox(RightPanelLayoutSetting layoutSetting, string labelName, List<Tuple<string, int>> checkBoxSetting, int xOffset = -4, int height = 25)
        {
            // Each tuple gives a checkbox's text and width. Checkboxes are placed left to right in
            // column 2, starting at x = xOffset and moving by each one's Width. Example: widths 60
            // and 80 with the default −4 give x positions −4 and 56. The array keeps the setting
            // order; an empty list yields only the label and an empty array.
            var layoutTable = layoutSetting.AddLayoutTable(0, 3);

            layoutTable.Columns[0].Width = GetLayoutTableFirstColumDefaultWidth();
            layoutTable.Columns[1].Width = GetLayoutTableSecondColumDefaultWidth();
            layoutTable.Columns[2].Width = GetLayoutTableThreeColumnDefaultWidth();

            int r1c1 = 0;
            // 第1行
            var layoutTableRow1 = layoutTable.AddRow();
            layoutTableRow1.Height = height;
            C1.Win.C1Input.C1Label label1 = CreateControl_Label(labelName, layoutTable.Columns[1].Width - 1, layoutTableRow1.Height);
            var cellRow1Column1 = layoutTable.GetCell(r1c1, 1);
            cellRow1Column1.AddControl(label1, 0, (layoutTableRow1.Height - label1.Height) / 2);

            int row1TopOffset = xOffset;
            var cellRow1Column2 = layoutTable.GetCell(r1c1, 2);
            var checkboxList = new List<C1.Win.C1Input.C1CheckBox>();
            for (int i = 0; i < checkBoxSetting.Count; i++)
            {
                var s = checkBoxSetting[i];
                var checkbox = CreateControl_CheckBox(s.Item2, layoutTableRow1.Height);
                checkbox.Text = s.Item1;
                cellRow1Column2.AddControl(checkbox, row1TopOffset, (layoutTableRow1.Height - label1.Height) / 2);
                row1TopOffset += checkbox.Width;
                checkboxList.Add(checkbox);
            }
            return checkboxList.ToArray();
        }

        /// <summary>区域之间增加空白行</summary>
        /// <param name="layoutSetting">布局配置</param>
        /// <param name="heightInPixels">高度</param>
        protected void AddInputRow_Empty(RightPanelLayoutSetting layoutSetting, int heightInPixels)
        {
            // Adds a spacer: one row of the given height, with no controls and no column widths
            // set.
            var layoutTable = layoutSetting.AddLayoutTable(0, 3);
            // 行
            var layoutTableRow = layoutTable.AddRow();
            layoutTableRow.Height = heightInPixels;
        }

        /// <summary>增加输入区 - 统计方式选择 - 标题</summary>
        protected SettingFormGroupBar AddInputRow_GroupBar(RightPanelLayoutSetting layoutSetting, int rowHeight)
        {
            // One column as wide as the three default columns together, so the bar spans the whole
            // row.
            var layoutTable = layoutSetting.AddLayoutTable(0, 1);
            // 表格列宽，需要跨越两列
            layoutTable.Columns[0].Width = GetLayoutTableFirstColumDefaultWidth() + GetLayoutTableSecondColumDefaultWidth() + GetLayoutTableThreeColumnDefaultWidth(); 
            // "标题行"
            var layoutTableRow1 = layoutTable.AddRow();
            layoutTableRow1.Height = rowHeight;

            SettingFormGroupBar groupBar = new SettingFormGroupBar();
            groupBar.Width = layoutTable.Columns[0].Width;
            groupBar.Height = rowHeight;

            var cellTitle = layoutTable.GetCell(0, 0);
            cellTitle.AddControl(groupBar, 0, 0);
            return groupBar;
        }

        /// <summary>增加输入区 - 统计方式选择 - 标题</summary>
        protected void AddGroupBar_BaseInfo(RightPanelLayoutSetting layerOutSetting, string groupText = "基础设置", int groupLineStartPosition = 85)
        {
            // Both group-bar helpers build a 25-pixel bar using GroupBarTextFont and the owner's
            // GroupTextColor for text and line. They differ only in icon, default text and the
            // value passed to GroupLineStartPositon.
            var groupBar = AddInputRow_GroupBar(layerOutSetting, 25);
            groupBar.Font = GroupBarTextFont;
            groupBar.ForeColor = _owner.GroupTextColor;
            groupBar.GroupImage = Properties.Resources.GroupBarIcon_BaseInfo;
            groupBar.GroupText = groupText;
            groupBar.GroupLineColor = _owner.GroupTextColor;
            groupBar.GroupLineStartPositon = groupLineStartPosition;
        }

        protected void AddGroupBar_DataSource(RightPanelLayoutSetting layerOutSetting, string groupText = "数据源", int groupLineStartPosition = 70)
        {
            var groupBar = AddInputRow_GroupBar(layerOutSetting, 25);
            groupBar.Font = GroupBarTextFont;
            groupBar.ForeColor = _owner.GroupTextColor;
            groupBar.GroupImage = Properties.Resources.GroupBarIcon_DataSource;
            groupBar.GroupText = groupText;
            groupBar.GroupLineColor = _owner.GroupTextColor;
            groupBar.GroupLineStartPositon = groupLineStartPosition;
        }

        /// <summary>
        /// Item stored in combo boxes to pair any tag with its display text; ToString returns
        /// DisplayText, so controls that show an item's string form display that text.
        /// </summary>
        protected class ComboxOption
        {
            public Object Tag;
            public string DisplayText;

            public ComboxOption(object tag, string text)
            {
                this.Tag = tag;
                this.DisplayText = text;
            }

            public override string ToString()
            {
                return this.DisplayText;
            }

        }

        protected void AddComboxOption(C1.Win.C1Input.C1ComboBox target, Object userData, string text)
        {
            target.Items.Add(new ComboxOption(userData, text));
        }

        /// <summary>
        /// Returns null for an index out of range or for an item that is not a ComboxOption.
        /// </summary>
        protected object GetComboxOptionUserData(C1.Win.C1Input.C1ComboBox target, int index)
        {
            if (index < 0 || index >= target.Items.Count)
            {
                return null;
            }
            var option = target.Items[index] as ComboxOption;
            if (option == null)
            {
                return null;
            }
            return option.Tag;
        }

        /// <summary>
        /// Returns NotShow when there is no legend combo or nothing is selected (SelectedIndex −1).
        /// Otherwise it unboxes the selected option's tag, which AddInputRow_Legend always sets.
        /// </summary>
        protected ChartLegendPosition GetLegendComboxSelectedValue()
        {
            if (_combox_legend == null)
            {
                return ChartLegendPosition.NotShow;
            }
            if (_combox_legend.SelectedIndex < 0 || _combox_legend.SelectedIndex >= _combox_legend.Items.Count)
            {
                return ChartLegendPosition.NotShow;
            }

            return (ChartLegendPosition)this.GetComboxOptionUserData(_combox_legend, _combox_legend.SelectedIndex);
        }

        /// <summary>
        /// Called by the focus timer whenever focus moves to a different control of this form.
        /// </summary>
        protected virtual void OnControlGotFocus(Control target)
        {
            OnRefreshInEdtingFormualInputBox(target);
        }

        /// <summary>
        /// Matches the focused control by reference against each area's box. Any other control,
        /// such as a combo box or button, resets the state to None, and then the FormulaEditing_*
        /// hooks do nothing until a formula box has focus again.
        /// </summary>
        protected virtual void OnRefreshInEdtingFormualInputBox(Control getFocusControl)
        {
            if (_formulaInputList != null)
            {
                foreach (FormulatEditInputAreaData k in _formulaInputList)
                {
                    if (k._formulaInputBox == getFocusControl)
                    {
                        _currentInEditingFormulaInputBox = k._inputAreaType;
                        return;
                    }
                }
            }
            _currentInEditingFormulaInputBox = FormulaInputAreaType.None;
        }

        /// <summary>
        /// Finds the area owning the clicked command and replaces its selection with "Table()". In
        /// an empty box the caret ends at 7 with length 0, so it moves to 6, inside the
        /// parentheses. The TableH, TableCross and TreeList handlers below work the same way with
        /// their own text.
        /// </summary>
        private void CmdDataTable_Click(object sender, ClickEventArgs e)
        {
            var cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }
            FormulatEditInputAreaData u = this.GetFormualInputArea(cmd);
            if (u == null)
            {
                return;
            }
            u._formulaInputBox.SelectedText = "Table()";
            u._formulaInputBox.SelectionStart = u._formulaInputBox.SelectionStart + u._formulaInputBox.SelectionLength - 1;
        }

        private void CmdDataTableH_Click(object sender, ClickEventArgs e)
        {
            var cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }
            FormulatEditInputAreaData u = this.GetFormualInputArea(cmd);
            if (u == null)
            {
                return;
            }
            u._formulaInputBox.SelectedText = "TableH()";
            u._formulaInputBox.SelectionStart = u._formulaInputBox.SelectionStart + u._formulaInputBox.SelectionLength - 1;
        }

        private void CmdDataTableCross_Click(object sender, ClickEventArgs e)
        {
            var cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }
            FormulatEditInputAreaData u = this.GetFormualInputArea(cmd);
            if (u == null)
            {
                return;
            }
            u._formulaInputBox.SelectedText = "TableCross()";
            u._formulaInputBox.SelectionStart = u._formulaInputBox.SelectionStart + u._formulaInputBox.SelectionLength - 1;
        }

        private void CmdTreeList_Click(object sender, ClickEventArgs e)
        {
            var cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }
            FormulatEditInputAreaData u = this.GetFormualInputArea(cmd);
            if (u == null)
            {
                return;
            }
            u._formulaInputBox.SelectedText = "TreeList()";
            u._formulaInputBox.SelectionStart = u._formulaInputBox.SelectionStart + u._formulaInputBox.SelectionLength - 1;
        }

        /// <summary>
        /// Opens the area's function menu at the mouse position, converted to the toolbar's client
        /// coordinates.
        /// </summary>
        private void CmdOtherFunc_Click(object sender, ClickEventArgs e)
        {
            var cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }
            FormulatEditInputAreaData u = this.GetFormualInputArea(cmd);
            if (u == null)
            {
                return;
            }
            if (u._ctxOtherFun == null)
            {
                return;
            }

            u._ctxOtherFun.ShowContextMenu(u._functionToolBar, u._functionToolBar.PointToClient(Cursor.Position));
        }

        /// <summary>
        /// 获得输入框
        /// </summary>
        /// <param name="inputAreaType">数据输入区类型：DefaultFormula 默认公式区，SecondrayFormula 第二数据源</param>
        protected RichTextBoxEx GetFormulaInputBox(FormulaInputAreaType inputAreaType = FormulaInputAreaType.DefaultFormula)
        {
            // Returns the first area of the given type, or null when there is no list or no match.
            if (_formulaInputList == null)
            {
                return null;
            }
            foreach (FormulatEditInputAreaData u in _formulaInputList)
            {
                if (u._inputAreaType == inputAreaType)
                {
                    return u._formulaInputBox;
                }
            }
            return null;
        }

        protected FormulatEditInputAreaData GetFormualInputArea(FormulaInputAreaType inputAreaType)
        {
            if (_formulaInputList == null)
            {
                return null;
            }
            return _formulaInputList.FirstOrDefault(u => u._inputAreaType == inputAreaType);
        }

        protected FormulatEditInputAreaData GetFormualInputArea(RichTextBoxEx inputBox)
        {
            if (_formulaInputList == null)
            {
                return null;
            }
            return _formulaInputList.FirstOrDefault(u => u._formulaInputBox == inputBox);
        }

        /// <summary>
        /// Finds the area whose CommandList holds this exact command instance. Each toolbar builder
        /// creates new commands, so a command belongs to one area.
        /// </summary>
        protected FormulatEditInputAreaData GetFormualInputArea(C1Command cmd)
        {
            if (_formulaInputList == null)
            {
                return null;
            }
            foreach (FormulatEditInputAreaData u in _formulaInputList)
            {
                if (u.CommandList != null)
                {
                    bool result = u.CommandList.Any(c => c == cmd);
                    if (result)
                    {
                        return u;
                    }
                }
            }
            return null;
        }

        /// <summary>显示函数说明提示</summary>
        protected void ShowFunctionHint(C1.Win.C1Input.C1Label lable, string formulaText, int pos)
        {
            //[Note] 暂时不显示函数信息提示
            int foo = 1;
            int bar = 2;
            if (foo != bar)
            {
                return;
            }

            // A null label gets no hint. Otherwise the formula is parsed; a parse error shows an
            // empty label.
            if (lable == null)
            {
                return;
            }
            try
            {
                var displayAnalizer = new FormulaDisplay(formulaText);
                Tuple<string, int> tup = displayAnalizer.GetFuncNameAtPos(pos);
                if (tup.Item1 == null)
                {
                    lable.Value = "";// 显示一个空标签
                }
                else
                {
                    // Function names match case-insensitively. An unknown function, or one not
                    // allowed in the current view, shows an empty label.
                    var fi = FunctionInfo.AllFunctionInfos.FirstOrDefault(f => f.Name.Equals(tup.Item1, StringComparison.InvariantCultureIgnoreCase));
                    if (fi == null || !Program.MainForm.IsAllowShowFunctionInfoAtCurrentView(fi))
                    {
                        //无此函数或系统没有注册
                        lable.Value = "";// 显示一个空标签
                    }
                    else
                    {
                        // Example: a function Sum with parameters a and b gives "函数语法：Sum(a, b)",
                        // then a line with its description, then "参数说明：a：…；b：…".
                        string s = "函数语法：" + fi.Name + "(" + string.Join(", ", fi.Parameters.Select(p => p.Name)) + ")\n";
                        s += "函数功能：" + fi.Description + "\n";
                        s += "参数说明：" + string.Join("；", fi.Parameters.Select(p => p.Name + "：" + p.Description));
                        lable.Value = s;
                    }
                }
            }
            catch (FormulaException)
            {
                lable.Value = "";// 显示一个空标签
            }
        }

        /// <summary>
        /// Ctrl+V is handled here: only the clipboard's text form is inserted over the selection,
        /// and Handled stops the control's own paste. GetText returns an empty string when the
        /// clipboard holds no text, which then just deletes the selection.
        /// </summary>
        private void DataSourceFormulaInput_KeyDown(object sender, KeyEventArgs e)
        {
            RichTextBoxEx inputBox = sender as RichTextBoxEx;
            if (inputBox == null)
            {
                return;
            }

            // 粘贴
            if (e.Control && e.KeyCode == Keys.V)
            {
                e.Handled = true;
                inputBox.SelectedText = Clipboard.GetText();
            }
        }

        /// <summary>
        /// Skipped while the colouring pass runs, because that pass moves the selection many times.
        /// </summary>
        private void DataSourceFormulaInput_SelectionChanged(object sender, EventArgs e)
        {
            if (_isTextChanging)
            {
                return;
            }
            RichTextBoxEx inputBox = sender as RichTextBoxEx;
            if (inputBox == null)
            {
                return;
            }
            FormulatEditInputAreaData u = this.GetFormualInputArea(inputBox);
            if (u == null || u._label_FunctionHint == null)
            {
                return;
            }
            this.ShowFunctionHint(u._label_FunctionHint, inputBox.Text, inputBox.SelectionStart);
        }

        /// <summary>
        /// True only inside the colouring pass; reset in its finally block.
        /// </summary>
        bool _isTextChanging;
        /// <summary>
        /// 有代码监听此事件，尽量不要在此事件中引发调用导致界面控件的变动。尽量以事件发送者为基础操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void rtbFormulaInput_TextChanged(object sender,EventArgs e)
        {
            // Recolours the whole box after each edit. It saves the selection and vertical scroll,
            // resets all text to black on transparent, colours each token interval given as
            // (start, length, colour), then colours reference intervals. Drawing is suspended for
            // the whole pass so none of the intermediate selections are painted.
            RichTextBoxEx inputBox = sender as RichTextBoxEx;
            if (inputBox == null)
            {
                return; 
            }
            _isTextChanging = true;
            inputBox.SuspendDrawing();
            int pos = inputBox.SelectionStart;
            int len = inputBox.SelectionLength;
            int firstPor = inputBox.VScrollPos;
            try
            {
                // The parser is built before the reset, so if this throws FormulaException the
                // colours from the previous pass stay as they were.
                var formulaAnalizer = new FormulaDisplay(inputBox.Text);
                inputBox.SelectAll();
                inputBox.SelectionBackColor = Color.Transparent;
                inputBox.SelectionColor = Color.Black;
                foreach (var i in formulaAnalizer.GetTokenColorIntervals())
                {
                    inputBox.Select(i.Item1, i.Item2);
                    inputBox.SelectionColor = i.Item3;
                }
                // References are resolved against the main formula editor's context and stored on
                // that shared editor (RefIntervals and NextColor). The reference colours are then
                // read back from it.
                var t = formulaAnalizer.GetReferences(Program.MainForm.FormulaEditor.Context);
                Program.MainForm.FormulaEditor.RefIntervals = t.Item1;
                Program.MainForm.FormulaEditor.NextColor = t.Item2;
                foreach (var i in Program.MainForm.FormulaEditor.RefIntervals)
                {
                    foreach (var interval in i.Intervals)
                    {
                        inputBox.Select(interval.Item1, interval.Item2);
                        inputBox.SelectionColor = i.Color;
                    }
                }
            }
            catch (FormulaException)
            {
            }
            catch (Exception ex)
            {
                // Parse errors are expected while typing and are ignored; any other exception is
                // logged and the pass stops.
                LogWriter.Log(ex, "公式解析时发生了异常");
            }
            finally
            {
                _isTextChanging = false;

                // Restoring the saved selection and scroll runs even after an exception, so the
                // user's caret and view do not jump.
                inputBox.Select(pos, len);
                inputBox.VScrollPos = firstPor;
                inputBox.ResumeDrawing();
            }
        }

        private bool _eventAttached;

        /// <summary>
        /// Hooks the colouring handler onto every box registered so far.
        /// </summary>
        private void AttachEvent()
        {
            if (_eventAttached)
            {
                return;
            }

            if (_formulaInputList == null)
            {
                return;
            }
            foreach (FormulatEditInputAreaData u in _formulaInputList)
            {
                u._formulaInputBox.TextChanged += rtbFormulaInput_TextChanged;
            }
        }

        /// <summary>
        /// Maps the recorded area type back to the first area of that type; returns null for None
        /// or when there is no list.
        /// </summary>
        protected FormulatEditInputAreaData GetCurrentInEditingFormulaInputArea()
        {
            if (_formulaInputList == null)
            {
                return null;
            }
            if (_currentInEditingFormulaInputBox == FormulaInputAreaType.None)
            {
                return null;
            }

            foreach (var f in _formulaInputList)
            {
                if (f._inputAreaType == _currentInEditingFormulaInputBox)
                {
                    return f;
                }
            }

            return null;
        }

        protected RichTextBoxEx GetCurrentInEditingFormulaInput()
        {
            if (_formulaInputList == null)
            {
                return null;
            }

            if (_currentInEditingFormulaInputBox == FormulaInputAreaType.None)
            {
                return null;
            }

            foreach (var f in _formulaInputList)
            {
                if (f._inputAreaType == _currentInEditingFormulaInputBox)
                {
                    return f._formulaInputBox;
                }
            }

            return null;
        }

        /// <summary>算法定义公式编辑器接口</summary>
        public override void FormulaEditing_SelectRefExpAtPos()
        {
            // GetRefAtPos gives an inclusive (start, end) pair; for example (4, 9) selects 9 − 4 +
            // 1 = 6 characters. With no reference at the caret the selection is unchanged.
            try
            {
                var inputBox = GetCurrentInEditingFormulaInput();
                if (inputBox == null)
                {
                    return;
                }
                var displayAnalizer = new FormulaDisplay(inputBox.Text);
                Tuple<int, int> r = displayAnalizer.GetRefAtPos(inputBox.SelectionStart);
                if (r != null)
                {
                    inputBox.Select(r.Item1, r.Item2 - r.Item1 + 1);
                }
            }
            catch (FormulaException)
            {
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
        }

        public override void FormulaEditing_ReplaceSelectedTextAndFocus(string t)
        {
            try
            {
                var inputBox = GetCurrentInEditingFormulaInput();
                if (inputBox == null)
                {
                    return;
                }
                // The form is activated first so the focus call below lands on the box.
                this.Activate();
                // Setting SelectedText leaves the caret after the inserted text; SelectionStart is
                // then advanced by any remaining selection length.
                inputBox.SelectedText = t;
                inputBox.SelectionStart += inputBox.SelectionLength;
                inputBox.Focus();
            }
            catch (FormulaException)
            {
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
        }

        /// <summary>
        /// Selects the reference under the caret, then replaces the selection. If there is no
        /// reference there, the text replaces whatever was already selected, or is inserted at the
        /// caret.
        /// </summary>
        public override void FormulaEditing_ReplaceRefAtPos(string text)
        {
            var inputBox = GetCurrentInEditingFormulaInput();
            if (inputBox == null)
            {
                return;
            }

            //直接使用FormulaEditing_ReplaceSelectedTextAndFocus会导致界面控件全部消失，需要先冻结控件
            pnlInputControl.SuspendDrawing();
            try
            {
                FormulaEditing_SelectRefExpAtPos();
                this.FormulaEditing_ReplaceSelectedTextAndFocus(text);
            }
            catch(Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                //最后，恢复调用
                pnlInputControl.ResumeDrawing();
            }
        }

        /// <summary>公式编辑器接口</summary>
        public override void FormulaEditig_SelectFunExpAtPos(string funcName)
        {
            // A reference at the caret takes priority. Only without one does it select the
            // function expression at the caret, and only if that expression's name equals funcName
            // ignoring case and its length is positive. Here the third value is used directly as a
            // length, unlike the inclusive end of a reference.
            try
            {
                var inputBox = GetCurrentInEditingFormulaInput();
                if (inputBox == null)
                {
                    return;
                }
                int p = inputBox.SelectionStart;
                var displayAnalizerRef = new FormulaDisplay(inputBox.Text);
                Tuple<int, int> r = displayAnalizerRef.GetRefAtPos(p);
                if (r != null)
                {
                    inputBox.Select(r.Item1, r.Item2 - r.Item1 + 1);
                }
                else
                {
                    var displayAnalizerFunc = new FormulaDisplay(inputBox.Text);
                    Tuple<string, int, int> f = displayAnalizerFunc.GetFunExpAtPos(p);
                    if (f != null && !string.IsNullOrEmpty(f.Item1) && f.Item3 > 0
                        && funcName != null && f.Item1.ToLower() == funcName.ToLower())
                    {
                        inputBox.Select(f.Item2, f.Item3);
                    }
                }
            }
            catch (FormulaException)
            {
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
        }

        /// <summary>
        /// Same steps as the reference version, but selects the named function expression before
        /// replacing.
        /// </summary>
        public override void FormulaEditing_ReplaceFunAtPos(string text, string funcName)
        {
            var inputBox = GetCurrentInEditingFormulaInput();
            if (inputBox == null)
            {
                return;
            }

            //直接使用FormulaEditing_ReplaceSelectedTextAndFocus会导致界面控件全部消失，需要先冻结控件
            pnlInputControl.SuspendDrawing();
            try
            {
                this.FormulaEditig_SelectFunExpAtPos(funcName);
                this.FormulaEditing_ReplaceSelectedTextAndFocus(text);
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
            finally
            {
                //最后，恢复调用
                pnlInputControl.ResumeDrawing();
            }
        }

        /// <summary>
        /// False when no formula box is being edited; otherwise the decision uses the box text and
        /// caret position.
        /// </summary>
        public override bool FormulaEditing_UseWildcard()
        {
            var inputBox = GetCurrentInEditingFormulaInput();
            if (inputBox == null)
            {
                return false;
            }
            return UseWildcardImpl(inputBox.Text, inputBox.SelectionStart);
        }
        /// <summary>
        /// Rules are checked in order. The caret at 0 gives false; a preceding '=', '&gt;' or
        /// '&lt;' gives true; for example "A&gt;" with the caret at the end is true. Otherwise the
        /// formula is parsed: "Select" with an even second value (0, 2…) or "If" with second value
        /// 0 gives true. Anything else is decided by
        /// FormulaEditor.TryCheckFunctionParameterNeedStar, and a parse error gives false.
        /// </summary>
        private static bool UseWildcardImpl(string formulaText, int pos)
        {
            //插入值
            if (pos == 0)
            {
                return false;
            }
            // pos is a caret position, at most the text length, so pos − 1 indexes the character
            // just before the caret.
            char late = formulaText[pos - 1];
            //公式中比较符号下面匹配
            bool isComparison = late == '=' || late == '>' || late == '<';
            if (isComparison)
            {
                return true;
            }

            try
            {
                var displayAnalizer = new FormulaDisplay(formulaText);
                //Select系列函数的条件下面匹配（下面用的是节点的坐标，因此需要加上前置偏移量）
                Tuple<string,int> selectFunc = displayAnalizer.GetFuncNameAtPos(pos);
                if ("Select".Equals(selectFunc.Item1, StringComparison.OrdinalIgnoreCase) && selectFunc.Item2 % 2 == 0)
                {
                    return true;
                }

                if ("If".Equals(selectFunc.Item1, StringComparison.OrdinalIgnoreCase) && selectFunc.Item2 == 0)
                {
                    return true;
                }

                bool b;
                // Used only when neither Select nor If matched; if it cannot decide, the method
                // falls through to false.
                if (FormulaEditor.TryCheckFunctionParameterNeedStar(selectFunc.Item1, selectFunc.Item2, out b))
                {
                    return b;
                }
            }
            catch (FormulaException)
            {
                return false;
            }
            return false;
        }
    }
}
