/*
 * Renders a KPI card from two formula results and checks its labels' text, colour and placement in
 * a 300 by 200 control.
 */
using Galtetro.Model;
using Galtetro.UI.Micoat.Audit;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class KpiCardTests
    {
        [Fact]
        public void AKpiCardShowsItsNumberAboveTheSecondaryText()
        {
            var card = new ChartCard_ZhiBiaoKa { MainTextFormula = "Sum()", SecondrayTextFormula = "Note()" };
            var renderer = new ChartRender_ZhiBiaoKa();
            // The resolver returns 1234.50 for the main formula and a fixed string for any other
            // formula.
            var setting = renderer.GetChartRenderSetting(card,
                formula => formula == "Sum()" ? (Operand)new NumberOperand(1234.50) : new StringOperand("同比 +5%"));

            var control = new ZhiBiaoKaControl { Width = 300, Height = 200 };
            renderer.Render(control, setting);

            // The number is shown without its trailing zero: 1234.50 becomes 1234.5.
            Assert.Equal("1234.5", control.MainTextLabel.Text);
            Assert.Equal("同比 +5%", control.SecondrayTextLabel.Text);
            // The number label takes its colour from KPIValueColor in the render setting.
            Assert.Equal(setting.ChartColorSetting.KPIValueColor, control.MainTextLabel.ForeColor);
            // The number sits on the middle line and the secondary text starts below it.
            Assert.Equal(100, control.MainTextLabel.Bottom);
            Assert.True(control.MainTextLabel.Visible && control.SecondrayTextLabel.Visible);
            Assert.True(control.SecondrayTextLabel.Top >= 100);
        }
    }
}
