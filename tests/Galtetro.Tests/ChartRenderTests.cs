/*
 * Renders a three-row table as a column chart and checks it two ways. The single series must hold
 * the values 10, 30 and 20, and the bars measured in the rendered image must stand in the same
 * ratios. The resolver lambda returns the table only for the card's formula "Table()" and null for
 * anything else.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartRenderTests
    {
        [Fact]
        public void AColumnChartDrawsBarsAsHighAsItsValues()
        {
            // The second value is the string "30", yet the series assertion below expects the
            // number 30 from it.
            var table = new DataTableOperand(new[] { "月份", "销售" }, new List<Operand[]>
            {
                new Operand[] { new StringOperand("一月"), new NumberOperand(10) },
                new Operand[] { new StringOperand("二月"), new StringOperand("30") },
                new Operand[] { new StringOperand("三月"), new NumberOperand(20) },
            });
            var card = new ChartCard_CartesianChart { DataSourceFormula = "Table()", LegendPosition = ChartLegendPosition.NotShow };
            var renderer = new ChartRender_CartesianChart();
            var setting = renderer.GetChartRenderSetting(card, formula => formula == "Table()" ? table : null);
            // The line type is overridden after the setting is built, so the single series comes
            // out as a ColumnSeries.
            setting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.Column;

            var chart = new CartesianChartEx { Width = 400, Height = 300, WpfChartBackcolor = Color.White };
            renderer.Render(chart, setting);

            var series = Assert.IsType<ColumnSeries<ObservableValue>>(Assert.Single(chart.Series));
            Assert.Equal(new double?[] { 10, 30, 20 }, series.Values.Select(v => v.Value));

            // Bar heights are read from the image: the tallest run of the series colour in each bar.
            Color barColor = setting.ChartColorSetting.SeriesColor[0];
            var heights = new List<int>();
            using (var image = (Bitmap)chart.GetChartImage())
            {
                bool inBar = false;
                // Each pixel column counts the pixels that exactly match the first series colour.
                // A run of adjacent non-zero columns is one bar, and its height is the largest
                // count within the run.
                for (int x = 0; x < image.Width; x++)
                {
                    int count = 0;
                    for (int y = 0; y < image.Height; y++)
                        if (image.GetPixel(x, y).ToArgb() == barColor.ToArgb())
                            count++;
                    // Entering a run starts a new height entry, so three separated bars give three
                    // entries.
                    if (count > 0 && !inBar)
                        heights.Add(0);
                    if (count > 0)
                        heights[heights.Count - 1] = System.Math.Max(heights[heights.Count - 1], count);
                    inBar = count > 0;
                }
            }
            Assert.Equal(3, heights.Count);
            // Heights are compared as ratios to the first bar (30/10 = 3 and 20/10 = 2), with a
            // tolerance of 0.2 either way.
            Assert.InRange(heights[1] / (double)heights[0], 2.8, 3.2);
            Assert.InRange(heights[2] / (double)heights[0], 1.8, 2.2);
        }
    }
}
