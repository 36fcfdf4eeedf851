/*
 * Edits a LieBiaoKuang chart card in a dialog built on the data-source-formula form base. The
 * constructor keeps the caller's setting, and the overridden hooks build the right panel, fill it
 * from that setting, and create and refresh the preview. The right panel holds a chart-name text
 * box and one formula area. Both Preview and OK go through OnGetValidInput, which writes the
 * user's input into a clone, so the passed setting is never changed here. OK stores that clone in
 * InputData, which GetInputResult returns, and every preview refresh is followed by clearing the
 * list's row selection.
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
    /// 图表嵌入编辑窗口（列表框）
    /// </summary>
    public class ChartSettingEditForm_List : ChartSettingEditForm_DataSourceFormula
    {
        /// <summary>
        /// The caller's setting; it is read for initial values, cloning and the duplicate-name
        /// check, but never written to.
        /// </summary>
        protected Model.ChartCard_LieBiaoKuang _chartSetting;
        /// <summary>
        /// Created in OnInitPreviewControl and null before that, a case
        /// OnGetFormulaInputBoxBorderColor handles.
        /// </summary>
        protected ChartPanelBase _chartPreviewControl;
        protected C1.Win.C1Input.C1TextBox _chartNameInputBox;
        /// <summary>
        /// Height passed to AddInputRow_Empty for the spacer rows between groups in the right
        /// panel.
        /// </summary>
        protected const int EmptyRowHeight = 10;


        #region 公开接口
        /// <summary>
        /// 保存对话框的输出结果
        /// </summary>
        public Model.ChartCard_LieBiaoKuang InputData { get; private set; }

        /// <summary>
        /// 调用配置的输入对话框
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="owner"></param>
        public ChartSettingEditForm_List(Model.ChartCard_LieBiaoKuang setting, ChartEditor owner)
            : base(owner)
        {
            // Only the reference is stored; the controls and the preview are set up later in the
            // overridden hooks below.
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
            // The preview type follows the card's ChartCardType; no content is loaded here, the
            // first refresh comes from OnPrepareToShow.
            _chartPreviewControl = OnCreatePreviewControl(_chartSetting.ChartCardType);
            AddChartPreviewControl(_chartPreviewControl);
        }

        public override void FreeChartPanelControl(Action<ChartPanelBase> freeCallback)
        {
            // Hands the preview panel to the callback for release; it is null if
            // OnInitPreviewControl never ran.
            freeCallback(_chartPreviewControl);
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

            // Rows are stacked in call order: base group bar (85), spacer, name box (25), spacer,
            // data source group bar (70), a 5 px spacer, then the formula area.
            AddGroupBar_BaseInfo(settingData, "基础设置", 85);
            AddInputRow_Empty(settingData, EmptyRowHeight);
            // The returned box is kept so OnPopulateControlInitValue and OnGetValidInput can write
            // and read the chart name.
            _chartNameInputBox = AddInputArea_TextBox(settingData, "图表名称：", string.Empty, 25);

            AddInputRow_Empty(settingData, EmptyRowHeight);
            AddGroupBar_DataSource(settingData, "数据源", 70);
            AddInputRow_Empty(settingData, 5);
            // The only formula area is DefaultFormula; 335 sits in the slot where the ZhiBiaoKa
            // form passes its labelWidth.
            AddInputArea_FormulaInputArea(settingData, FormulaInputAreaType.DefaultFormula,
                25, 335, 0, -1, "数据源：");

            return settingData;
        }

        protected override void OnCreateFormulaInputAreaToolBar(
            FormulaInputAreaType inputAreaType, FormulatEditInputAreaData inputArea,
            int width, int height)
        {
            // Only the DefaultFormula area gets a toolbar; any other area type is left without
            // one.
            if (inputAreaType != FormulaInputAreaType.DefaultFormula)
            {
                return;
            }

            CreateFormulaInputAreaToolBar_TreeListAndFun(inputArea, width, height);
        }

        protected override Color OnGetFormulaInputBoxBorderColor()
        {
            // Before the preview exists, the top panel's back color is used instead.
            if (_chartPreviewControl == null)
            {
                return pnlTop.BackColor;
            }

            return _chartPreviewControl.BorderColor;
        }

        /// <summary>
        /// 初始化控件的默认值
        /// 如果是复制控件，使用复制控件的属性设置
        /// </summary>
        protected override void OnPopulateControlInitValue()
        {
            base.OnPopulateControlInitValue();

            if (!string.IsNullOrEmpty(_chartSetting.DataSourceFormula))
            {
                string valueFormula;
                // If the stored formula can't be converted for display, the raw stored text is
                // shown instead.
                if (!_owner.ConvertFormulaToDisplayString(_chartSetting.DataSourceFormula,
                    out valueFormula))
                {
                    valueFormula = _chartSetting.DataSourceFormula;
                }

                RichTextBoxEx inputBox = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
                inputBox.Text = valueFormula;
                // Setting Text from code is followed by an explicit call to the text-changed
                // handler, so its processing also runs for the loaded value.
                rtbFormulaInput_TextChanged(inputBox, EventArgs.Empty);
            }

            // 图表名称
            if (!string.IsNullOrEmpty(_chartSetting.ChartName))
            {
                _chartNameInputBox.Value = _chartSetting.ChartName;
            }
            else
            {
                // A null or empty stored name becomes an empty string, so the box never holds
                // null.
                _chartNameInputBox.Value = string.Empty ;
            }

        }

        protected override void OnPrepareToShow()
        {
            base.OnPrepareToShow();

            // A clone is refreshed into the preview so the caller's setting stays untouched.
            Model.ChartCard_LieBiaoKuang chartSetting = (Model.ChartCard_LieBiaoKuang)_chartSetting.Clone();
            SafeRefreshChartPreviewData(chartSetting);

            // 取消预览控件里的列表行选中
            ChartPanel_List listPanel = _chartPreviewControl as ChartPanel_List;
            // The as-cast gives null for other panel types, which skip the selection reset.
            if (listPanel != null)
            {
                listPanel.ListRenderControl.CancelSelectRow();
            }
        }
        #endregion

        #region 基础事件响应
        /// <summary>
        /// 确定按钮的响应事件
        /// </summary>
        protected override void OnButtonOkClick()
        {
            // Null means validation failed and focus has moved to the bad field, so the dialog
            // stays open.
            Model.ChartCard_LieBiaoKuang inputInfo = OnGetValidInput();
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
            Model.ChartCard_LieBiaoKuang inputInfo = OnGetValidInput();
            if (inputInfo == null)
            {
                return;
            }
            // The preview shows the validated clone, so unsaved edits appear without touching
            // _chartSetting.
            SafeRefreshChartPreviewData(inputInfo);

            // 取消预览控件里的列表行选中
            ChartPanel_List listPanel = _chartPreviewControl as ChartPanel_List;
            if (listPanel != null)
            {
                listPanel.ListRenderControl.CancelSelectRow();
            }
        }
        #endregion

        #region 功能操作
        /// <summary>
        /// 安全的刷新图表面板内容,报错不中断UI
        /// </summary>
        /// <param name="chartSetting"></param>
        protected void SafeRefreshChartPreviewData(Model.ChartCard_LieBiaoKuang chartSetting)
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
        protected virtual Model.ChartCard_LieBiaoKuang OnGetValidInput()
        {
            // Validation writes into a clone; on any failure the clone is dropped and null is
            // returned.
            Model.ChartCard_LieBiaoKuang resultInfo = (Model.ChartCard_LieBiaoKuang)_chartSetting.Clone();
            string strError;

            RichTextBoxEx inputBox = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
            string strExpression = inputBox.Text.Trim();
            if (strExpression.Length > 0)
            {
                string processFormulaResult;
                // Non-empty display text is converted back to stored form; on failure only the
                // formula box is focused here before returning null. Empty text is stored as an
                // empty formula.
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
            // strError holds the trimmed chart name, not an error text; for example "  Sales "
            // becomes "Sales", and all-blank input counts as empty.
            if (string.IsNullOrEmpty(strError))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    "图表名称不允许为空！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _chartNameInputBox.Focus();
                return null;
            }
            // Checked only after the emptiness test; the original setting is passed along with the
            // new name to IsChartNameRepeat.
            if (_owner.IsChartNameRepeat(strError, _chartSetting))
            {
                Galtetro.UI.Controls.MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error,
                    "图表名称重复了！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                _chartNameInputBox.Focus();
                return null;
            }
            resultInfo.ChartName = strError;

            // The clone carries the converted formula and the trimmed name; all other fields are
            // as cloned from _chartSetting.
            return resultInfo;
        }
        #endregion
    }
}
