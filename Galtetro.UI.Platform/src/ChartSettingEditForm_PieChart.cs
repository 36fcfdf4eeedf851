/*
 * Provides the pie chart settings dialog, covering label content, label position, legend and the
 * data source formula. The layout creates three content checkboxes before the position combo, and
 * the combo is enabled only while any checkbox is checked. On load, the stored formula, legend,
 * content flags and label position are pushed into the controls. OnGetValidInput reads them back
 * onto a clone; OK keeps that result in InputData and closes, while Preview re-renders it.
 * Subclasses can replace the position options or run code before the first preview render.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    public class ChartSettingEditForm_PieChart : ChartSettingEditForm_DataSourceFormula
    {           
        protected Galtetro.Model.ChartCard_Pie _chartSetting;
        protected ChartPanelBase _chartPreviewControl;
        protected C1.Win.C1Input.C1ComboBox _dataLabelPostionCombox;
        protected C1.Win.C1Input.C1Label _dataLabelPostionComboxLabel;
        /// <summary>
        /// Indices are fixed: 0 is category name, 1 is value and 2 is percentage; both populate and
        /// validation rely on this order.
        /// </summary>
        protected C1.Win.C1Input.C1CheckBox[] _dataLabelContextCheckBox;
        protected C1.Win.C1Input.C1ComboBox _showGridLineCombox;
        #region ChartSettingEditForm

        protected const int EmptyRowHeight = 10;

        public Galtetro.Model.ChartCard_Pie InputData { get; private set; }
        public ChartSettingEditForm_PieChart(Galtetro.Model.ChartCard_Pie setting, ChartEditor owner)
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
            // Runs after the preview control is added and before its first data render; the base
            // version does nothing.
            BeforeInitPreviewControlData();

            Galtetro.Model.ChartCard_Pie clone = (Galtetro.Model.ChartCard_Pie)_chartSetting.Clone();
            SafeRefreshChartPreviewData(clone);
        }

        public override void FreeChartPanelControl(Action<ChartPanelBase> freeCallback)
        {
            freeCallback.Invoke(_chartPreviewControl);
        }

        protected virtual void BeforeInitPreviewControlData()
        {
        }

        protected override string OnGetChartTypeName()
        {
            var info = ChartTypeManager.GetChartTypeSetting(this._chartSetting.ChartCardType);
            if (info != null)
                return info.ChartTypeName;
            return null;
        }

        /// <summary>
        /// The option order defines the mapping: index 0 is OutsideEnd and index 1 is Center. The
        /// checkbox handlers are attached here, so this must run after the content checkboxes are
        /// created, or the null check skips them.
        /// </summary>
        protected virtual void OnAddInputRow_DataLabelPosition(RightPanelLayoutSetting layoutSetting)
        {
            this._dataLabelPostionCombox = AddInputRow_Combox(layoutSetting, "数据标签位置：", out this._dataLabelPostionComboxLabel, 25);
            AddComboxOption(this._dataLabelPostionCombox, ChartDataLabelPosition.OutsideEnd, "显示在外部");
            AddComboxOption(this._dataLabelPostionCombox, ChartDataLabelPosition.Center, "显示在内部");
            if (this._dataLabelContextCheckBox != null)
            {
                foreach (var c in this._dataLabelContextCheckBox)
                    c.CheckedChanged += ChartSettingEditForm_DataLabelContext_CheckedChanged;
            }
        }
        /// <summary>
        /// Enables the position combo and its label only while some content checkbox is checked, so
        /// a position can be picked only when labels will show something.
        /// </summary>
        private void ChartSettingEditForm_DataLabelContext_CheckedChanged(object sender, EventArgs e)
        {
            bool v = false;
            foreach (var c in this._dataLabelContextCheckBox)
            {
                if (c.Checked)
                {
                    v = true;
                    break;
                }
            }
            this._dataLabelPostionCombox.Enabled = v;
            this._dataLabelPostionComboxLabel.Enabled = v;
        }
        private void AddInputRow_DataLabelContext(RightPanelLayoutSetting layoutSetting)
        {
            List<Tuple<string, int>> labels = new List<Tuple<string, int>>();
            labels.Add(Tuple.Create("分类名称", 100));
            labels.Add(Tuple.Create("值", 100));
            labels.Add(Tuple.Create("百分比", 100));
            // The returned array follows the tuple order, which sets the checkbox indices used on
            // load and save.
            _dataLabelContextCheckBox = AddInputRow_CheckBox(layoutSetting, "数据标签内容：", labels, -4, 25);
        }
        protected override RightPanelLayoutSetting OnGenerateRightPanelLayout()
        {
            RightPanelLayoutSetting layoutSetting = new RightPanelLayoutSetting();

            this.AddGroupBar_BaseInfo(layoutSetting, "基础设置", 85);
            AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            // The content checkboxes are created before the position hook runs, so the hook finds
            // them and can attach its CheckedChanged handlers.
            AddInputRow_DataLabelContext(layoutSetting);
            AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            OnAddInputRow_DataLabelPosition(layoutSetting);
            AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            this.AddInputRow_Legend(layoutSetting);
            AddInputRow_Empty(layoutSetting, EmptyRowHeight);

            this.AddGroupBar_DataSource(layoutSetting, "数据源", 70);
            AddInputRow_Empty(layoutSetting, 5);
            AddInputArea_FormulaInputArea(layoutSetting, FormulaInputAreaType.DefaultFormula, 25, 265, 0, -1, "数据源：");
            return layoutSetting;
        }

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
                if (!this._owner.ConvertFormulaToDisplayString(this._chartSetting.DataSourceFormula, out displayFormula))
                    displayFormula = this._chartSetting.DataSourceFormula;
                var rtbFormulaInput = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
                rtbFormulaInput.Text = displayFormula;
                rtbFormulaInput_TextChanged(rtbFormulaInput, EventArgs.Empty);
            }
            this._combox_legend.SelectedIndex = GetLegendSelectionIndex(this._chartSetting.LegendPosition);
          
            var v = this._chartSetting.DataLabelContent;
            // Each flag present checks its matching box; boxes for absent flags are left as they
            // are, not cleared. For example, CategoryName | Percentage checks boxes 0 and 2.
            if ((v & ChartDataLabelContent.CategoryName) != 0)
            {
                this._dataLabelContextCheckBox[0].Checked = true;
            }
            if ((v & ChartDataLabelContent.SeriesValue) != 0)
            {
                this._dataLabelContextCheckBox[1].Checked = true;
            }
            if ((v & ChartDataLabelContent.Percentage) != 0)
            {
                this._dataLabelContextCheckBox[2].Checked = true;
            }
            // Only OutsideEnd selects index 0. Center, None or any other value shows index 1, so a
            // setting saved with no label content reloads with index 1 selected.
            if (this._chartSetting.DataLabelPosition == ChartDataLabelPosition.OutsideEnd)
            {
                this._dataLabelPostionCombox.SelectedIndex = 0;
            }
            else
            {
                this._dataLabelPostionCombox.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// On a validation failure, focus has already moved to the formula box and the dialog stays
        /// open. Otherwise the result becomes InputData before the dialog closes.
        /// </summary>
        protected override void OnButtonOkClick()
        {
            var newSetting = OnGetValidInput();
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
        /// Clears the previous render, then has the owner draw the given setting; exceptions are
        /// swallowed so preview errors do not reach the dialog.
        /// </summary>
        protected void SafeRefreshChartPreviewData(Galtetro.Model.ChartCard_Pie chartSetting)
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

        protected virtual Galtetro.Model.ChartCard_Pie OnGetValidInput()
        {
            Galtetro.Model.ChartCard_Pie newSetting = (Galtetro.Model.ChartCard_Pie)this._chartSetting.Clone();
            RichTextBoxEx rtbFormulaInput = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
            // Whitespace-only text becomes an empty formula and skips conversion. A failed
            // conversion focuses the box and returns null.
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
            newSetting.LegendPosition = GetLegendComboxSelectedValue();

            // Flags are OR-ed from the checkbox states. For example, boxes 1 and 2 checked give
            // SeriesValue | Percentage, and none checked leaves None.
            ChartDataLabelContent zc = ChartDataLabelContent.None;
            if (this._dataLabelContextCheckBox[0].Checked)
            {
                zc |= ChartDataLabelContent.CategoryName;
            }
            if (this._dataLabelContextCheckBox[1].Checked)
            {
                zc |= ChartDataLabelContent.SeriesValue;
            }
            if (this._dataLabelContextCheckBox[2].Checked)
            {
                zc |= ChartDataLabelContent.Percentage;
            }
            newSetting.DataLabelContent = zc;
            // Index 1 gives Center; index 0 or any other index, including -1 for no selection,
            // gives OutsideEnd.
            switch (this._dataLabelPostionCombox.SelectedIndex)
            {
                case 0:
                    newSetting.DataLabelPosition = ChartDataLabelPosition.OutsideEnd;
                    break;
                case 1:
                    newSetting.DataLabelPosition = ChartDataLabelPosition.Center;
                    break;
                default:
                    newSetting.DataLabelPosition = ChartDataLabelPosition.OutsideEnd;
                    break;
            }
            // With no label content, the position is reset to None after the switch, overriding
            // the combo's choice.
            if (newSetting.DataLabelContent == ChartDataLabelContent.None)
            {
                newSetting.DataLabelPosition = ChartDataLabelPosition.None;
            }
            return newSetting;
        }
        #endregion ChartSettingEditForm
    }
}
