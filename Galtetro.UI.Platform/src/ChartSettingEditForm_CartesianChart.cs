/*
 * Edits a Cartesian chart card's settings in a dialog, with a live preview.
 * OnGenerateRightPanelLayout builds the input rows: the data-label content checkboxes, legend
 * position, grid-line choice and data-source formula. OnPopulateControlInitValue fills those rows
 * from the setting passed in. OK and Preview both call OnGetValidInput, which copies the values
 * onto a clone of the original setting, so the setting passed in is never written. The initial
 * display and Preview both draw through SafeRefreshChartPreviewData. The checkbox array and the
 * grid-line combo are created by the layout method, so it must run before the populate and
 * validate methods index them.
 */
using Galtetro.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.Defaults;
using SkiaSharp;
using Newtonsoft.Json.Linq;
using C1.Win.C1Input;
using LiveChartsCore.Measure;

namespace Galtetro.UI.Platform
{
    public class ChartSettingEditForm_CartesianChart : ChartSettingEditForm_DataSourceFormula
    {
        /// <summary>
        /// The setting being edited; this class only reads and clones it.
        /// </summary>
        protected Galtetro.Model.ChartCard_CartesianChart _chartSetting;
        /// <summary>
        /// Assigned only in OnButtonOkClick after validation, so it stays null when the dialog is
        /// cancelled, and GetInputResult then returns null.
        /// </summary>
        public Galtetro.Model.ChartCard_CartesianChart InputData { get; private set; }

        protected ChartPanelBase _chartPreviewControl;
        protected const int EmptyRowHeight = 10; // 空白行
        /// <summary>
        /// Indices 0, 1 and 2 map to the SeriesName, CategoryName and Value flags, following the
        /// label order in AddInputRow_DataLabelContext.
        /// </summary>
        protected C1CheckBox[] _dataLabelContextCheckBox;
        /// <summary>
        /// Index 0 means show grid lines and index 1 means hide them, matching the order the
        /// options are added.
        /// </summary>
        protected C1ComboBox _showGridLineCombox;

        public ChartSettingEditForm_CartesianChart(Galtetro.Model.ChartCard_CartesianChart setting, ChartEditor owner) : base(owner)
        {
            _chartSetting = setting;
        }

