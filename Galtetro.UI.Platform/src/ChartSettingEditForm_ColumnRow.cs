/*
 * Supplies the settings dialogs for column charts and for row charts, and the row form reuses the
 * column form unchanged. The column form fills the cartesian form's data label position hook with
 * a two-option combo. The combo and its label are enabled only while a data label content checkbox
 * is checked. It loads the saved position into the combo and writes the chosen position back onto
 * the setting that the base form validates.
 */
using System;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Adds no members, so a row chart edits the same fields as a column chart.
    /// </summary>
    public class ChartSettingEditForm_Row : ChartSettingEditForm_Column
    {
        public ChartSettingEditForm_Row(Galtetro.Model.ChartCard_CartesianChart setting, ChartEditor owner) : base(setting, owner)
        {

        }
    }
    public class ChartSettingEditForm_Column : ChartSettingEditForm_CartesianChart
    {
        protected C1.Win.C1Input.C1ComboBox _dataLabelPostionCombox;
        protected C1.Win.C1Input.C1Label _dataLabelPostionComboxLabel;

        public ChartSettingEditForm_Column(Galtetro.Model.ChartCard_CartesianChart setting, ChartEditor owner) : base(setting, owner)
        {
        }
        /// <summary>
        /// The option order fixes the index mapping used on load and save: index 0 is TopEnd and
        /// index 1 is BottomEnd. Handlers are attached only if the content checkboxes already exist
        /// when this hook runs.
        /// </summary>
        protected override void OnAddInputRow_DataLabelPosition(RightPanelLayoutSetting layoutSetting)
        {
            this._dataLabelPostionCombox = AddInputRow_Combox(layoutSetting, "数据标签位置：", out this._dataLabelPostionComboxLabel, 25);
            AddComboxOption(this._dataLabelPostionCombox, ChartDataLabelPosition.TopEnd, "显示在顶部");
            AddComboxOption(this._dataLabelPostionCombox, ChartDataLabelPosition.BottomEnd, "显示在中间");
            AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            if (this._dataLabelContextCheckBox != null)
            {
                foreach (var c in this._dataLabelContextCheckBox)
                    c.CheckedChanged += ChartSettingEditForm_DataLabelContext_CheckedChanged;
            }
        }
        protected override int OnGetDataSourceFormulaInputBoxHeight()
        {
            return 230;
        }
        /// <summary>
        /// Stops at the first checked box; with none checked, both the combo and its label are
        /// disabled.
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

        protected override void OnPopulateControlInitValue()
        {
            base.OnPopulateControlInitValue();
           
            // Only BottomEnd selects index 1; TopEnd, None or any other stored position falls back
            // to index 0.
            var v = this._chartSetting.DataLabelPosition;
            if (v == ChartDataLabelPosition.BottomEnd)
            {
                this._dataLabelPostionCombox.SelectedIndex = 1;
            }
            else
            {
                this._dataLabelPostionCombox.SelectedIndex = 0;
            }
        }
        protected override Galtetro.Model.ChartCard_CartesianChart OnGetValidInput()
        {
            Galtetro.Model.ChartCard_CartesianChart newSetting = base.OnGetValidInput();
            if (newSetting == null)
                return null;

            // With no label content the position is forced to None whatever the combo shows.
            // Otherwise index 1 gives BottomEnd, and any other index, including -1 for no
            // selection, gives TopEnd.
            if (newSetting.DataLabelContent == ChartDataLabelContent.None)
            {
                newSetting.DataLabelPosition = ChartDataLabelPosition.None;
            }
            else
            {
                int index = _dataLabelPostionCombox.SelectedIndex;
                if (index == 1)
                {
                    newSetting.DataLabelPosition = ChartDataLabelPosition.BottomEnd;
                }
                else
                {
                    newSetting.DataLabelPosition = ChartDataLabelPosition.TopEnd;
                }
            }
            return newSetting;
        }
    }
}
