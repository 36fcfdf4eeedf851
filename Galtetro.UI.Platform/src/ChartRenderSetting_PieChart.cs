/*
 * Holds the settings a pie chart is drawn from: slice push-out, series values, legend and data
 * label placement and content, render type, and the color palette.
 */
using Galtetro.Model;
using System.Security.Principal;
using System.Windows.Threading;

namespace Galtetro.UI.Platform
{
    public class ChartRenderSetting_PieChart
    {
        public double PushOut;
        public PieChartSeriesData[] ValueList;
        public ChartLegendPosition LegendPosition;
        public ChartDataLabelPosition DataLabelPosition;
        public ChartDataLabelContent DataLabelContent;
        public PieChartRenderType PieRenderType;
        public ChartStyleManager.ChartStyleColorPalette ChartColorSetting;

        public ChartRenderSetting_PieChart()
        {
            // Starts from the default style's palette, so colors are set before any chart-specific
            // style is applied.
            ChartColorSetting = ChartStyleManager.GetDefaultChartStyleSetting().ColorPalette;
        }
    }
}
