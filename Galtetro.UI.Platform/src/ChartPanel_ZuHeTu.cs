/*
 * Combined-chart support: CustomChartTooltip builds tooltip content as a vertical stack with an
 * optional title row, then one row per hovered point made of a colored dot and a text from
 * SeriesTooltipFormatter. ChartPanel_ZuHeTu fills the inherited cartesian chart control by running
 * ChartRender_CartesianChart with the line type ZuHeTu. Both formatter delegates are assigned from
 * outside; without them the rows have empty text and no title row is added.
 */
using Galtetro.Model;
using LiveChartsCore;
using Chart = LiveChartsCore.Chart;
using LiveChartsCore.Drawing;
using LiveChartsCore.Drawing.Layouts;
using LiveChartsCore.Kernel;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Drawing.Layouts;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.SKCharts;
using LiveChartsCore.SkiaSharpView.WinForms;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Galtetro.UI.Platform
{
    internal class CustomChartTooltip : SKDefaultTooltip
    {
        public Func<ISeries, ChartPoint, string> SeriesTooltipFormatter;
        public Func<ChartPoint, string> ClassNameTooltipFormatter;
        /// <summary>
        /// Diameter of each row's dot; TooltipTextSize sets the size of every label.
        /// </summary>
        public float GeometrySize = 10;
        public float TooltipTextSize = 12f;
        public CustomChartTooltip()
            : base()
        {
        }

        protected override Layout<SkiaSharpDrawingContext> GetLayout(IEnumerable<ChartPoint> foundPoints, Chart chart)
        {
            // The outer stack is aligned to the end on both axes, with 10 pixels of padding around
            // all rows.
            var content = new StackLayout
            {
                Padding = new Padding(10),
                Orientation = ContainerOrientation.Vertical,
                HorizontalAlignment = Align.End,
                VerticalAlignment = Align.End
            };

            if (ClassNameTooltipFormatter != null)
            {
                var titleLayout = new StackLayout
                {
                    Orientation = ContainerOrientation.Horizontal,
                    VerticalAlignment = Align.End,
                    HorizontalAlignment = Align.End,
                };

                // Only the first found point supplies the title: the loop adds one label and
                // breaks. With no points, the title row is still added but stays empty.
                foreach (var point in foundPoints)
                {
                       titleLayout.Children.Add(new LabelGeometry()
                    {
                        Text = ClassNameTooltipFormatter(point),
                        Paint = chart.View?.TooltipTextPaint,
                        TextSize = TooltipTextSize,
                        Padding = new Padding(8, 0),
                        VerticalAlign = Align.Start,
                        HorizontalAlign = Align.Start
                    });
                    break;
                }
                content.Children.Add(titleLayout);
            }

            foreach (var point in foundPoints)
            {
                var series = point.Context.Series;
                // With a null stroke the dot is only filled, in the color that GetGeometryFill
                // finds for the series.
                var bubble = new CircleGeometry()
                {
                    Width = GeometrySize,
                    Height = GeometrySize,
                    Fill = GetGeometryFill(series),
                    Stroke = null
                };

                // The label uses the chart view's tooltip text paint, which is null when the chart
                // has no view.
                var text = new LabelGeometry()
                {
                    Text = GetTooltipText(series, point),
                    Paint = chart.View?.TooltipTextPaint,
                    TextSize = TooltipTextSize,
                    Padding = new Padding(8, 0),
                    VerticalAlign = Align.Start,
                    HorizontalAlign = Align.Start
                };


                // Four pixels above and below each row keep consecutive points apart.
                var dotLayout = new StackLayout
                {
                    Orientation = ContainerOrientation.Horizontal,
                    Padding = new Padding(0, 4, 0, 4),
                    VerticalAlignment = Align.End,
                    HorizontalAlignment = Align.Start,
                };

                dotLayout.Children.Add(bubble);
                dotLayout.Children.Add(text);

                content.Children.Add(dotLayout);
            }
            return content;
        }

        private string GetTooltipText(ISeries series, ChartPoint point)
        {
            if (SeriesTooltipFormatter == null) return string.Empty;
            return SeriesTooltipFormatter.Invoke(series, point);
        }

        /// <summary>
        /// Only series of double values with a SolidColorPaint match. Line series use GeometryFill,
        /// their marker color; column, stacked column, row, stacked row and pie series use Fill. A
        /// new paint with the same color is returned instead of the series' own object. Anything
        /// else, such as gradient fills or other value types, gets SKColor.Empty, which is fully
        /// transparent, so its dot does not show.
        /// </summary>
        private Paint GetGeometryFill(ISeries series)
        {
            if (series is LineSeries<double> ls && ls.GeometryFill is SolidColorPaint lss)
            {
                return new SolidColorPaint(lss.Color);
            }
            if (series is ColumnSeries<double> cs && cs.Fill is SolidColorPaint csc)
            {
                return new SolidColorPaint(csc.Color);
            }
            if (series is StackedColumnSeries<double> scs && scs.Fill is SolidColorPaint scsc)
            {
                return new SolidColorPaint(scsc.Color);
            }
            if (series is RowSeries<double> rs && rs.Fill is SolidColorPaint rsc)
            {
                return new SolidColorPaint(rsc.Color);
            }

            if (series is StackedRowSeries<double> srs && srs.Fill is SolidColorPaint srsc)
            {
                return new SolidColorPaint(srsc.Color);
            }
            if (series is PieSeries<double> ps && ps.Fill is SolidColorPaint psc)
            {
                return new SolidColorPaint(psc.Color);
            }
            return new SolidColorPaint(SKColor.Empty);
        }
    }

    public class ChartPanel_ZuHeTu : ChartPanel_CartesianChart
    {
        protected override void OnPopuldate(ChartCard setting)
        {
            // The card must be a ChartCard_ZuHeTu and an evaluation callback must exist; otherwise
            // the chart stays as base.OnPopuldate left it.
            base.OnPopuldate(setting);

            ChartCard_ZuHeTu zuhetuSetting = setting as ChartCard_ZuHeTu;
            if (zuhetuSetting == null)
                return;

            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_CartesianChart renderKernalEngine = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart renderSetting = renderKernalEngine.GetChartRenderSetting(zuhetuSetting, ChartDataSourceValueEvalCallback);
            // Set after GetChartRenderSetting, so it overrides whatever line type that returned,
            // and before Render reads it.
            renderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.ZuHeTu;

            renderKernalEngine.Render(_chartRenderControl, renderSetting);
        }
    }
}
