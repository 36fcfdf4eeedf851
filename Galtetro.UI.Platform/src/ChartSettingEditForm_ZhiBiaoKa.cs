/*
 * Edits a ZhiBiaoKa chart card in a dialog with two formula areas: DefaultFormula, stored as
 * MainTextFormula, and SecondrayFormula, stored as SecondrayTextFormula. The overridden hooks
 * build the layout, give both areas a function toolbar, fill them from the caller's setting and
 * create the preview. The preview is refreshed with a clone right after it is created and again
 * before the dialog is shown. OnGetValidInput converts each area's text back into a formula on a
 * clone; Preview refreshes with that clone and OK stores it in InputData for GetInputResult. Three
 * click handlers insert Table() or TableH() at the caret, or open the other-functions menu for the
 * area being edited.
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

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表嵌入编辑窗口（指标卡）
    /// </summary>
    public class ChartSettingEditForm_ZhiBiaoKa : ChartSettingEditForm_DataSourceFormula
    {
        /// <summary>
        /// The caller's setting; it is only read and cloned here, never modified.
        /// </summary>
        protected Model.ChartCard_ZhiBiaoKa _chartSetting;
        /// <summary>
        /// Created in OnInitPreviewControl and null before that, a case
        /// OnGetFormulaInputBoxBorderColor handles.
        /// </summary>
        protected ChartPanelBase _chartPreviewControl;
        /// <summary>
        /// Height for spacer rows between groups in the right panel.
        /// </summary>
        protected const int EmptyRowHeight = 10;


        #region 公开接口
        /// <summary>
        /// 保存对话框的输出结果
        /// </summary>
        public Model.ChartCard_ZhiBiaoKa InputData { get; private set; }

        /// <summary>
        /// 调用配置的输入对话框
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="owner"></param>
        public ChartSettingEditForm_ZhiBiaoKa(Model.ChartCard_ZhiBiaoKa setting, ChartEditor owner)
            : base(owner)
        {
            // Only the reference is stored; controls and the preview are built later in the
            // overridden hooks.
            _chartSetting = setting;
        }

        /// <summary>
        /// 返回用户输入的配置信息 
        /// </summary>
        /// <returns></returns>
        public override Model.ChartCard GetInputResult()
        {
            // Null until OK passes validation, so a dialog closed any other way yields null.
            return InputData;
        }
        #endregion

        #region 基础控制元素响应
        protected override void OnInitPreviewControl()
        {
            // Unlike the list form, the preview is filled right after it is created, not only in
            // OnPrepareToShow.
            _chartPreviewControl = OnCreatePreviewControl(_chartSetting.ChartCardType);
            AddChartPreviewControl(_chartPreviewControl);

            //===============使用副本用户预览，避免修改直接修改原配置数据 ================== 
            Model.ChartCard_ZhiBiaoKa chartSetting = (Model.ChartCard_ZhiBiaoKa)_chartSetting.Clone();
            SafeRefreshChartPreviewData(chartSetting);
        }

        protected override string OnGetChartTypeName()
        {
            ChartTypeSetting chartTypeSetting =
                ChartTypeManager.GetChartTypeSetting(_chartSetting.ChartCardType);
            // Null when ChartTypeManager has no entry for this card type.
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
            ChartSettingEditFormBase.RightPanelLayoutSetting settingData = new ChartSettingEditFormBase.RightPanelLayoutSetting();
            // One value is used for both formula areas, so their two rows are laid out alike.
            int labelWidth = 165;
            // Layout in call order: value group bar (110), 5 px spacer, DefaultFormula area, 20 px
            // spacer, description group bar (120), 5 px spacer, SecondrayFormula area.
            AddGroupBar_DataSource(settingData, "指标值数据源", 110);
            AddInputRow_Empty(settingData, 5);
            AddInputArea_FormulaInputArea(settingData, FormulaInputAreaType.DefaultFormula,
                25, labelWidth, 0, -1, "数据源：");

            AddInputRow_Empty(settingData, 20);
            AddGroupBar_DataSource(settingData, "指标说明数据源", 120);
            AddInputRow_Empty(settingData, 5);
            AddInputArea_FormulaInputArea(settingData, FormulaInputAreaType.SecondrayFormula,
                25, labelWidth, 0, -1, "数据源：");
            return settingData;
        }

        protected override void OnCreateFormulaInputAreaToolBar(
            FormulaInputAreaType inputAreaType, FormulatEditInputAreaData inputArea,
            int width, int height)
        {
            // Both formula areas get the function toolbar; any other area type gets none.
            if (inputAreaType != FormulaInputAreaType.DefaultFormula &&
                inputAreaType != FormulaInputAreaType.SecondrayFormula)
            {
                return;
            }

            CreateFormulaInputAreaToolBar_Fun(inputArea, width, height);
        }

        protected override Color OnGetFormulaInputBoxBorderColor()
        {
            if (_chartPreviewControl == null)
            {
                // Before the preview exists, the top panel's back color is used instead.
                return pnlTop.BackColor;
            }

            return _chartPreviewControl.BorderColor;
        }

        protected override void OnInitToolBarContextMenu()
        {
            // The base setup runs first and the loop only adds to what it built.
            base.OnInitToolBarContextMenu();

            foreach (FormulatEditInputAreaData inputArea in _formulaInputList)
            {
                // Only SecondrayFormula areas that have an other-functions menu are filled, each
                // with its own input box; areas of other types and those with a null menu are
                // skipped.
                if (inputArea._inputAreaType != FormulaInputAreaType.SecondrayFormula ||
                    inputArea._ctxOtherFun == null)
                {
                    continue;
                }

                PopulateOtherFunctionsToContextMenu(inputArea._formulaInputBox,
                    inputArea._ctxOtherFun);
            }
        }

        private void CmdDataTable_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            // Only a C1Command sender is handled; anything else is ignored.
            C1.Win.C1Command.C1Command cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }

            // Inserts into whichever formula area is being edited; if there is none, nothing
            // happens.
            FormulatEditInputAreaData inputArea = GetCurrentInEditingFormulaInputArea();
            if (inputArea == null)
            {
                return;
            }
            
            // Assigning SelectedText replaces any selection and puts the caret after the inserted
            // text with zero selection length, so the next line moves it back by one.
            inputArea._formulaInputBox.SelectedText = "Table()";
            // Example: caret at 5, inserting "Table()" (7 chars) leaves the caret at 12; 12 + 0 -
            // 1 = 11 puts it between the parentheses.
            inputArea._formulaInputBox.SelectionStart =
                inputArea._formulaInputBox.SelectionStart +
                inputArea._formulaInputBox.SelectionLength - 1;
        }

        private void CmdDataTableH_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            C1.Win.C1Command.C1Command cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }

            // 获取当前鼠标焦点所在输入控件
            FormulatEditInputAreaData inputArea = GetCurrentInEditingFormulaInputArea();
            if (inputArea == null)
            {
                return;
            }

            // Same caret step as for Table(): after "TableH()" the caret ends up between the
            // parentheses.
            inputArea._formulaInputBox.SelectedText = "TableH()";
            inputArea._formulaInputBox.SelectionStart =
                inputArea._formulaInputBox.SelectionStart +
                inputArea._formulaInputBox.SelectionLength - 1;
        }

        /// <summary>
        /// 命令按钮：显示其他函数菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdOtherFunc_Main_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
        {
            C1.Win.C1Command.C1Command cmd = sender as C1.Win.C1Command.C1Command;
            if (cmd == null)
            {
                return;
            }

            FormulatEditInputAreaData inputArea = GetCurrentInEditingFormulaInputArea();
            // The menu comes from the area being edited, so an area without one shows nothing.
            if (inputArea == null || inputArea._ctxOtherFun == null)
            {
                return;
            }

            // The menu is anchored to the DefaultFormula area's function toolbar even when the
            // secondary area is being edited; without that toolbar nothing is shown.
            FormulatEditInputAreaData defaultInputArea = GetFormualInputArea(FormulaInputAreaType.DefaultFormula);
            if (defaultInputArea == null || defaultInputArea._functionToolBar == null)
            {
                return;
            }

            // The cursor's screen position is converted to the toolbar's client coordinates so the
            // menu opens at the pointer.
            inputArea._ctxOtherFun.ShowContextMenu(defaultInputArea._functionToolBar,
                defaultInputArea._functionToolBar.PointToClient(
                System.Windows.Forms.Cursor.Position));
        }

        /// <summary>
        /// 初始化控件的默认值
        /// 如果是复制控件，使用复制控件的属性设置
        /// </summary>
        protected override void OnPopulateControlInitValue()
        {
            base.OnPopulateControlInitValue();

            // A stored formula is converted to display text, and the raw formula is shown if that
            // fails; a null or empty formula leaves the box as the base left it.
            if (!string.IsNullOrEmpty(_chartSetting.MainTextFormula))
            {
                string valueFormula;
                if (!_owner.ConvertFormulaToDisplayString(
                    _chartSetting.MainTextFormula, out valueFormula))
                {
                    valueFormula = _chartSetting.MainTextFormula;
                }

                FormulatEditInputAreaData inputArea = GetFormualInputArea(FormulaInputAreaType.DefaultFormula);
                SingleBorderRichTextBox inputBox = inputArea._formulaInputBox;
                inputBox.Text = valueFormula;
                // Setting Text from code is followed by an explicit call to the text-changed
                // handler, so its processing also runs for the loaded value.
                rtbFormulaInput_TextChanged(inputBox, EventArgs.Empty);
            }

            // The secondary formula takes the same path into the SecondrayFormula area.
            if (!string.IsNullOrEmpty(_chartSetting.SecondrayTextFormula))
            {
                string secondrayFormula;
                if (!_owner.ConvertFormulaToDisplayString(
                    _chartSetting.SecondrayTextFormula, out secondrayFormula))
                {
                    secondrayFormula = _chartSetting.SecondrayTextFormula;
                }

                FormulatEditInputAreaData inputArea = GetFormualInputArea(FormulaInputAreaType.SecondrayFormula);
                SingleBorderRichTextBox inputBox = inputArea._formulaInputBox;
                inputBox.Text = secondrayFormula;
                rtbFormulaInput_TextChanged(inputBox, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 确定按钮的响应事件
        /// </summary>
        protected override void OnButtonOkClick()
        {
            // Null means a formula failed to convert and its box now has focus, so the dialog
            // stays open.
            Model.ChartCard_ZhiBiaoKa inputInfo = OnGetValidInput();
            if (inputInfo == null)
            {
                return;
            }

            // 关闭表单
            this.DialogResult = DialogResult.OK;
            // InputData is set before Close so that GetInputResult returns the validated clone
            // once the dialog has returned OK.
            this.InputData = inputInfo;
            this.Close();
        }

        /// <summary>
        /// 预览按钮的响应事件
        /// </summary>
        protected override void OnButtonPreviewClick()
        {
            Model.ChartCard_ZhiBiaoKa inputInfo = OnGetValidInput();
            if (inputInfo == null)
            {
                return;
            }
            // The preview shows the validated clone, so unsaved edits appear without touching
            // _chartSetting.
            SafeRefreshChartPreviewData(inputInfo);
        }

        /// <summary>
        /// 在显示前刷新预览信息
        /// </summary>
        protected override void OnPrepareToShow()
        {
            base.OnPrepareToShow();

            Model.ChartCard_ZhiBiaoKa chartSetting = (Model.ChartCard_ZhiBiaoKa)_chartSetting.Clone();
            // Refreshes from a clone of the unedited setting, repeating the load done when the
            // preview was created.
            SafeRefreshChartPreviewData(chartSetting);
        }
        #endregion

        #region 功能操作
        /// <summary>
        /// 安全的刷新图表面板内容,报错不中断UI
        /// </summary>
        /// <param name="chartSetting"></param>
        protected void SafeRefreshChartPreviewData(Model.ChartCard_ZhiBiaoKa chartSetting)
        {
            try
            {
                // Any exception from the refresh is caught and discarded with no message, so the
                // dialog keeps running.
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
        protected virtual Model.ChartCard_ZhiBiaoKa OnGetValidInput()
        {
            // Both formulas are written into a clone; if either conversion fails, the clone is
            // dropped and null is returned.
            Model.ChartCard_ZhiBiaoKa resultInfo = (Model.ChartCard_ZhiBiaoKa)_chartSetting.Clone();

            FormulatEditInputAreaData inputArea = GetFormualInputArea(FormulaInputAreaType.DefaultFormula);
            SingleBorderRichTextBox inputBox = inputArea._formulaInputBox;
            string strExpression = inputBox.Text.Trim();
            if (strExpression.Length > 0)
            {
                string processFormulaResult;
                // Non-empty text is converted from display form back to stored form; empty text is
                // stored as an empty formula without conversion.
                if (!_owner.ConvertDisplayStringToFormula(strExpression, out processFormulaResult))
                {
                    inputBox.Focus();
                    return null;
                }

                strExpression = processFormulaResult;
            }
            resultInfo.MainTextFormula = strExpression;


            // The secondary area is checked only after the main one passed, so a failure in the
            // main formula takes focus first.
            inputArea = GetFormualInputArea(FormulaInputAreaType.SecondrayFormula);
            inputBox = inputArea._formulaInputBox;
            string strApiExpression = inputBox.Text.Trim();
            if (strApiExpression.Length > 0)
            {
                string processFormulaResult;
                if (!_owner.ConvertDisplayStringToFormula(strApiExpression, out processFormulaResult))
                {
                    inputBox.Focus();
                    return null;
                }

                strApiExpression = processFormulaResult;
            }
            resultInfo.SecondrayTextFormula = strApiExpression;

            // Unlike the list form, no name is checked; only the two formulas differ from the
            // cloned setting.
            return resultInfo;
        }
        #endregion
    }
}