        public override Galtetro.Model.ChartCard GetInputResult()
        {
            return this.InputData;
        }
        protected override void OnInitPreviewControl()
        {
            // The preview control is created for the card's chart type before it is added to the
            // form.
            this._chartPreviewControl = this.OnCreatePreviewControl(_chartSetting.ChartCardType);
            this.AddChartPreviewControl(_chartPreviewControl);

            // 初始化预览控件数据
            Galtetro.Model.ChartCard_CartesianChart cloneChartSetting = (Galtetro.Model.ChartCard_CartesianChart)_chartSetting.Clone();
            // A clone is rendered, so the renderer never receives the _chartSetting object itself.
            SafeRefreshChartPreviewData(cloneChartSetting);
        }
        public override void FreeChartPanelControl(Action<ChartPanelBase> freeCallback)
        {
            // Passes the preview control back to the caller's callback.
            freeCallback(this._chartPreviewControl);
        }
        protected override string OnGetChartTypeName()
        {
            // An unregistered chart type gives a null setting, and the name returned is then null.
            ChartTypeSetting typeSetting = ChartTypeManager.GetChartTypeSetting(_chartSetting.ChartCardType);
            if (typeSetting != null)
            {
                return typeSetting.ChartTypeName;
            }
            else
            {
                return null;
            }
        }
        protected override Color OnGetFormulaInputBoxBorderColor()
        {
            // Before the preview control exists, the top panel's background colour is used as the
            // border colour.
            if(this._chartPreviewControl == null)
            {
                return pnlTop.BackColor;
            }
            else
            {
                return this._chartPreviewControl.BorderColor;
            }
        }
        /// <summary>
        /// 添加“数据标签显示位置”选择输入行
        /// </summary>
        /// <param name="layoutSetting"></param>
        protected virtual void OnAddInputRow_DataLabelPosition(RightPanelLayoutSetting layoutSetting)
        {

        }
        /// <summary>
        /// 添加“数据标签显示内容”选择输入行
        /// </summary>
        /// <param name="layoutSetting"></param>
        protected void AddInputRow_DataLabelContext(RightPanelLayoutSetting layoutSetting)
        {
            // The order of these entries sets the checkbox indices that OnPopulateControlInitValue
            // and OnGetValidInput rely on.
            List<Tuple<string, int>> inputLabels = new List<Tuple<string, int>>();
            inputLabels.Add(Tuple.Create("系列名称", 100));
            inputLabels.Add(Tuple.Create("分类名称", 100));
            inputLabels.Add(Tuple.Create("值", 50));
            this._dataLabelContextCheckBox = AddInputRow_CheckBox(layoutSetting, "数据标签内容：", inputLabels, -4);
        }
        protected void AddInputRow_ShowGridLine(RightPanelLayoutSetting layoutSetting)
        {
            // Options are added show-first so that SelectedIndex 0 means true.
            _showGridLineCombox = AddInputRow_Combox(layoutSetting, "网格线：");
            AddComboxOption(_showGridLineCombox, true, "显示网格线");
            AddComboxOption(_showGridLineCombox, false, "不显示网格线");
        }
        protected override RightPanelLayoutSetting OnGenerateRightPanelLayout()
        {
            RightPanelLayoutSetting layoutSetting = new RightPanelLayoutSetting();

            // 添加基础信息输入行
            AddGroupBar_BaseInfo(layoutSetting, "基础设置", 85);

            AddInputRow_Empty(layoutSetting, heightInPixels: EmptyRowHeight); // 添加空白行

            AddInputRow_DataLabelContext(layoutSetting);

            AddInputRow_Empty(layoutSetting, heightInPixels: EmptyRowHeight); // 添加空白行

            // 添加“数据标签显示位置”输入行
            OnAddInputRow_DataLabelPosition(layoutSetting);

            // 添加“图例显示位置”输入行
            AddInputRow_Legend(layoutSetting);

            AddInputRow_Empty(layoutSetting, heightInPixels: EmptyRowHeight); // 添加空白行

            AddInputRow_ShowGridLine(layoutSetting);


            AddInputRow_Empty(layoutSetting, heightInPixels: EmptyRowHeight); // 添加空白行

            // 添加“数据源”相关输入行
            AddGroupBar_DataSource(layoutSetting, "数据源", 70);

            AddInputRow_Empty(layoutSetting, heightInPixels: 5); // 添加空白行

            // areaHeight -1 asks for the area height to be computed; the input box height comes
            // from the virtual OnGetDataSourceFormulaInputBoxHeight.
            this.AddInputArea_FormulaInputArea(layoutSetting,
                FormulaInputAreaType.DefaultFormula, 
                toolBarHeight: 25,
                inputBoxHeight: OnGetDataSourceFormulaInputBoxHeight(),
                hintLabelHeight: 0,
                areaHeight: -1, // 区域高度自动计算
                rowLabelText: "数据源：");
            return layoutSetting;
        }

        /// <summary>
        /// 获取数据源公式输入框高度
        /// </summary>
        protected virtual int OnGetDataSourceFormulaInputBoxHeight()
        {
            // Subclasses can override this to resize the formula box.
            return 265;
        }
        protected override void OnPopulateControlInitValue()
        {
            base.OnPopulateControlInitValue();
            if (!string.IsNullOrEmpty(_chartSetting.DataSourceFormula))
            {
                string convertStr;
                // If the stored formula can't be converted to display form, the raw formula text
                // is shown instead.
                if (!_owner.ConvertFormulaToDisplayString(_chartSetting.DataSourceFormula, out convertStr))
                {
                    convertStr = _chartSetting.DataSourceFormula;
                }
                RichTextBoxEx textBox = this.GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);

                textBox.Text = convertStr;
                // The text-changed handler is called directly after loading, so anything it
                // updates reflects the loaded formula.
                this.rtbFormulaInput_TextChanged(textBox, EventArgs.Empty);
            }

