/*
 * Extends the Cartesian chart settings form with an integer line count for a ChartCard_ZuHeTu
 * card. The right panel layout adds a line-count row below the base-info group, followed by the
 * data label, legend, grid line and data source rows. When values are loaded, the stored count is
 * written into the number box as text. When input is collected, the box text is trimmed and
 * parsed, and empty, non-integer or negative text shows an error, focuses the box and returns
 * null. Only after that does the base validation run, and the parsed count is then set on the card
 * it returns.
 */
using C1.Win.C1Input;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using System;

namespace Galtetro.UI.Micoat.Audit
{
    public class ChartSettingEditForm_ZuHeTu : ChartSettingEditForm_CartesianChart
    {
        /// <summary>
        /// Kept as the derived card type so LineCount can be read without casting the base setting.
        /// </summary>
        protected ChartCard_ZuHeTu _zuHeTuSetting;
        #region 相关控件
        //折线显示数量的输入框控件
        protected C1TextBox _lineCountInputBox;
        #endregion

        #region 构造
        public ChartSettingEditForm_ZuHeTu(ChartCard_ZuHeTu setting, ChartEditor owner)
            : base(setting, owner)
        {
            this._zuHeTuSetting = setting;
        }
        #endregion

        #region 重写父类方法
        /// <summary>
        /// Rows are added in their top-to-bottom screen order, and this layout must run before
        /// OnPopulateControlInitValue, which reads the line-count box it creates.
        /// </summary>
        protected override RightPanelLayoutSetting OnGenerateRightPanelLayout()
        {
            RightPanelLayoutSetting layoutSetting = new RightPanelLayoutSetting();

            // The group height 85 includes the extra row, 25 high plus 10 of spacing, added for
            // the line-count input.
            this.AddGroupBar_BaseInfo(layoutSetting, "基础设置", 85);

            //                     新增高度: 1*(25 + 10)= 25+10

            this.AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            this.AddInputRow_LineCount(layoutSetting, 25);
            this.AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            this.AddInputRow_DataLabelContext(layoutSetting);
            this.AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            this.OnAddInputRow_DataLabelPosition(layoutSetting);
            this.AddInputRow_Legend(layoutSetting);

            this.AddInputRow_Empty(layoutSetting, EmptyRowHeight);
            this.AddInputRow_ShowGridLine(layoutSetting);

            this.AddInputRow_Empty(layoutSetting, EmptyRowHeight);

            this.AddGroupBar_DataSource(layoutSetting, "数据源", 70);
            this.AddInputRow_Empty(layoutSetting, 5);
            this.AddInputArea_FormulaInputArea(layoutSetting, ChartSettingEditForm_DataSourceFormula.FormulaInputAreaType.DefaultFormula, 25, this.OnGetDataSourceFormulaInputBoxHeight(), 0, -1, "数据源：");

            return layoutSetting;
        }

        protected void AddInputRow_LineCount(RightPanelLayoutSetting layoutSetting, int height = 25)
        {
            //开始配置局部布局信息
            RightPanelLayoutSetting.LayoutTable localTable = layoutSetting.AddLayoutTable(0, 3);
            // All three columns get the default widths; the label goes in the middle column and
            // the number box in the right one, so the first column stays empty.
            localTable.Columns[0].Width = this.GetLayoutTableFirstColumDefaultWidth();
            localTable.Columns[1].Width = this.GetLayoutTableSecondColumDefaultWidth();
            localTable.Columns[2].Width = this.GetLayoutTableThreeColumnDefaultWidth();

            // Both cells below are fetched with this same first index of 0; only the second
            // argument differs.
            int curColIndex = 0;
            //一行有三个单元格
            RightPanelLayoutSetting.LayoutRow curRow1 = localTable.AddRow();
            curRow1.Height = height;
            C1Label labelControl = base.CreateControl_Label("折线显示数量：", localTable.Columns[1].Width, height);

            //第一行的中间，中间这一列分配的是折线显示数量的输入框
            _lineCountInputBox = base.CreateControl_NumberInput("1", 60, 20);

            RightPanelLayoutSetting.LayoutTableCell curCell1 = localTable.GetCell(curColIndex, 1);//第1列，中间那个单元格
            RightPanelLayoutSetting.LayoutTableCell curCell2 = localTable.GetCell(curColIndex, 2);//第2列，最右边的那个单元格

            // Centers the label vertically by half the difference between the row and label
            // heights, using integer division.
            curCell1.AddControl(labelControl, 0, (curRow1.Height - labelControl.Height) / 2);

            int numberInputXOffset = 0;
            // The extra -2 nudges the number box up so it lines up with the label text.
            curCell2.AddControl(_lineCountInputBox, numberInputXOffset, (curRow1.Height - this._lineCountInputBox.Height) / 2 - 2);
        }

        /// <summary>
        /// Fixed height for the formula input area added at the end of the layout.
        /// </summary>
        protected override int OnGetDataSourceFormulaInputBoxHeight()
        {
            return 230;
        }

        protected override void OnPopulateControlInitValue()
        {
            base.OnPopulateControlInitValue();
            // This runs after base population and needs _lineCountInputBox, so the layout must
            // have created it first.
            this._lineCountInputBox.Value = this._zuHeTuSetting.LineCount.ToString();
        }

        protected override ChartCard_CartesianChart OnGetValidInput()
        {
            // The line count is validated before the base input, so its error is shown first and
            // the base checks run only when it is valid.
            int lineCount = 0;
            {
                // Trimming makes whitespace-only input count as empty.
                string temp = this._lineCountInputBox.Text.Trim();
                if (string.IsNullOrEmpty(temp))
                {
                    MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error, "折线的数量不允许为空！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                    this._lineCountInputBox.Focus();
                    return null;
                }

                int realValue;
                // TryParse also rejects decimals such as "2.5" and numbers outside the int range,
                // so they get this message too.
                if (int.TryParse(temp, out realValue) == false)
                {
                    MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error, temp + "不是有效的整数值！", System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                    this._lineCountInputBox.Focus();
                    return null;
                }
                
                // Zero is allowed, which means a chart with no lines.
                int lineCountMinValue = 0;
                // A negative value such as -1 is rejected here with the minimum shown in the
                // message.
                if (realValue < lineCountMinValue)
                {
                    MessageBox.Show(System.Windows.Forms.MessageBoxIcon.Error, string.Format("折线的数量不允许小于{0}！", lineCountMinValue), System.Windows.Forms.MessageBoxButtons.OK, "输入错误！", false);
                    this._lineCountInputBox.Focus();
                    return null;
                }

                lineCount = realValue;
            }

            // The cast gives null if the base returns another card type, and that is treated like
            // failed validation.
            ChartCard_ZuHeTu curSetting = base.OnGetValidInput() as ChartCard_ZuHeTu;//这一行获取有效输入的代码放在这里，是优先检查有效性的。有效性通过了才继续执行后续的代码。

            if (curSetting == null)
            {
                return null;
            }

            // The count is assigned only after both the line-count checks and the base checks have
            // passed.
            curSetting.LineCount = lineCount;
            return curSetting;
        }
        #endregion
    }
}
