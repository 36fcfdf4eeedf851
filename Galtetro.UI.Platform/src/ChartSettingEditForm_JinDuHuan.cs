/*
 * Provides the settings dialog for a ChartCard_JinDuHuan, where the data source formula is the
 * only editable field. On setup it creates a preview control, renders a clone of the incoming
 * setting, and lays out one data source group with a formula area. It then loads the stored
 * formula converted to its display form. OK and Preview both go through OnGetValidInput, which
 * converts the typed text back to a formula on a fresh clone. OK stores the result in InputData
 * and closes, while Preview only re-renders it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    public class ChartSettingEditForm_JinDuHuan : ChartSettingEditForm_DataSourceFormula
    {           
        protected Galtetro.Model.ChartCard_JinDuHuan _chartSetting;
        protected ChartPanelBase _chartPreviewControl;
        #region ChartSettingEditForm

        protected const int EmptyRowHeight = 10;

        /// <summary>
        /// Stays null until an OK click produces a valid setting, so GetInputResult returns null if
        /// the dialog closes any other way first.
        /// </summary>
        public Galtetro.Model.ChartCard_JinDuHuan InputData { get; private set; }
        public ChartSettingEditForm_JinDuHuan(Galtetro.Model.ChartCard_JinDuHuan setting, ChartEditor owner)
            : base( owner)
        {
            _chartSetting = setting;           
        }

        public override Model.ChartCard GetInputResult()
        {
            return InputData;
        }

        protected override void OnInitPreviewControl()
        {
            _chartPreviewControl = OnCreatePreviewControl( _chartSetting.ChartCardType);
            AddChartPreviewControl(_chartPreviewControl);

            Galtetro.Model.ChartCard_JinDuHuan clone = (Galtetro.Model.ChartCard_JinDuHuan)_chartSetting.Clone();
            SafeRefreshChartPreviewData(clone);
        }

        public override void FreeChartPanelControl(Action<ChartPanelBase> freeCallback)
        {
            freeCallback.Invoke(_chartPreviewControl);
        }

        protected override string OnGetChartTypeName()
        {
            var info = ChartTypeManager.GetChartTypeSetting(this._chartSetting.ChartCardType);
            if (info != null)
                return info.ChartTypeName;
            return null;
        }

        protected override RightPanelLayoutSetting OnGenerateRightPanelLayout()
        {
            RightPanelLayoutSetting layoutSetting = new RightPanelLayoutSetting();
            this.AddGroupBar_DataSource(layoutSetting, "数据源", 70);
            AddInputRow_Empty(layoutSetting, 5);
            AddInputArea_FormulaInputArea(layoutSetting, FormulaInputAreaType.DefaultFormula, 25, 405, 0, -1, "数据源：");
            return layoutSetting;
        }

        protected override void OnCreateFormulaInputAreaToolBar(FormulaInputAreaType inputAreaType, FormulatEditInputAreaData inputArea, int width, int height)
        {
            if (inputAreaType == FormulaInputAreaType.DefaultFormula)
            {
                this.CreateFormulaInputAreaToolBar_Fun(inputArea,  width, height);
            }
        }

        /// <summary>
        /// Before the preview control exists, the formula box borrows the top panel's background
        /// color; after that it matches the preview's border.
        /// </summary>
        protected override Color OnGetFormulaInputBoxBorderColor()
        {
            if (this._chartPreviewControl == null)
                return this.pnlTop.BackColor;
            return this._chartPreviewControl.BorderColor;
        }
        protected override void OnPopulateControlInitValue()
        {
            base.OnPopulateControlInitValue();
            if (!string.IsNullOrEmpty(this._chartSetting.DataSourceFormula))
            {
                string displayFormula;
                // If the stored formula cannot be converted, the raw formula text is shown
                // instead, so the field is not left blank.
                if (!this._owner.ConvertFormulaToDisplayString(this._chartSetting.DataSourceFormula, out displayFormula))
                    displayFormula = this._chartSetting.DataSourceFormula;
                var rtbFormulaInput = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
                rtbFormulaInput.Text = displayFormula;
                // Setting Text from code is followed by a direct call to the text-changed handler
                // so the base form's handling runs for the loaded formula.
                rtbFormulaInput_TextChanged(rtbFormulaInput, EventArgs.Empty);
            }
           
        }
        protected override void OnButtonOkClick()
        {
            var newSetting = OnGetValidInput();
            // A null result means validation failed and focus has already moved to the formula
            // box, so the dialog stays open.
            if (newSetting == null)
                return;

            this.DialogResult = DialogResult.OK;
            this.InputData = newSetting;
            this.Close();
        }
        protected override void OnButtonPreviewClick()
        {
            var newSetting = OnGetValidInput();
            if (newSetting == null) 
                return;

            SafeRefreshChartPreviewData(newSetting);
        }

        /// <summary>
        /// Clears the last render before asking the owner to draw the new setting. Any exception is
        /// caught and discarded, so a failed render leaves the dialog usable.
        /// </summary>
        protected void SafeRefreshChartPreviewData(Galtetro.Model.ChartCard_JinDuHuan chartSetting)
        {
            try
            {
                this._chartPreviewControl.ClearPreviousRenderData();
                _owner.RefreshChartPanelContent( _chartPreviewControl, chartSetting);
            }
            catch (Exception)
            {
            }
        }

        protected virtual Galtetro.Model.ChartCard_JinDuHuan OnGetValidInput()
        {
            Galtetro.Model.ChartCard_JinDuHuan newSetting = (Galtetro.Model.ChartCard_JinDuHuan)this._chartSetting.Clone();
            RichTextBoxEx rtbFormulaInput = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
            // Text is trimmed first, so whitespace-only input counts as empty and is stored as an
            // empty formula without conversion. For non-empty text, a failed conversion focuses
            // the box and returns null, which both button handlers treat as invalid.
            string dataSourceFormula = rtbFormulaInput.Text.Trim();
            if (dataSourceFormula.Length > 0)
            {
                string formula;
                if (!this._owner.ConvertDisplayStringToFormula(dataSourceFormula, out formula))
                {
                    rtbFormulaInput.Focus();
                    return null;
                }
                dataSourceFormula = formula;
            }

            newSetting.DataSourceFormula = dataSourceFormula;

           

            return newSetting;
        }
        #endregion ChartSettingEditForm
    }

}
