/*
 * Edits a button-group chart card in a dialog whose base form drives the flow through the On...
 * overrides: it creates the preview panel, builds the right-hand layout (chart name, button width
 * and height, data source formula), then fills the controls from _chartSetting and refreshes the
 * preview before showing. Preview and OK both run OnGetValidInput, which edits a clone of
 * _chartSetting field by field and returns null at the first bad value. Only OK stores the result
 * in InputData and closes the dialog. Every preview refresh goes through
 * SafeRefreshChartPreviewData, which swallows errors, and is followed by clearing any selected
 * button in the preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Input;
using System.Web;
using C1.Win.C1SplitContainer;
using C1.Win.C1Command;

using Galtetro.UI.Controls;
using C1.Win.C1Report;
using Newtonsoft.Json;

using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表嵌入编辑窗口（按钮组）
    /// </summary>
    public class ChartSettingEditForm_ButtonGroup : ChartSettingEditForm_DataSourceFormula
    {
        /// <summary>
        /// The caller's button group setting; only clones are edited or previewed.
        /// </summary>
        protected Model.ChartCard_AnNiuZu _chartSetting;
        /// <summary>
        /// Set in OnInitPreviewControl and null before that; read by the preview refreshes, the
        /// formula box border colour and FreeChartPanelControl.
        /// </summary>
        protected ChartPanelBase _chartPreviewControl;
        // 图表名称
        protected C1.Win.C1Input.C1TextBox _chartNameInputBox;
        // 按钮宽度
        protected C1.Win.C1Input.C1TextBox _buttonWidthInputBox;
        // 按钮高度
        protected C1.Win.C1Input.C1TextBox _buttonHeightInputBox;
        /// <summary>
        /// Pixel height of the spacer rows placed between layout blocks.
        /// </summary>
        protected const int EmptyRowHeight = 10;


        #region 公开接口
        /// <summary>
        /// 保存对话框的输出结果
        /// </summary>
        public Model.ChartCard_AnNiuZu InputData { get; private set; }

        /// <summary>
        /// 调用配置的输入对话框
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="owner"></param>
        public ChartSettingEditForm_ButtonGroup(Model.ChartCard_AnNiuZu setting, ChartEditor owner)
            : base(owner)
        {
            // Only the reference is kept; the base form later builds the controls through the
            // overrides, which dereference this field, so it must not be null.
            _chartSetting = setting;
        }

        /// <summary>
        /// 返回用户输入的配置信息 
        /// </summary>
        /// <returns></returns>
        public override Model.ChartCard GetInputResult()
        {
            // Stays null unless OK passed validation, so a cancelled or closed dialog yields null.
            return InputData;
        }
        #endregion

        #region 基础控制元素响应
        protected override void OnInitPreviewControl()
        {
            // The panel kind is chosen by card type; it gets no data here, and its first refresh
            // happens in OnPrepareToShow.
            _chartPreviewControl = OnCreatePreviewControl(_chartSetting.ChartCardType);
            AddChartPreviewControl(_chartPreviewControl);
        }

        public override void FreeChartPanelControl(Action<ChartPanelBase> freeCallback)
        {
            // The callback receives the preview panel, which is null if OnInitPreviewControl never
            // ran.
            freeCallback(_chartPreviewControl);
        }


        protected override string OnGetChartTypeName()
        {
            // Returns null when the card type has no registered setting, so the caller must accept
            // a missing name.
            ChartTypeSetting chartTypeSetting =
                ChartTypeManager.GetChartTypeSetting(_chartSetting.ChartCardType);
            if (chartTypeSetting != null)
            {
                return chartTypeSetting.ChartTypeName;
            }
            return null;
        }

        /// <summary>
        /// 创建右侧面板的布局结构
        /// </summary>
        protected override ChartSettingEditFormBase.RightPanelLayoutSetting OnGenerateRightPanelLayout()
        {
            // Blocks appear top to bottom in the order these calls add them.
            ChartSettingEditFormBase.RightPanelLayoutSetting settingData = new ChartSettingEditFormBase.RightPanelLayoutSetting();

            // 85 and the later 70 are the pixel heights of the base info and data source blocks.
            AddGroupBar_BaseInfo(settingData, "基础设置", 85);
            AddInputRow_Empty(settingData, EmptyRowHeight);
            _chartNameInputBox = AddInputArea_TextBox(settingData, "图表名称：", string.Empty, 25);

            AddInputRow_Empty(settingData, EmptyRowHeight);
            // The size row sits in the base info block, between the name and the data source
            // block.
            AddInputRow_ButtonSize(settingData, 25);

      

            AddInputRow_Empty(settingData, EmptyRowHeight);
            AddGroupBar_DataSource(settingData, "数据源", 70);
            AddInputRow_Empty(settingData, 5);
            // Label width 300 here, against 335 for the list form.
            AddInputArea_FormulaInputArea(settingData, FormulaInputAreaType.DefaultFormula,
                25, 300, 0, -1, "数据源：");
            return settingData;
        }

        /// <summary>
        /// 添加按钮宽高度输入框
        /// </summary>
        /// <param name="layoutSetting"></param>
        /// <param name="height"></param>
        protected void AddInputRow_ButtonSize(ChartSettingEditFormBase.RightPanelLayoutSetting layoutSetting,
            int height = 25)
        {
            // Three columns: the first at its default width, the label in the second, and width
            // and height inputs side by side in the third.
            ChartSettingEditFormBase.RightPanelLayoutSetting.LayoutTable layoutTable =
                layoutSetting.AddLayoutTable(0, 3);
            // The first two columns take the base form's default widths, so this row lines up with
            // the rows built by AddInputArea_TextBox.
            layoutTable.Columns[0].Width = this.GetLayoutTableFirstColumDefaultWidth();
            layoutTable.Columns[1].Width = this.GetLayoutTableSecondColumDefaultWidth();
            
            // Row index of the single row this table gets; both cells below are looked up in row
            // 0.
            int nIndex = 0;

            // The third column takes its default width and must hold both labels and both inputs
            // placed below.
            layoutTable.Columns[2].Width = this.GetLayoutTableThreeColumnDefaultWidth();

            // Fixed pixel sizes for the short "宽"/"高" labels and the two number boxes.
            int nDefaultLabelTextWidth = 20;
            int nDefaultInputTextHeight = 20;
            int nDefaultInputTextWidth = 60;

            // The row height also drives the vertical centring of every control placed below.
            ChartSettingEditFormBase.RightPanelLayoutSetting.LayoutRow row = layoutTable.AddRow();
            row.Height = height;

            // This label is as wide as column 1, so it fills its cell.
            C1.Win.C1Input.C1Label label = CreateControl_Label("按钮大小：",
                layoutTable.Columns[1].Width, height);

            // The width and height labels use the same fixed 20 px width, so each one advances the
            // left offset by the same amount.
            C1.Win.C1Input.C1Label labelWidth = CreateControl_Label(
                "宽", nDefaultLabelTextWidth, height);

            C1.Win.C1Input.C1Label labelHeight = CreateControl_Label(
                "高", nDefaultLabelTextWidth, height);

            // The defaults "100" and "300" are replaced by the setting's values in
            // OnPopulateControlInitValue.
            _buttonWidthInputBox = CreateControl_NumberInput("100",
                nDefaultInputTextWidth, nDefaultInputTextHeight);

            _buttonHeightInputBox = CreateControl_NumberInput("300",
                nDefaultInputTextWidth, nDefaultInputTextHeight);

            // Column 1 of row 0 holds only the "按钮大小：" label.
            ChartSettingEditFormBase.RightPanelLayoutSetting.LayoutTableCell cell = layoutTable.GetCell(nIndex, 1);

            // Labels are centred vertically in the row: (25 - label height) / 2.
            cell.AddControl(label, 0, (row.Height - label.Height) / 2);

            // Column 2 holds the width pair and then the height pair, placed left to right.
            ChartSettingEditFormBase.RightPanelLayoutSetting.LayoutTableCell cell2 = layoutTable.GetCell(nIndex, 2);
            // Starts 3 px left to line up with the cell edge; each step adds the control width
            // plus a gap of 10 after a label or 20 after an input.
            int nLeftStart = -3;
            // Placed at the current left offset, then the offset grows by the width just used.
            cell2.AddControl(labelWidth, nLeftStart, (row.Height - labelWidth.Height) / 2);
            // With the requested sizes the offsets run -3, then -3+20+10 = 27 for the width box,
            // 27+60+20 = 107 for "高", and 107+20+10 = 137 for the height box.
            nLeftStart += labelWidth.Width + 10;

            // Inputs sit 2 px above centre; with height 20 in a 25 row that is (25-20)/2-2 = 0.
            cell2.AddControl(_buttonWidthInputBox, nLeftStart, (row.Height - _buttonWidthInputBox.Height) / 2 - 2);
            // The wider 20 px gap after the box separates the width pair from the height pair.
            nLeftStart += _buttonWidthInputBox.Width + 20;

            cell2.AddControl(labelHeight, nLeftStart, (row.Height - labelHeight.Height) / 2);
            nLeftStart += labelHeight.Width + 10;

            // The offset is not advanced after the last control, as nothing follows it.
            cell2.AddControl(_buttonHeightInputBox, nLeftStart, (row.Height - _buttonHeightInputBox.Height) / 2 - 2);

        }

        /// <summary>
        /// 初始化控件的默认值
        /// 如果是复制控件，使用复制控件的属性设置
        /// </summary>
        protected override void OnPopulateControlInitValue()
        {
            // The base runs first so the formula input areas exist before they are filled below.
            base.OnPopulateControlInitValue();

            // An empty stored formula leaves the box as the base set it up.
            if (!string.IsNullOrEmpty(_chartSetting.DataSourceFormula))
            {
                string valueFormula;
                // If the stored formula cannot be turned into display text, the raw stored text is
                // shown instead so nothing is lost.
                if (!_owner.ConvertFormulaToDisplayString(_chartSetting.DataSourceFormula,
                    out valueFormula))
                {
                    valueFormula = _chartSetting.DataSourceFormula;
                }

                RichTextBoxEx inputBox = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
                inputBox.Text = valueFormula;
                // The text-changed handler is called directly after setting Text in code, so the
                // box is updated the same way it is when typing.
                rtbFormulaInput_TextChanged(inputBox, EventArgs.Empty);
            }

            // 图表名称
            if (!string.IsNullOrEmpty(_chartSetting.ChartName))
            {
                // An empty string rather than null is set, so the name box always holds a string
                // value.
                _chartNameInputBox.Value = _chartSetting.ChartName;
            }
            else
            {
                _chartNameInputBox.Value = string.Empty ;
            }

            // 按钮宽度
            _buttonWidthInputBox.Value = _chartSetting.ButtonWidth;

            // 按钮高度
            _buttonHeightInputBox.Value = _chartSetting.ButtonHeight;
        }

        protected override void OnPrepareToShow()
        {
            base.OnPrepareToShow();

            // Clone so the preview never changes the caller's setting.
            Model.ChartCard_AnNiuZu chartSetting = (Model.ChartCard_AnNiuZu)_chartSetting.Clone();
            SafeRefreshChartPreviewData(chartSetting);

            // 取消预览控件里的列表行选中
            ChartPanel_ButtonGroup chartPanel = _chartPreviewControl as ChartPanel_ButtonGroup;
            if (chartPanel != null)
            {
                // Clears any button the refresh left selected, so the preview shows no button
                // selected.
                chartPanel.ButtonRenderControl.CancelSelectButton();
            }
        }

        protected override void OnCreateFormulaInputAreaToolBar(
            FormulaInputAreaType inputAreaType, FormulatEditInputAreaData inputArea,
            int width, int height)
        {
            // Any other area type gets no toolbar.
            if (inputAreaType != FormulaInputAreaType.DefaultFormula)
            {
                return;
            }

            // The button group gets only the function toolbar, not the tree-list one.
            CreateFormulaInputAreaToolBar_Fun(inputArea, width, height);
        }

        protected override Color OnGetFormulaInputBoxBorderColor()
        {
            // Before the preview exists, the top panel colour is used for the border.
            if (_chartPreviewControl == null)
            {
                return pnlTop.BackColor;
            }

            return _chartPreviewControl.BorderColor;
        }
        #endregion

        #region 基础事件响应
        /// <summary>
        /// 确定按钮的响应事件
        /// </summary>
        protected override void OnButtonOkClick()
        {
            // Validation shows its own message and focuses the bad box; null means the dialog
            // stays open.
            Model.ChartCard_AnNiuZu inputInfo = OnGetValidInput();
            if (inputInfo == null)
            {
                return;
            }

            // 关闭表单
            this.DialogResult = DialogResult.OK;
            // InputData is set before Close so whoever reads the result after the dialog closes
            // sees it.
            this.InputData = inputInfo;
            this.Close();
        }

        /// <summary>
        /// 预览按钮的响应事件
        /// </summary>
        protected override void OnButtonPreviewClick()
        {
            // Preview uses the same validation as OK, so invalid input is never previewed; a valid
            // result is not kept as InputData.
            Model.ChartCard_AnNiuZu inputInfo = OnGetValidInput();
            if (inputInfo == null)
            {
                return;
            }
            // The validated result is itself a clone, so previewing leaves _chartSetting
            // unchanged.
            SafeRefreshChartPreviewData(inputInfo);

            // 取消预览控件里的列表行选中
            ChartPanel_ButtonGroup chartPanel = _chartPreviewControl as ChartPanel_ButtonGroup;
            if (chartPanel != null)
            {
                chartPanel.ButtonRenderControl.CancelSelectButton();
            }
        }
        #endregion

        #region 功能操作
        /// <summary>
        /// 安全的刷新图表面板内容,报错不中断UI
        /// </summary>
        /// <param name="chartSetting"></param>
        protected void SafeRefreshChartPreviewData(Model.ChartCard_AnNiuZu chartSetting)
        {
            // Any error from the refresh is dropped so a bad formula cannot break the dialog; the
            // preview keeps its last state.
            try
            {
                _owner.RefreshChartPanelContent(_chartPreviewControl, chartSetting);
            }
            catch (Exception e)
            {
                // 吃掉异常，不要影响UI操作
            }
        }

        /// <summary>
        /// 获取控件的输入合法值
        /// </summary>
        /// <returns>输入无误则返回有效值，否则返回NULL，并弹出错误提示</returns>
        protected virtual Model.ChartCard_AnNiuZu OnGetValidInput()
        {
            // Clone keeps other fields; fields are filled in order and the first failure returns
            // null.
            Model.ChartCard_AnNiuZu resultInfo = (Model.ChartCard_AnNiuZu)_chartSetting.Clone();
            // Holds each field's trimmed text in turn, not an error message.
            string strError;

            RichTextBoxEx inputBox = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
            // An empty box skips conversion and stores an empty formula, so a card can be saved
            // without a data source.
            string strExpression = inputBox.Text.Trim();
            if (strExpression.Length > 0)
            {
                string processFormulaResult;
                // On conversion failure this code focuses the box and returns null without showing
                // a message of its own.
                if (!_owner.ConvertDisplayStringToFormula(strExpression, out processFormulaResult))
                {
                    inputBox.Focus();
                    return null;
                }

                strExpression = processFormulaResult;
            }

            resultInfo.DataSourceFormula = strExpression;


            // 图表名称
            strError = _chartNameInputBox.Text.Trim();
            // A name made only of spaces trims to empty and is rejected.
            if (string.IsNullOrEmpty(strError))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    "图表名称不允许为空！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _chartNameInputBox.Focus();
                return null;
            }
            // Same duplicate rule as the list form; the card's own setting is passed in.
            if (_owner.IsChartNameRepeat(strError, _chartSetting))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    "图表名称重复了！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _chartNameInputBox.Focus();
                return null;
            }

            resultInfo.ChartName = strError;

            // 按钮的宽度
            strError = _buttonWidthInputBox.Text.Trim();
            // The text is checked rather than the box value, so a cleared box gets its own
            // message.
            if (string.IsNullOrEmpty(strError))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    "按钮的宽度不允许为空！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonWidthInputBox.Focus();
                return null;
            }

            int nButtonWidth;
            // TryParse also fails on values beyond the int range, so those get the not-an-integer
            // message.
            if (!Int32.TryParse(strError, out nButtonWidth))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    strError + "不是有效的整数值！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonWidthInputBox.Focus();
                return null;
            }

            // Width must be between 10 and 1000 inclusive; 10 and 1000 pass, 9 and 1001 fail.
            int nMinWidth = 10;
            int nMaxWidth = 1000;
            if (nButtonWidth < nMinWidth)
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    string.Format("按钮的宽度不允许小于{0}！", nMinWidth),
                      System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonWidthInputBox.Focus();
                return null;
            }
            if (nButtonWidth > nMaxWidth)
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    string.Format("按钮的宽度不允许大于{0}！", nMaxWidth),
                      System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonWidthInputBox.Focus();
                return null;
            }

            resultInfo.ButtonWidth = nButtonWidth;



            // 按钮的高度
            strError = _buttonHeightInputBox.Text.Trim();
            if (string.IsNullOrEmpty(strError))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    "按钮的高度不允许为空！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonHeightInputBox.Focus();
                return null;
            }

            int nButtonHeight;
            // Parsing and its failure message follow the same rules as for the width.
            if (!Int32.TryParse(strError, out nButtonHeight))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    strError + "不是有效的整数值！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonHeightInputBox.Focus();
                return null;
            }

            // Height has the same 10 to 1000 inclusive range as width.
            int nMinHeight = 10;
            int nMaxHeight = 1000;
            if (nButtonHeight < nMinHeight)
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    string.Format("按钮的高度不允许小于{0}！", nMinWidth),
                      System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonHeightInputBox.Focus();
                return null;
            }
            if (nButtonHeight > nMaxHeight)
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    string.Format("按钮的高度不允许大于{0}！", nMaxHeight),
                      System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _buttonHeightInputBox.Focus();
                return null;
            }

            // Height is written last, so the result only returns with every field checked.
            resultInfo.ButtonHeight = nButtonHeight;
            return resultInfo;
        }
        #endregion
    }
}