            // Selects the legend combo entry that corresponds to the stored legend position.
            _combox_legend.SelectedIndex = GetLegendSelectionIndex(_chartSetting.LegendPosition);
            // 数据标签内容
            if ((_chartSetting.DataLabelContent & Galtetro.Model.ChartDataLabelContent.SeriesName) != 0)
            {
                // Checkboxes are only ever set to checked here, never cleared. For example, a
                // stored value of SeriesName|Value checks boxes 0 and 2.
                this._dataLabelContextCheckBox[0].Checked = true;
            }
            if ((_chartSetting.DataLabelContent & Galtetro.Model.ChartDataLabelContent.CategoryName) != 0)
            {
                this._dataLabelContextCheckBox[1].Checked = true;
            }
            if ((_chartSetting.DataLabelContent & Galtetro.Model.ChartDataLabelContent.Value) != 0)
            {
                this._dataLabelContextCheckBox[2].Checked = true;
            }

            // True selects index 0 (show) and false selects index 1 (hide).
            this._showGridLineCombox.SelectedIndex = _chartSetting.ShowGridLineY ? 0 : 1;
        }
        protected override void OnButtonOkClick()
        {
            // A null result means validation failed; the dialog stays open with nothing changed.
            var validInput = this.OnGetValidInput();
            if (validInput == null)
            {
                // 输入验证未通过，退出操作
                return;
            }
            this.DialogResult = DialogResult.OK;
            // InputData is set before Close so the caller can read it once the dialog returns OK.
            this.InputData = validInput;
            this.Close();
        }

        protected override void OnButtonPreviewClick()
        {
            var validInput = this.OnGetValidInput();
            if (validInput == null)
            {
                // 输入验证未通过，退出操作
                return;
            }

            // Preview redraws from the validated clone; InputData and _chartSetting are left
            // untouched.
            SafeRefreshChartPreviewData(validInput);
        }
        protected void SafeRefreshChartPreviewData(Galtetro.Model.ChartCard_CartesianChart chartSetting)
        {
            try
            {
                // Earlier render data is cleared before the owner redraws, and any exception from
                // either call is swallowed, so a bad formula leaves the preview as it is instead
                // of raising an error.
                this._chartPreviewControl.ClearPreviousRenderData();
                this._owner.RefreshChartPanelContent(this._chartPreviewControl, chartSetting);
            }
            catch(Exception)
            {
                // 目前不处理异常，避免频繁提示
            }
        }

        protected virtual Galtetro.Model.ChartCard_CartesianChart OnGetValidInput()
        {
            // Working on a clone keeps _chartSetting unchanged if validation fails or the dialog
            // is cancelled.
            var setting = (Galtetro.Model.ChartCard_CartesianChart)this._chartSetting.Clone();

            var dataSourceFormula = GetFormulaInputBox(FormulaInputAreaType.DefaultFormula);
            // Whitespace-only input trims to empty, skips conversion, and stores an empty formula.
            string text = dataSourceFormula.Text.Trim();
            if (text.Length > 0)
            {
                string strFormula;
                if (!this._owner.ConvertDisplayStringToFormula(text, out strFormula))
                {
                    // Focus moves to the formula box so the user can correct it; the null return
                    // tells both button handlers to abort.
                    dataSourceFormula.Focus();
                    return null;
                }
                else
                {
                    text = strFormula;
                }
            }

            setting.DataSourceFormula = text;
            // SelectedIndex 0 maps to true; any other index, including -1 when nothing is
            // selected, maps to false.
            setting.ShowGridLineY = _showGridLineCombox.SelectedIndex == 0 ? true : false;
            // The legend position is taken from the legend combo's selected value.
            setting.LegendPosition = this.GetLegendComboxSelectedValue();

            // 数据标签内容
            Galtetro.Model.ChartDataLabelContent dataLabelContent = Galtetro.Model.ChartDataLabelContent.None;
            // The flags are rebuilt from None, so unchecked boxes drop their flags. For example,
            // checking only boxes 1 and 2 gives CategoryName|Value.
            if (_dataLabelContextCheckBox[0].Checked)
            {
                dataLabelContent |= Galtetro.Model.ChartDataLabelContent.SeriesName;
            }
            if (_dataLabelContextCheckBox[1].Checked)
            {
                dataLabelContent |= Galtetro.Model.ChartDataLabelContent.CategoryName;
            }
            if (_dataLabelContextCheckBox[2].Checked)
            {
                dataLabelContent |= Galtetro.Model.ChartDataLabelContent.Value;
            }

            setting.DataLabelContent = dataLabelContent;
            setting.DataLabelPosition = Galtetro.Model.ChartDataLabelPosition.None; 

            return setting;
        }
    }
}
