/*
 * Turns an indicator card into display values and applies them. GetChartRenderSetting evaluates
 * the main and secondary formulas through the supplied callback and picks the card's color
 * palette. Render copies those texts and colors onto a ZhiBiaoKaControl and asks it to lay itself
 * out.
 */
using Galtetro.Model;
using Galtetro.UI.Micoat.Audit;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;
using LiveChartsCore.SkiaSharpView.WinForms;
using SkiaSharp;
using System;

namespace Galtetro.UI.Platform
{
    public class ChartRenderSetting_ZhiBiaoKa
    {
        public string MainText;
        public string SecondrayText;
        public ChartStyleManager.ChartStyleColorPalette ChartColorSetting;

        public ChartRenderSetting_ZhiBiaoKa()
        {
            // The default palette gives a directly built setting valid colors;
            // GetChartRenderSetting replaces it with the palette of the card's style.
            ChartColorSetting = ChartStyleManager.GetDefaultChartStyleSetting().ColorPalette;
        }
    }

    public class ChartRender_ZhiBiaoKa
    {
        public virtual ChartRenderSetting_ZhiBiaoKa GetChartRenderSetting(ChartCard_ZhiBiaoKa chartSetting, Func<string, Operand> dataSourceValueCalcCallback)
        {

            ChartRenderSetting_ZhiBiaoKa setting = new ChartRenderSetting_ZhiBiaoKa();
            
            Operand mainTextSource = dataSourceValueCalcCallback.Invoke(chartSetting.MainTextFormula);
            Operand secTextSource = dataSourceValueCalcCallback.Invoke(chartSetting.SecondrayTextFormula);

            // Numbers are formatted with up to 28 decimals and no trailing zeros, so 12.50 becomes
            // "12.5" and 3.0 becomes "3"; any other operand uses its string conversion.
            setting.MainText = (mainTextSource as NumberOperand) is NumberOperand mtNum ? mtNum.Value.ToString("0.############################") :  mainTextSource.ToStringOp().Value;
            setting.SecondrayText = secTextSource.ToStringOp().Value;

            setting.ChartColorSetting = ChartStyleManager.GetNotNullChartStyleSetting(chartSetting.ChartStyleId).ColorPalette;
            return setting;
        }

        public virtual void Render(ZhiBiaoKaControl target, ChartRenderSetting_ZhiBiaoKa renderSetting)
        {
            // Any exception in these assignments is caught and ignored, so values assigned before
            // it remain and DoLayout may not run.
            try
            {
                target.BackColor = renderSetting.ChartColorSetting.ChartPanelBackgroundColor;
                target.MainTextLabel.Text = renderSetting.MainText;
                target.SecondrayTextLabel.Text = renderSetting.SecondrayText;

                target.MainTextLabel.ForeColor = renderSetting.ChartColorSetting.KPIValueColor;
                target.SecondrayTextLabel.ForeColor = renderSetting.ChartColorSetting.KPITrendColor;

                target.DoLayout();
            }
            catch (Exception)
            {
            }
        }
    }
}
