/*
 * Turns a chart card's data source into a cartesian chart drawn with LiveCharts on a SkiaSharp
 * surface. GetChartRenderSetting evaluates the card's formula through a callback and reads the
 * resulting table: the first column gives category labels, each later column gives one numeric
 * series, and both are capped at 50. It then copies the card's display options into a
 * ChartRenderSetting_CartesianChart. Render reads that setting, sets the legend and axes (with the
 * axes swapped for Row and StackRow), builds one LiveCharts series per value list according to
 * LineType, and stores a ChartRenderPreviousRenderData_CartesianChart on the control. On the next
 * Render with the same LineType, GenerateStepAnimation compares the stored data with the new data
 * and, where the two match, writes the new values into the points already on screen so the change
 * animates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Holds no fields of its own. All state kept between renders lives in the chart control's
    /// PreviousRenderData, so one instance can render any number of controls. The public methods
    /// are virtual and the helpers are protected, so a subclass can change one step and reuse the
    /// rest.
    /// </summary>
    public class ChartRender_CartesianChart
    {
        /// <summary>
        /// Builds a render setting from a card. When the evaluated operand is not a
        /// DataTableOperand, the labels and series stay empty and the axis settings keep their
        /// constructed defaults. LineType and the axis titles are not assigned here, so Render sees
        /// whatever the caller sets on the returned object or the type's defaults. The returned
        /// ValueList is never null: it starts as an empty array, and every slot of a built array is
        /// filled by the column loop.
        /// </summary>
        public virtual ChartRenderSetting_CartesianChart GetChartRenderSetting(Model.ChartCard_CartesianChart chartSetting, Func<string, Model.Operand> dataSourceValueCalcCallback)
        {
            ChartRenderSetting_CartesianChart chartRenderSetting = new ChartRenderSetting_CartesianChart();

            List<string> labelList = new List<string>();
            ChartSeriesData[] valueList = new ChartSeriesData[0];
            AxisXRenderSetting_CartesianChart axisXRenderSetting = new AxisXRenderSetting_CartesianChart();
            AxisYRenderSetting_CartesianChart axisYRenderSetting = new AxisYRenderSetting_CartesianChart();

            // The callback is called exactly once per build, with the card's formula string. A
            // null result fails the type test below, just as any other non-table operand does, and
            // yields an empty chart setting.
            var valueOp = dataSourceValueCalcCallback(chartSetting.DataSourceFormula);
            if (valueOp is Model.DataTableOperand)
            {
                var dt = valueOp as Model.DataTableOperand;
                if (dt.ColsCount > 0)
                {
                    // Column 0 holds the categories, so there are ColsCount-1 series. A table with
                    // no columns leaves valueList empty but still marks the axes non-empty.
                    valueList = new ChartSeriesData[dt.ColsCount - 1];

                    // Every series is later given exactly len values, so all series line up with
                    // the label list index by index. Example: 120 rows are cut to 50 labels and 50
                    // values per series, and rows 50 to 119 are ignored.
                    var len = dt.RowsCount;
                    // Rows past 50 are dropped, so labels and every series always share the same
                    // length of at most 50.
                    var maxLabelCount = 50;
                    if (len > maxLabelCount)
                    {
                        len = maxLabelCount;
                    }

                    // 第一列是分类轴
                    for (var i = 0; i < len; i++)
                    {
                        var cellValue = dt.GetCellValue(i, 0);
                        // A null cell becomes an empty label. An empty label still takes its slot
                        // in the label list, so point indices stay aligned. Data label formatters
                        // in Render skip empty labels, but the animation check in
                        // GenerateStepAnimation still compares them.
                        var label = cellValue == null ? string.Empty : cellValue.ToStringOp().Value;
                        labelList.Add(label);
                    }

                    // 第二列及后续为数值列
                    for (var i = 1; i < dt.ColsCount; i++)
                    {
                        var seriesData = new ChartSeriesData();
                        valueList[i - 1] = seriesData;
                        // The column header becomes the LiveCharts series name and the key that
                        // GenerateStepAnimation uses to match series between renders. A renamed
                        // column therefore turns off the animation, and two columns with the same
                        // header share one key.
                        seriesData.SeriesName = dt.GetColumnName(i);
                        // The list is presized to the capped row count, because exactly len values
                        // are added below.
                        seriesData.ValueList = new List<double>(len);
                        var seriesValues = seriesData.ValueList;

                        for (var j = 0; j < len; j++)
                        {
                            var cellValue = dt.GetCellValue(j, i);
                            // Null cells become 0 so all series keep one value per category.
                            var value = cellValue == null ? 0 : cellValue.ToNumber().Value;
                            seriesValues.Add(value);
                        }
                    }

                    // Series past 50 are dropped after being built. Only the first 50 value
                    // columns are shown.
                    var maxSeriesCount = 50;
                    // Example: 60 value columns build 60 series. Array.Copy then keeps references
                    // to the first 50, which come from table columns 1 through 50.
                    if (valueList.Length > maxSeriesCount)
                    {
                        var tmpValueList = valueList;
                        valueList = new ChartSeriesData[maxSeriesCount];
                        Array.Copy(tmpValueList, valueList, valueList.Length);
                    }
                }

                // Both flags are cleared whenever the operand is a table, even one with no rows or
                // columns. Render then uses the (possibly empty) label array instead of
                // substituting an empty one.
                axisXRenderSetting.IsEmtpy = false;
                axisYRenderSetting.IsEmtpy = false;
            }

            chartRenderSetting.AxisXRenderSetting = axisXRenderSetting;
            // The label array is set through the axis setting that was just attached, so the
            // setting and chartRenderSetting.AxisXRenderSetting refer to the same object.
            chartRenderSetting.AxisXRenderSetting.Labels = labelList.ToArray();

            // The array is handed over as is. Render later reverses the ValueList inside each
            // series for the Row and StackRow types, which changes these same lists.
            chartRenderSetting.ValueList = valueList;

            chartRenderSetting.AxisYRenderSetting = axisYRenderSetting;

            // The legend position, grid line flag, label position and label content flags are
            // copied unchanged. Render interprets them, and any legend value outside Top, Left,
            // Right and Bottom hides the legend there.
            chartRenderSetting.LegendPosition = chartSetting.LegendPosition;
            chartRenderSetting.ShowGridLineY = chartSetting.ShowGridLineY;
            chartRenderSetting.DataLabelPosition = chartSetting.DataLabelPosition;
            chartRenderSetting.DataLabelContent = chartSetting.DataLabelContent;
            // The palette comes from a style lookup that is expected to return a non-null setting,
            // so the colour arrays are indexed with modulo and no null checks.
            chartRenderSetting.ChartColorSetting = ChartStyleManager.GetNotNullChartStyleSetting(chartSetting.ChartStyleId).ColorPalette;

            // Only ZuHeTu cards supply LineCount. For other cards the setting keeps its default
            // LineCount, which Render reads only when LineType is ZuHeTu.
            if (chartSetting is Model.ChartCard_ZuHeTu)
            {
                var zuHeTu = chartSetting as Model.ChartCard_ZuHeTu;
                chartRenderSetting.LineCount = zuHeTu.LineCount;
            }
            return chartRenderSetting;
        }

        /// <summary>
        /// Rebuilds the axes, sections, legend and series of target from renderSetting. The whole
        /// body sits in one try with an empty catch, so an exception quietly stops the rest of the
        /// setup and leaves on target whatever was already assigned. For Row and StackRow, it also
        /// reverses each series' ValueList in place before the series are built.
        /// </summary>
        public virtual void Render(CartesianChartEx target, ChartRenderSetting_CartesianChart renderSetting)
        {
            try
            {
                // A hidden legend also skips the legend paint setup. The flag gates only that
                // paint, not any series animation.
                bool enableSeriesAnimation = true;
                // Only the four named positions map to a visible legend. Every other enum value
                // falls into default and hides it.
                switch (renderSetting.LegendPosition)
                {
                    case Model.ChartLegendPosition.Top:
                        target.LegendPosition = LiveChartsCore.Measure.LegendPosition.Top;
                        break;
                    case Model.ChartLegendPosition.Left:
                        target.LegendPosition = LiveChartsCore.Measure.LegendPosition.Left;
                        break;
                    case Model.ChartLegendPosition.Right:
                        target.LegendPosition = LiveChartsCore.Measure.LegendPosition.Right;
                        break;
                    case Model.ChartLegendPosition.Bottom:
                        target.LegendPosition = LiveChartsCore.Measure.LegendPosition.Bottom;
                        break;
                    default:
                        target.LegendPosition = LiveChartsCore.Measure.LegendPosition.Hidden;
                        enableSeriesAnimation = false;
                        break;
                }

                if (enableSeriesAnimation)
                {
                    // The size and paint are assigned only when the legend is visible. A hidden
                    // legend therefore keeps whatever legend text values target already had.
                    target.LegendTextSize = ChartRenderCommsetting.LegendTextSize;

                    target.LegendTextPaint = new SolidColorPaint(renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor())
                    {
                        SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                    };
                }

                string[] xLabels = null;
                // Every LineType other than Row and StackRow uses the upright layout, with
                // categories on the X axis and values on the Y axis. This includes StraightLine,
                // SmoothLine, Column, StackColumn and ZuHeTu.
                if (renderSetting.LineType != ChartRenderSetting_CartesianChart.SeriesLineType.Row && renderSetting.LineType != ChartRenderSetting_CartesianChart.SeriesLineType.StackRow)
                {
                    // The labels are copied with ToArray, so the axis does not share the array
                    // held in the setting. A null axis setting, the IsEmtpy flag or null Labels
                    // all give an empty array, and the label lookups in the formatters then add no
                    // category text.
                    xLabels = renderSetting.AxisXRenderSetting != null && !renderSetting.AxisXRenderSetting.IsEmtpy ? (renderSetting.AxisXRenderSetting.Labels == null ? new string[0] : renderSetting.AxisXRenderSetting.Labels.ToArray()) : new string[0];

                    var axisX = new Axis
                    {
                        Name = renderSetting.AxisXRenderSetting.Title,
                        Labels = xLabels,
                        TextSize = ChartRenderCommsetting.LabelFontSize,
                        LabelsPaint = new SolidColorPaint(renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor())
                        {
                            SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                        },
                    };

                    // A new axis array replaces the old one on every render, so axis options never
                    // carry over from an earlier chart.
                    target.XAxes = new[] { axisX };

                    // Only MinValue and MaxValue of the returned data are read below. The target
                    // lines are passed along with the values, so they can take part in that
                    // minimum and maximum.
                    var yvd = ChartRenderHelper_CartesianChart.GetAxisYNiceRenderData(renderSetting, renderSetting.ValueList, renderSetting.AxisYRenderSetting.TargetLines);

                    double? minLimit = null;
                    double? maxLimit = null;

                    // Non-negative data is anchored at zero. When negatives exist, the limits are
                    // left to LiveCharts. The all-zero branch below is reached only when MinValue
                    // is negative, which cannot be zero, so the 0 to 100 range is never applied.
                    if (yvd.MinValue >= 0)
                    {
                        minLimit = 0;
                    }
                    else if (yvd.MinValue == 0 && yvd.MaxValue == 0)
                    {
                        minLimit = 0;
                        maxLimit = 100;
                    }

                    // The value axis leaves MinLimit or MaxLimit null unless set above, and
                    // LiveCharts then fits that end to the data. The labeler rounds tick values to
                    // 4 decimals, so 0.123456 shows as "0.1235". Dashed separators (2 on, 2 off, 1
                    // px) appear only when ShowGridLineY is set.
                    var axisY = new Axis
                    {
                        MinLimit = minLimit,
                        MaxLimit = maxLimit,

                        TextSize = ChartRenderCommsetting.LabelFontSize,
                        LabelsPaint = new SolidColorPaint(renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor())
                        {
                            SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                        },

                        SeparatorsPaint = renderSetting.ShowGridLineY ? new SolidColorPaint(renderSetting.ChartColorSetting.YAixGridLineColor.ToSKColor())
                        {
                            StrokeThickness = 1,
                            PathEffect = new LiveChartsCore.SkiaSharpView.Painting.Effects.DashEffect(new float[] { 2, 2 })
                        } : null,
                        Labeler = (value) => Math.Round(value, 4).ToString(),
                    };

                    target.YAxes = new[] { axisY };

                    // The zero-width section draws a solid baseline at value 0 even when dashed
                    // grid lines are off.
                    target.Sections = new List<RectangularSection>()
                    {
                        new RectangularSection{ Yi = 0, Yj = 0, Fill = null , Stroke = new SolidColorPaint(renderSetting.ChartColorSetting.YAixGridLineColor.ToSKColor()){ StrokeThickness = 1 } }
                    };
                }
                else
                {
                    //横向
                    string[] yLabels = renderSetting.AxisXRenderSetting != null && !renderSetting.AxisXRenderSetting.IsEmtpy ? (renderSetting.AxisXRenderSetting.Labels == null ? new string[0] : renderSetting.AxisXRenderSetting.Labels.Reverse().ToArray()) : new string[0];
                    // In the horizontal layout the reversed labels also serve as xLabels, because
                    // the formatters and tooltips below look up labels by point index. Example:
                    // labels [A, B, C] become [C, B, A], and together with the reversed values,
                    // point 0 then refers to C.
                    xLabels = yLabels;

                    // This is the category axis in the horizontal layout. It never draws
                    // separators, whatever ShowGridLineY says.
                    var axisY = new Axis
                    {
                        Name = renderSetting.AxisXRenderSetting.Title,
                        Labels = yLabels,
                        TextSize = ChartRenderCommsetting.LabelFontSize,
                        SeparatorsPaint = null,
                        LabelsPaint = new SolidColorPaint(renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor())
                        {
                            SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                        },
                    };

                    target.YAxes = new[] { axisY };

                    // The reversal has to happen before the series are built below, so that the
                    // order of each ObservableValue collection matches yLabels. Example: values
                    // [1, 2, 3] for [A, B, C] become [3, 2, 1] for [C, B, A].
                    foreach (var v in renderSetting.ValueList)
                    {
                        // This reverses the caller's lists in place. Rendering the same setting
                        // object twice therefore flips the order back.
                        v.ValueList.Reverse();
                    }

                    // The reversed order does not affect the result here, because the code below
                    // reads only the minimum and maximum.
                    var yvd = ChartRenderHelper_CartesianChart.GetAxisYNiceRenderData(renderSetting, renderSetting.ValueList, renderSetting.AxisYRenderSetting.TargetLines);

                    double? minLimit = null;
                    double? maxLimit = null;

                    // This is the same limit rule as in the upright layout. Here the limits go on
                    // the X axis, because the values now run horizontally.
                    if (yvd.MinValue >= 0)
                    {
                        minLimit = 0;
                    }
                    else if (yvd.MinValue == 0 && yvd.MaxValue == 0)
                    {
                        minLimit = 0;
                        maxLimit = 100;
                    }


                    // The value axis is X in this layout. ShowGridLineY still controls its
                    // separators, which now draw as vertical dashed lines.
                    var axisX = new Axis
                    {
                        MinLimit = minLimit,
                        MaxLimit = maxLimit,

                        TextSize = ChartRenderCommsetting.LabelFontSize,
                        LabelsPaint = new SolidColorPaint(renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor())
                        {
                            SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                        },

                        SeparatorsPaint = renderSetting.ShowGridLineY ? new SolidColorPaint(renderSetting.ChartColorSetting.YAixGridLineColor.ToSKColor())
                        {
                            StrokeThickness = 1,
                            PathEffect = new LiveChartsCore.SkiaSharpView.Painting.Effects.DashEffect(new float[] { 2, 2 })
                        } : null,
                        Labeler = (value) => Math.Round(value, 4).ToString(),
                    };

                    target.XAxes = new[] { axisX };
                    // Xi and Xj are both 0, so this section draws the zero baseline as a vertical
                    // line across the rows.
                    target.Sections = new List<RectangularSection>
                    {
                        new RectangularSection{ Xi = 0, Xj = 0, Fill = null , Stroke = new SolidColorPaint(renderSetting.ChartColorSetting.YAixGridLineColor.ToSKColor()){ StrokeThickness = 1 } }
                    };
                }

                // A new record is made on every render. Its LineType and labels are what the next
                // render compares against.
                var chartRenderPreviousRenderData = new ChartRenderPreviousRenderData_CartesianChart();
                chartRenderPreviousRenderData.LineType = renderSetting.LineType;
                // xLabels is non-null here, because both branches assign an array. In the
                // horizontal layout it holds the reversed labels, so changing the order of the
                // categories also stops the next render from animating.
                chartRenderPreviousRenderData.DataLabelList = xLabels.ToList();

                // DataLabelContent is a flag set, and zero means no label parts. In that case the
                // label paint is null, so LiveCharts draws no data labels.
                bool dataLabelCanShowName = renderSetting.DataLabelContent != 0;

                // This list is put on target only when the chart is rebuilt instead of animated.
                var seriesList = new List<ISeries>();

                // A null ValueList skips all series building, and also skips the series
                // assignment, the stored render data, the finding strategy and the tooltip paint
                // further down. The series from the previous render stay on the chart in that
                // case.
                if (renderSetting.ValueList != null)
                {
                    // StraightLine and SmoothLine share one branch, and only LineSmoothness tells
                    // them apart. The inner check below repeats this same condition, so it is
                    // always true inside the loop.
                    if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StraightLine || renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.SmoothLine)
                    {

                        for (var i = 0; i < renderSetting.ValueList.Length; i++)
                        {
                            var seriesData = renderSetting.ValueList[i];
                            // Series colours cycle through the palette. Example: with 3 palette
                            // colours, series index 3 reuses colour 0. An empty SeriesColor array
                            // makes the modulo throw, and the outer catch ends the render.
                            var paint = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();

                            if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StraightLine || renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.SmoothLine)
                            {
                                // LiveCharts calls this for each point when it draws data labels.
                                // The closure holds on to seriesData, xLabels and renderSetting,
                                // so the label text always reflects this render's setting.
                                // Example: with all three flags set, series "Sales", category "Q1"
                                // and value 42 give "Sales  Q1  42".
                                Func<ChartPoint, string> getLabelTextFun = value =>
                                {
                                    StringBuilder sb = new StringBuilder();
                                    if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                    {
                                        sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                    }

                                    if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                    {
                                        // value.Index is the point's position in its series, which
                                        // is also its category index. The bounds check makes the
                                        // category part empty when there are fewer labels than
                                        // points, for example when the axis setting was IsEmtpy.
                                        int xIndex = value.Index;
                                        if (xLabels != null && xIndex >= 0 && xIndex < xLabels.Length)
                                        {
                                            if (!string.IsNullOrEmpty(xLabels[xIndex]))
                                            {
                                                if (sb.Length > 0)
                                                {
                                                    sb.Append("  ");
                                                }
                                                sb.Append(xLabels[xIndex]);
                                            }
                                        }
                                    }

                                    if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                    {
                                        if (sb.Length > 0)
                                        {
                                            sb.Append("  ");
                                        }
                                        // Values are rounded to 4 decimals, so 1.23456 shows as
                                        // "1.2346". Parts are joined with two spaces, and an empty
                                        // category label is skipped.
                                        sb.Append(Math.Round(value.Coordinate.PrimaryValue, 4).ToString());
                                    }

                                    return sb.ToString();
                                };

                                // The raw doubles are wrapped in ObservableValue objects so that
                                // GenerateStepAnimation can later assign Value in place and
                                // LiveCharts animates the change. This same collection instance is
                                // recorded in the render data below.
                                var valueObservableCollections = new ObservableCollection<ObservableValue>();
                                foreach (var value in seriesData.ValueList)
                                {
                                    valueObservableCollections.Add(new ObservableValue { Value = value });
                                }
                                // The area under the line is transparent. Markers are 10 units
                                // wide, filled with the series colour and outlined with the panel
                                // background colour. SmoothLine uses smoothness 1, and
                                // StraightLine uses 0.
                                var lineSeries = new LineSeries<ObservableValue>
                                {
                                    Values = valueObservableCollections,
                                    Name = seriesData != null ? seriesData.SeriesName : string.Empty,

                                    Fill = new SolidColorPaint(SKColors.Transparent),
                                    GeometryStroke = new SolidColorPaint(renderSetting.ChartColorSetting.ChartPanelBackgroundColor.ToSKColor()),

                                    GeometryFill = new SolidColorPaint(paint) { StrokeThickness = 2 },
                                    GeometrySize = 10,

                                    LineSmoothness = renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.SmoothLine ? 1.0F : 0F,
                                    Stroke = new SolidColorPaint(paint) { StrokeThickness = 2 },
                                    DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                    DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(paint) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                    DataLabelsPosition = LiveChartsCore.Measure.DataLabelsPosition.Top,
                                    DataLabelsFormatter = (value) => getLabelTextFun(value),
                                };

                                seriesList.Add(lineSeries);

                                // The series goes into the displayed list and also into the
                                // record's SeriesList. The record's list is used for the type
                                // check on the next render and becomes the bound list once an
                                // animation has taken place.
                                chartRenderPreviousRenderData.SeriesList.Add(lineSeries);

                                var lcRenderData = new ChartRenderPreviousRenderData_CartesianChart.LineColumnRenderData();
                                lcRenderData.Series = lineSeries;
                                lcRenderData.DataPointsList = valueObservableCollections;
                                lcRenderData.LineName = lineSeries.Name;

                                // Unnamed series are left out of SeriesDic. When a later series
                                // has the same name, it replaces the earlier entry.
                                if (!string.IsNullOrEmpty(lcRenderData.LineName))
                                {
                                    chartRenderPreviousRenderData.SeriesDic[lcRenderData.LineName] = lcRenderData;
                                }
                            }
                        }
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.Column)
                    {
                        for (var i = 0; i < renderSetting.ValueList.Length; i++)
                        {
                            var seriesData = renderSetting.ValueList[i];
                            var paint = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();

                            // With inside labels, the label text uses the bar's own colour.
                            // Otherwise it uses the DataLabelColor palette, cycled by series index
                            // in the same way as SeriesColor. Inside labels are placed at Top and
                            // all others at End.
                            var dataLabelPaint = paint;
                            if (renderSetting.DataLabelPosition != Model.ChartDataLabelPosition.Inside)
                            {
                                dataLabelPaint = renderSetting.ChartColorSetting.DataLabelColor[i % renderSetting.ChartColorSetting.DataLabelColor.Length].ToSKColor();
                            }

                            Func<ChartPoint, string> getLabelTextFun = (value) =>
                            {
                                StringBuilder sb = new StringBuilder();
                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                {
                                    int xIndex = value.Index;
                                    if (xLabels != null && xIndex >= 0 && xIndex < xLabels.Length)
                                    {
                                        if (!string.IsNullOrEmpty(xLabels[xIndex]))
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append("  ");
                                            }
                                            sb.Append(xLabels[xIndex]);
                                        }
                                    }
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value.Coordinate.PrimaryValue, 4).ToString());
                                }

                                return sb.ToString();
                            };

                            var valueObservableCollections = new ObservableCollection<ObservableValue>();
                            foreach (var value in seriesData.ValueList)
                            {
                                valueObservableCollections.Add(new ObservableValue { Value = value });
                            }


                            // Bars have square corners (Rx and Ry are 0) and are at most 40 units
                            // wide. Fill and stroke share the series colour.
                            var barSeries = new ColumnSeries<ObservableValue>
                            {
                                Values = valueObservableCollections,
                                Name = seriesData != null ? seriesData.SeriesName : string.Empty,
                                Fill = new SolidColorPaint(paint),
                                Stroke = new SolidColorPaint(paint),
                                Rx = 0,
                                Ry = 0,

                                DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(dataLabelPaint) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                DataLabelsPosition = renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside ? LiveChartsCore.Measure.DataLabelsPosition.Top : LiveChartsCore.Measure.DataLabelsPosition.End,
                                DataLabelsFormatter = (value) => getLabelTextFun(value),
                                MaxBarWidth = 40
                            };

                            seriesList.Add(barSeries);

                            chartRenderPreviousRenderData.SeriesList.Add(barSeries);

                            var lcRenderData = new ChartRenderPreviousRenderData_CartesianChart.LineColumnRenderData();
                            lcRenderData.Series = barSeries;
                            lcRenderData.DataPointsList = valueObservableCollections;
                            lcRenderData.LineName = barSeries.Name;

                            if (!string.IsNullOrEmpty(lcRenderData.LineName))
                            {
                                chartRenderPreviousRenderData.SeriesDic[lcRenderData.LineName] = lcRenderData;
                            }
                        }
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StackColumn)
                    {
                        for (var i = 0; i < renderSetting.ValueList.Length; i++)
                        {
                            var seriesData = renderSetting.ValueList[i];
                            var paint = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();
                            // Example with 3 series and inside labels: series 0 and 1 get white
                            // labels, and series 2 keeps its own colour. With outside labels,
                            // every series takes its colour from DataLabelColor.
                            var dataLabelColor = paint;
                            if (renderSetting.DataLabelPosition != Model.ChartDataLabelPosition.Inside)
                            {
                                dataLabelColor = renderSetting.ChartColorSetting.DataLabelColor[i % renderSetting.ChartColorSetting.DataLabelColor.Length].ToSKColor();
                            }
                            else if (i != renderSetting.ValueList.Length - 1)
                            {
                                dataLabelColor = SKColors.White;
                            }

                            Func<ChartPoint, string> getLabelTextFun = (value) =>
                            {
                                StringBuilder sb = new StringBuilder();
                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                {
                                    int xIndex = value.Index;
                                    if (xLabels != null && xIndex >= 0 && xIndex < xLabels.Length)
                                    {
                                        if (!string.IsNullOrEmpty(xLabels[xIndex]))
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append("  ");
                                            }
                                            sb.Append(xLabels[xIndex]);
                                        }
                                    }
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value.Coordinate.PrimaryValue, 4).ToString());
                                }

                                return sb.ToString();
                            };

                            var valueObservableCollections = new ObservableCollection<ObservableValue>();
                            foreach (var value in seriesData.ValueList)
                            {
                                valueObservableCollections.Add(new ObservableValue { Value = value });
                            }


                            // ZIndex counts down from the series count. Example: with 3 series the
                            // ZIndex values are 3, 2 and 1, so series 0 gets the highest value.
                            var barSeries = new StackedColumnSeries<ObservableValue>
                            {
                                Values = valueObservableCollections,
                                Name = seriesData != null ? seriesData.SeriesName : string.Empty,
                                Fill = new SolidColorPaint(paint),
                                Stroke = new SolidColorPaint(paint),
                                Rx = 0,
                                Ry = 0,

                                DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(dataLabelColor) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                DataLabelsPosition = renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside ? LiveChartsCore.Measure.DataLabelsPosition.Top : LiveChartsCore.Measure.DataLabelsPosition.End,
                                DataLabelsFormatter = (value) => getLabelTextFun(value),
                                MaxBarWidth = 40,
                                ZIndex = renderSetting.ValueList.Length - i
                            };

                            seriesList.Add(barSeries);

                            chartRenderPreviousRenderData.SeriesList.Add(barSeries);

                            var lcRenderData = new ChartRenderPreviousRenderData_CartesianChart.LineColumnRenderData();
                            lcRenderData.Series = barSeries;
                            lcRenderData.DataPointsList = valueObservableCollections;
                            lcRenderData.LineName = barSeries.Name;

                            if (!string.IsNullOrEmpty(lcRenderData.LineName))
                            {
                                chartRenderPreviousRenderData.SeriesDic[lcRenderData.LineName] = lcRenderData;
                            }
                        }
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.Row)
                    {
                        // With inside labels, this finds the series holding the single largest
                        // value. Only that series' bar gets extra padding for its label.
                        var maxIndex = -1;
                        double seriesMaxValue = 0;
                        // The maximum is searched only for inside labels. Otherwise maxIndex stays
                        // -1, and no row series gets extra padding below. Example: A = [3, 9] and
                        // B = [12, 1] give maxIndex 1 and seriesMaxValue 12. Because the
                        // comparison is strict, the earlier series wins a tie.
                        if (renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside)
                        {
                            // 计算数值最大的那条数据
                            for (var i = 0; i < renderSetting.ValueList.Length; i++)
                            {
                                if (maxIndex == -1)
                                {
                                    maxIndex = i;
                                    // A series with no values counts as a maximum of 0.
                                    seriesMaxValue = renderSetting.ValueList[i].ValueList.DefaultIfEmpty().Max();
                                }
                                else
                                {
                                    var maxNumber = renderSetting.ValueList[i].ValueList.DefaultIfEmpty().Max();
                                    if (maxNumber > seriesMaxValue)
                                    {
                                        maxIndex = i;
                                        seriesMaxValue = maxNumber;
                                    }
                                }
                            }
                        }

                        for (var i = 0; i < renderSetting.ValueList.Length; i++)
                        {
                            var seriesData = renderSetting.ValueList[i];

                            var paint = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();
                            var dataLabelColor = paint;
                            // Outside labels take their colour from the DataLabelColor palette,
                            // and inside labels start with the series colour. The single-series
                            // case below then overrides inside labels once more.
                            if (renderSetting.DataLabelPosition != Model.ChartDataLabelPosition.Inside)
                            {
                                dataLabelColor = renderSetting.ChartColorSetting.DataLabelColor[i % renderSetting.ChartColorSetting.DataLabelColor.Length].ToSKColor();
                            }

                            // A single row series coloured per point has no one bar colour to
                            // match, so the label uses the axis label colour.
                            if (renderSetting.ValueList.Length == 1 && renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside)
                            {
                                dataLabelColor = renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor();
                            }

                            Func<ChartPoint, string> getLabelTextFun = (value) =>
                            {
                                StringBuilder sb = new StringBuilder();
                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                {
                                    int xIndex = value.Index;
                                    if (xLabels != null && xIndex >= 0 && xIndex < xLabels.Length)
                                    {
                                        if (!string.IsNullOrEmpty(xLabels[xIndex]))
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append("  ");
                                            }
                                            sb.Append(xLabels[xIndex]);
                                        }
                                    }
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value.Coordinate.PrimaryValue, 4).ToString());
                                }

                                return sb.ToString();
                            };

                            // labelsAtRight decides between the Right position and the Start/End
                            // choice in DataLabelsPosition below.
                            var labelsAtRight = false;

                            var valueObservableCollections = new ObservableCollection<ObservableValue>();

                            var hasMinusNumber = false;

                            foreach (var value in seriesData.ValueList)
                            {
                                valueObservableCollections.Add(new ObservableValue { Value = value });
                                // The small tolerance treats values like -1e-9 as zero. A row
                                // series with no negatives and inside labels puts its labels to
                                // the right of the bar.
                                if (value < -0.000001)
                                {
                                    hasMinusNumber = true;
                                }
                            }

                            // Example: with inside labels, [-2, 5] gives Start, and [2, 5] gives
                            // Right. With any other label position the result is End, whatever the
                            // signs.
                            if (!hasMinusNumber && renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside)
                            {
                                labelsAtRight = true;
                            }

                            var barSeries = new RowSeries<ObservableValue>
                            {
                                Values = valueObservableCollections,
                                Name = seriesData != null ? seriesData.SeriesName : string.Empty,
                                Fill = new SolidColorPaint(paint),
                                Stroke = new SolidColorPaint(paint),
                                Rx = 0,
                                Ry = 0,

                                MaxBarWidth = 40,

                                DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(dataLabelColor) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                DataLabelsPosition = !labelsAtRight ? (renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside ? LiveChartsCore.Measure.DataLabelsPosition.Start : LiveChartsCore.Measure.DataLabelsPosition.End) : LiveChartsCore.Measure.DataLabelsPosition.Right,
                                DataLabelsFormatter = (value) => getLabelTextFun(value),
                                XToolTipLabelFormatter = (point) =>
                                {
                                    var index = point.Index;
                                    if (xLabels != null && index >= 0 && index < xLabels.Length)
                                    {
                                        return xLabels[index];
                                    }
                                    return index.ToString();
                                },
                                YToolTipLabelFormatter = (point) => Math.Round(point.Coordinate.PrimaryValue, 4).ToString() ?? ""
                            };

                            seriesList.Add(barSeries);

                            chartRenderPreviousRenderData.SeriesList.Add(barSeries);

                            var lcRenderData = new ChartRenderPreviousRenderData_CartesianChart.LineColumnRenderData();
                            lcRenderData.Series = barSeries;
                            lcRenderData.DataPointsList = valueObservableCollections;
                            lcRenderData.LineName = barSeries.Name;

                            if (!string.IsNullOrEmpty(lcRenderData.LineName))
                            {
                                chartRenderPreviousRenderData.SeriesDic[lcRenderData.LineName] = lcRenderData;
                            }


                            // 只有一条数据时，按照每一个点不同颜色显示
                            if (renderSetting.ValueList.Length == 1)
                            {
                                // With a single series, each bar gets its own palette colour. The
                                // palette index is mirrored because the row values were reversed
                                // so the first category appears at the top. This keeps the colours
                                // aligned with the original category order.
                                SKColor[] pointPaints = new SKColor[seriesData.ValueList.Count];
                                // Example with 3 palette colours and 4 points: displayed points 0,
                                // 1, 2 and 3 get colours 0, 2, 1 and 0. Displayed point j stands
                                // for original category 3 - j, so each category k keeps colour k %
                                // 3, and its bar colour matches the vertical chart types.
                                for (var j = 0; j < pointPaints.Length; j++)
                                {
                                    var valueIndex = (pointPaints.Length - 1 - j);  // 因为页面做了反转优化，需要将此处也进行反转
                                    var color =  renderSetting.ChartColorSetting.SeriesColor[valueIndex % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();
                                    pointPaints[j] = color;
                                }
                                // The callback replaces the series-wide Fill and Stroke one point
                                // at a time. New paint objects are created on every measure pass.
                                // A point without a Visual yet is skipped and gets painted on a
                                // later pass.
                                barSeries.OnPointMeasured((point) =>
                                {
                                    if (point.Visual == null)
                                    {
                                        return;
                                    }

                                    // The modulo guards against a point index beyond the array if
                                    // the values later grow past the count captured here.
                                    var pointPaint = pointPaints[point.Index % pointPaints.Length];
                                    point.Visual.Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(pointPaint);
                                    point.Visual.Stroke = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(pointPaint);
                                });
                            }


                            // This is never true when maxIndex is -1, so the padding is computed
                            // for at most one series.
                            if (i == maxIndex)
                            {
                                try
                                {
                                    // FindIndex uses exact equality. The value was taken from this
                                    // same list, so it is always found. If it appears twice, the
                                    // first index is used, and the ValueList was already reversed
                                    // above.
                                    var index = seriesData.ValueList.FindIndex(u => u == seriesMaxValue);

                                    var sb = new StringBuilder();
                                    if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                    {
                                        sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                    }

                                    if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                    {
                                        if (sb.Length > 0)
                                        {
                                            sb.Append("  ");
                                        }
                                        // Unlike the formatter, this skips the empty-label check.
                                        // An empty category still adds its separator, for example
                                        // "Sales" + "  " + "" + "  " + "12". When xLabels is
                                        // empty, the indexing throws, and the catch leaves
                                        // DataPadding unset.
                                        sb.Append(xLabels[index]);
                                    }

                                    if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                    {
                                        if (sb.Length > 0)
                                        {
                                            sb.Append("  ");
                                        }
                                        sb.Append(Math.Round(seriesMaxValue, 4).ToString());
                                    }

                                    // The text is built the same way the formatter would build it
                                    // for the largest bar, so the padding estimate matches the
                                    // label actually drawn there.
                                    float dataLabelSuggestPadding = GetDataLabelSuggestPadding(sb.ToString());
                                    // DataPadding on the X axis makes room for the end-of-bar
                                    // label on the widest bar. Example: "Sales  42" counts 9 units
                                    // and gives a padding of 1.3.
                                    barSeries.DataPadding = new LvcPoint(dataLabelSuggestPadding, 0);

                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StackRow)
                    {
                        for (var i = 0; i < renderSetting.ValueList.Length; i++)
                        {
                            var seriesData = renderSetting.ValueList[i];
                            var paint = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();
                            var dataLabelColor = paint;
                            // These are the same label colour rules as for StackColumn. Outside
                            // labels take their colour from DataLabelColor. Inside labels are
                            // white, except on the last series.
                            if (renderSetting.DataLabelPosition != Model.ChartDataLabelPosition.Inside)
                            {
                                dataLabelColor = renderSetting.ChartColorSetting.DataLabelColor[i % renderSetting.ChartColorSetting.DataLabelColor.Length].ToSKColor();
                            }
                            else if (i != renderSetting.ValueList.Length - 1)
                            {
                                dataLabelColor = SKColors.White;
                            }



                            Func<ChartPoint, string> getLabelTextFun = (value) =>
                            {
                                StringBuilder sb = new StringBuilder();
                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                {
                                    int xIndex = value.Index;
                                    if (xLabels != null && xIndex >= 0 && xIndex < xLabels.Length)
                                    {
                                        if (!string.IsNullOrEmpty(xLabels[xIndex]))
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append("  ");
                                            }
                                            sb.Append(xLabels[xIndex]);
                                        }
                                    }
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value.Coordinate.PrimaryValue, 4).ToString());
                                }

                                return sb.ToString();
                            };


                            var valueObservableCollections = new ObservableCollection<ObservableValue>();
                            foreach (var value in seriesData.ValueList)
                            {
                                valueObservableCollections.Add(new ObservableValue { Value = value });
                            }


                            // Inside labels sit in the middle of each segment and are shifted 1
                            // unit along X by DataLabelsTranslate. Outside labels sit at End, with
                            // no translate (null).
                            var barSeries = new StackedRowSeries<ObservableValue>
                            {
                                Values = valueObservableCollections,
                                Name = seriesData != null ? seriesData.SeriesName : string.Empty,
                                Fill = new SolidColorPaint(paint),
                                Stroke = new SolidColorPaint(paint),
                                Rx = 0,
                                Ry = 0,

                                MaxBarWidth = 40,

                                DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(dataLabelColor) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                DataLabelsPosition = renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside ? LiveChartsCore.Measure.DataLabelsPosition.Middle : LiveChartsCore.Measure.DataLabelsPosition.End,
                                DataLabelsTranslate = renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside ? new LvcPoint(1, 0) : (LvcPoint?)null,
                                DataLabelsFormatter = (value) => getLabelTextFun(value),
                                XToolTipLabelFormatter = (point) =>
                                {
                                    var index = point.Index;
                                    if (xLabels != null && index >= 0 && index < xLabels.Length)
                                    {
                                        return xLabels[index];
                                    }
                                    return index.ToString();
                                },
                                YToolTipLabelFormatter = (point) => Math.Round(point.Coordinate.PrimaryValue, 4).ToString() ?? "",
                                ZIndex = renderSetting.ValueList.Length - i
                            };

                            seriesList.Add(barSeries);

                            chartRenderPreviousRenderData.SeriesList.Add(barSeries);

                            var lcRenderData = new ChartRenderPreviousRenderData_CartesianChart.LineColumnRenderData();
                            lcRenderData.Series = barSeries;
                            lcRenderData.DataPointsList = valueObservableCollections;
                            lcRenderData.LineName = barSeries.Name;

                            if (!string.IsNullOrEmpty(lcRenderData.LineName))
                            {
                                chartRenderPreviousRenderData.SeriesDic[lcRenderData.LineName] = lcRenderData;
                            }
                        }

                        // Widens the data padding of the last (top-most) stacked series so the
                        // inside label on the longest total bar stays within the plot. The label
                        // width is estimated from the text it would show.
                        if (seriesList.Count > 0 && renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside)
                        {
                            try
                            {
                                var index = -1;
                                double maxAlbinoItemValue = 0;
                                // Finds the category with the largest stacked total. Example:
                                // series [1,5] and [2,1] give running totals of 3 and 6, so index
                                // becomes 1. The comparison happens after every added series, so a
                                // partial sum can also win. With negative values this may not be
                                // the final total.
                                for (var j = 0; j < renderSetting.ValueList[0].ValueList.Count; j++)
                                {
                                    double value = 0;
                                    for (var seriesIndex = 0; seriesIndex < seriesList.Count; seriesIndex++)
                                    {
                                        value += renderSetting.ValueList[seriesIndex].ValueList[j];
                                        if (index == -1)
                                        {
                                            index = j;
                                            maxAlbinoItemValue = value;
                                        }
                                        else
                                        {
                                            if (value > maxAlbinoItemValue)
                                            {
                                                index = j;
                                                maxAlbinoItemValue = value;
                                            }
                                        }
                                    }
                                }

                                // The label estimate uses the last series' own value at that
                                // category, not the stack total, because the inside label shown
                                // there is that series' own.
                                var seriesData = renderSetting.ValueList[renderSetting.ValueList.Count() - 1];

                                var sb = new StringBuilder();
                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    // If the Label flag is set but no category won, index stays
                                    // -1. xLabels[-1] then throws, and the empty catch skips the
                                    // padding.
                                    sb.Append(xLabels[index]);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                {
                                    // The index refers to the reversed value list, which matches
                                    // the reversed xLabels used above.
                                    var value = seriesData.ValueList[index];

                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value, 4).ToString());
                                }

                                float dataLabelSuggestPadding = GetDataLabelSuggestPadding(sb.ToString());

                                // The padding goes on the last series in seriesList, the one with
                                // the lowest ZIndex, which is 1.
                                seriesList[seriesList.Count - 1].DataPadding = new LvcPoint(dataLabelSuggestPadding, 0);

                            }
                            catch
                            {
                            }
                        }
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.ZuHeTu) // 组合图
                    {
                        // Lines start at 10000 and columns at 0, so every line draws above every
                        // column no matter how many series there are. This holds for fewer than
                        // 10000 columns.
                        var zIndex = 10000;
                        var barZIndex = 0;
                        for (var i = 0; i < renderSetting.ValueList.Length; i++)
                        {
                            var seriesData = renderSetting.ValueList[i];
                            var paint = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();
                            var dataLabelPaint = paint;
                            // Outside labels on both lines and columns use DataLabelColor, and
                            // inside labels use the series colour. Only the column branch below
                            // maps Inside to Top and everything else to End. Line labels are
                            // always at Top.
                            if (renderSetting.DataLabelPosition != Model.ChartDataLabelPosition.Inside)
                            {
                                dataLabelPaint = renderSetting.ChartColorSetting.DataLabelColor[i % renderSetting.ChartColorSetting.DataLabelColor.Length].ToSKColor();
                            }

                            Func<ChartPoint, string> getLabelTextFun = value =>
                            {
                                StringBuilder sb = new StringBuilder();
                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.SeriesName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Label) != 0)
                                {
                                    int xIndex = value.Index;
                                    if (xLabels != null && xIndex >= 0 && xIndex < xLabels.Length)
                                    {
                                        if (!string.IsNullOrEmpty(xLabels[xIndex]))
                                        {
                                            if (sb.Length > 0)
                                            {
                                                sb.Append("  ");
                                            }
                                            sb.Append(xLabels[xIndex]);
                                        }
                                    }
                                }

                                if ((renderSetting.DataLabelContent & Model.ChartDataLabelContent.Value) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value.Coordinate.PrimaryValue, 4).ToString());
                                }

                                return sb.ToString();
                            };

                            var valueObservableCollections = new ObservableCollection<ObservableValue>();
                            foreach (var value in seriesData.ValueList)
                            {
                                valueObservableCollections.Add(new ObservableValue { Value = value });
                            }

                            ISeries lcSeries = null;

                            // The first LineCount series are drawn as lines and the rest as
                            // columns. LineCount defaults to whatever the render setting holds
                            // when the card is not a combined chart.
                            if (i < renderSetting.LineCount)
                            {
                                // In ZuHeTu, lines are always straight (smoothness 0), whatever
                                // smoothing the other line types would use.
                                var lineSeries = new LineSeries<ObservableValue>
                                {
                                    Values = valueObservableCollections,
                                    Name = seriesData != null ? seriesData.SeriesName : string.Empty,

                                    Fill = new SolidColorPaint(SKColors.Transparent),
                                    GeometryStroke = new SolidColorPaint(renderSetting.ChartColorSetting.ChartPanelBackgroundColor.ToSKColor()),
                                    GeometryFill = new SolidColorPaint(paint) { StrokeThickness = 2 },
                                    GeometrySize = 10,
                                    LineSmoothness = 0,
                                    Stroke = new SolidColorPaint(paint) { StrokeThickness = 2 },

                                    DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                    DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(paint) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                    DataLabelsPosition = LiveChartsCore.Measure.DataLabelsPosition.Top,
                                    DataLabelsFormatter = (value) => getLabelTextFun(value),
                                    ZIndex = zIndex++
                                };

                                lcSeries = lineSeries;
                            }
                            else
                            {
                                var barSeries = new ColumnSeries<ObservableValue>
                                {
                                    Values = valueObservableCollections,
                                    Name = seriesData != null ? seriesData.SeriesName : string.Empty,
                                    Fill = new SolidColorPaint(paint),
                                    Stroke = new SolidColorPaint(paint),
                                    Rx = 0,
                                    Ry = 0,

                                    DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                                    DataLabelsPaint = dataLabelCanShowName ? new SolidColorPaint(dataLabelPaint) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                                    DataLabelsPosition = renderSetting.DataLabelPosition == Model.ChartDataLabelPosition.Inside ? LiveChartsCore.Measure.DataLabelsPosition.Top : LiveChartsCore.Measure.DataLabelsPosition.End,
                                    DataLabelsFormatter = (value) => getLabelTextFun(value),
                                    MaxBarWidth = 40,
                                    ZIndex = barZIndex++
                                };

                                lcSeries = barSeries;
                            }


                            seriesList.Add(lcSeries);

                            chartRenderPreviousRenderData.SeriesList.Add(lcSeries);

                            var lcRenderData = new ChartRenderPreviousRenderData_CartesianChart.LineColumnRenderData();
                            lcRenderData.Series = lcSeries;
                            lcRenderData.DataPointsList = valueObservableCollections;
                            // The name is read from the series that was just built, so an empty
                            // SeriesName keeps a ZuHeTu series out of SeriesDic, exactly as in the
                            // other branches.
                            lcRenderData.LineName = lcSeries.Name;

                            if (!string.IsNullOrEmpty(lcRenderData.LineName))
                            {
                                chartRenderPreviousRenderData.SeriesDic[lcRenderData.LineName] = lcRenderData;
                            }
                        }
                    }


                    // A changed chart type, or no earlier render on this control, always rebuilds
                    // the series. Animating is attempted only between renders of the same
                    // LineType.
                    var preRenderData = target.PreviousRenderData as ChartRenderPreviousRenderData_CartesianChart;
                    // The as cast gives null both when nothing is stored and when the stored
                    // object is of another type. Either case rebuilds the chart without animation.
                    if (preRenderData == null || preRenderData.LineType != chartRenderPreviousRenderData.LineType)
                    {
                        target.Series = seriesList;
                    }
                    else
                    {
                        // GenerateStepAnimation itself decides whether target.Series is replaced.
                        // It also rewrites the record's SeriesList and SeriesDic before the record
                        // is stored below.
                        GenerateStepAnimation(target, preRenderData, chartRenderPreviousRenderData);
                    }

                    // This is stored after GenerateStepAnimation, which may have swapped in the
                    // old series objects. The next call therefore compares against what is
                    // actually on screen.
                    target.PreviousRenderData = chartRenderPreviousRenderData;

                    // The column types and ZuHeTu find the hovered points by X alone, and the row
                    // types by Y alone, because their categories lie on Y. StraightLine,
                    // SmoothLine and any other type compare both coordinates.
                    if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.Column || renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StackColumn)
                    {
                        target.FindingStrategy = LiveChartsCore.Measure.FindingStrategy.CompareOnlyXTakeClosest;
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.Row || renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StackRow)
                    {
                        target.FindingStrategy = LiveChartsCore.Measure.FindingStrategy.CompareOnlyYTakeClosest;
                    }
                    else if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.ZuHeTu)
                    {
                        target.FindingStrategy = LiveChartsCore.Measure.FindingStrategy.CompareOnlyXTakeClosest;
                    }
                    else
                    {
                        target.FindingStrategy = LiveChartsCore.Measure.FindingStrategy.CompareAllTakeClosest;
                    }

                    // The tooltip text is a fixed size 13 in black. It does not come from the
                    // palette, unlike the axis and legend text.
                    target.TooltipTextSize = 13;
                    target.TooltipTextPaint = new SolidColorPaint(new SKColor(0, 0, 0))
                    {
                        SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                    };
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Estimates the X-axis padding for a bar-end label from its text length. Characters up to
        /// 255 count as 1 and all others count as 2. Example: "销售  12" counts 4+2+2=8 and gives
        /// 1.2. A null label gives 1, and the result is at least 1 and at most 3 for widths above
        /// 26.
        /// </summary>
        protected static float GetDataLabelSuggestPadding(string dataLabel)
        {
            if (dataLabel == null)
            {
                return 1;
            }

            // LiveCharts2有一个未修改的Bug,当最后一个数据的dataLabel超出屏幕范围的时候并不会在屏幕内换行

            var textWidth = 0f;

            // The loop counts UTF-16 code units, so a character outside the Basic Multilingual
            // Plane adds 2 for each of its two surrogate halves, 4 in total.
            for (var i = 0; i < dataLabel.Length; i++)
            {
                var c = dataLabel[i];

                // Widths are whole numbers, so the paired equality checks below cover every value
                // between 5 and 26 without gaps.
                if (c >= '\0' && c <= (char)255)
                {
                    textWidth += 1;
                }
                else
                {
                    textWidth += 2;
                }
            }

            var dataLabelSuggestPadding = 0f;
            // The widths form a step table. Example: width 4 gives 1.0, 10 gives 1.3, 16 gives
            // 1.8, and 30 gives 3. Widths 19 through 22 all map to 2.4.
            if (textWidth <= 4)
            {
                dataLabelSuggestPadding = 1.0F;
            }
            else if (textWidth == 5 || textWidth == 6)
            {
                dataLabelSuggestPadding = 1.1F;
            }
            else if (textWidth == 7 || textWidth == 8)
            {
                dataLabelSuggestPadding = 1.2F;
            }
            else if (textWidth == 9 || textWidth == 10)
            {
                dataLabelSuggestPadding = 1.3F;
            }
            else if (textWidth == 11 || textWidth == 12)
            {
                dataLabelSuggestPadding = 1.4F;
            }
            else if (textWidth == 13 || textWidth == 14)
            {
                dataLabelSuggestPadding = 1.6F;
            }
            else if (textWidth == 15 || textWidth == 16)
            {
                dataLabelSuggestPadding = 1.8F;
            }
            else if (textWidth == 17 || textWidth == 18)
            {
                dataLabelSuggestPadding = 2F;
            }
            else if (textWidth == 19 || textWidth == 20)
            {
                dataLabelSuggestPadding = 2.4F;
            }
            else if (textWidth == 21 || textWidth == 22)
            {
                dataLabelSuggestPadding = 2.4F;
            }
            else if (textWidth == 23 || textWidth == 24)
            {
                dataLabelSuggestPadding = 2.6F;
            }
            else if (textWidth == 25 || textWidth == 26)
            {
                dataLabelSuggestPadding = 2.9F;
            }
            else
            {
                dataLabelSuggestPadding = 3F;
            }


            if (dataLabelSuggestPadding < 1)
            {
                dataLabelSuggestPadding = 1;
            }

            return dataLabelSuggestPadding;
        }

        /// <summary>
        /// This is stored on the chart control between renders so the next render can diff
        /// categories and series. SeriesDic maps non-empty series names to their live point
        /// collections.
        /// </summary>
        protected class ChartRenderPreviousRenderData_CartesianChart
        {
            /// <summary>
            /// Render compares this with the new LineType. A different type always rebuilds the
            /// chart instead of animating.
            /// </summary>
            public ChartRenderSetting_CartesianChart.SeriesLineType LineType;
            /// <summary>
            /// These are the category labels in displayed order. GenerateStepAnimation compares
            /// them entry by entry.
            /// </summary>
            public List<string> DataLabelList = new List<string>();
            public Dictionary<string, LineColumnRenderData> SeriesDic = new Dictionary<string, LineColumnRenderData>();

            /// <summary>
            /// This is in creation order. It is compared by element type on the next render, and it
            /// is the list bound to the chart after an animated update.
            /// </summary>
            public ObservableCollection<ISeries> SeriesList = new ObservableCollection<ISeries>();

            /// <summary>
            /// Pairs one series with the ObservableValue collection it displays. DataPointsList is
            /// the same instance as the series' Values, so assigning a point's Value updates the
            /// drawn series directly.
            /// </summary>
            public class LineColumnRenderData
            {
                /// <summary>
                /// This is a copy of the series' Name at render time, and it is also the series'
                /// key in SeriesDic.
                /// </summary>
                public string LineName;
                public ObservableCollection<ObservableValue> DataPointsList = new ObservableCollection<ObservableValue>();

                public ISeries Series;
            }

        }
        /// <summary>
        /// Updates the previous render's series in place so LiveCharts animates value changes
        /// instead of rebuilding the chart. It animates only when the category labels match in
        /// count and order, the named series match as a set, and the series types match position by
        /// position. On any mismatch it returns early, and the finally block assigns the freshly
        /// built series to the chart.
        /// </summary>
        protected void GenerateStepAnimation(CartesianChartEx target, ChartRenderPreviousRenderData_CartesianChart preRenderData, ChartRenderPreviousRenderData_CartesianChart currentRenderData)
        {
            // This stays true until every check has passed and every value has been copied. Any
            // early return or exception therefore still puts the freshly built series on the
            // chart.
            var setSeriesList = true;
            var currentSeriesList = currentRenderData.SeriesList;
            var currentSeriesDic = currentRenderData.SeriesDic;
            try
            {
                // Render already skips this method when the stored data is null. This check covers
                // other callers of the protected method.
                if (preRenderData == null)
                {
                    return;
                }

                // Example: going from 5 categories to 6 rebuilds the chart instead of animating
                // it.
                if (preRenderData.DataLabelList.Count != currentRenderData.DataLabelList.Count)
                {
                    //类目轴的个数不同不带动画
                    return;
                }

                for (int i = 0; i < currentRenderData.DataLabelList.Count; i++)
                {
                    // String != compares by ordinal value, so a change in letter case alone also
                    // disables the animation.
                    if (currentRenderData.DataLabelList[i] != preRenderData.DataLabelList[i])
                    {
                        //类目轴的名称不同不带动画
                        return;
                    }
                }

                // SeriesDic holds only non-empty names, and a repeated name overwrites the earlier
                // entry. So two series named the same collapse into one key. Empty names are
                // matched only by type and position in SeriesList, and their values are never
                // copied into the old points.
                if (preRenderData.SeriesDic.Count != currentRenderData.SeriesDic.Count)
                {
                    //数据个数不等不带动画
                    return;
                }

                // Equal counts together with every new key being present in the old dictionary
                // mean that the two key sets are identical.
                foreach (var lineKey in currentRenderData.SeriesDic.Keys)
                {
                    if (!preRenderData.SeriesDic.ContainsKey(lineKey))
                    {
                        //数据列名称不等不带动画
                        return;
                    }
                }
                // Comparing types position by position catches a change in how many leading series
                // are lines in a combined chart, even when the names and counts still match.
                if (preRenderData.SeriesList.Count != currentRenderData.SeriesList.Count)
                {
                    //折线种类是否为线型不等不带动画
                    return;
                }
                for (int i = 0; i < preRenderData.SeriesList.Count; i++)
                {
                    // GetType compares the exact constructed types. For example,
                    // LineSeries<ObservableValue> and ColumnSeries<ObservableValue> differ, but
                    // two LineSeries<ObservableValue> match even when one was drawn smooth and the
                    // other straight.
                    var t1 = preRenderData.SeriesList[i].GetType();
                    var t2 = currentRenderData.SeriesList[i].GetType();
                    if (t1 != t2)
                    {
                        //折线种类是否为线型不等不带动画
                        return;
                    }
                }

                // The old series objects stay bound in this path. Paints, smoothness, label
                // formatters and other options on the newly built series are therefore not shown,
                // and only point values change.
                foreach (var lineKey in currentRenderData.SeriesDic.Keys)
                {
                    var currentLine = currentRenderData.SeriesDic[lineKey];

                    var preLine = preRenderData.SeriesDic[lineKey];

                    // Indexing preLine by i is in range only because point counts are assumed
                    // equal. Every series' point count comes from the category count, and the
                    // label comparison above has already checked that count.
                    for (var i = 0; i < currentLine.DataPointsList.Count; i++)
                    {
                        var currentLinePoint = currentLine.DataPointsList[i];

                        var preLinePoint = preLine.DataPointsList[i];

                        // Only changed values are written back, because each assignment to an
                        // ObservableValue raises a change notification that starts an animation.
                        if (preLinePoint.Value != currentLinePoint.Value)
                        {
                            //数据不相等添加不同动画
                            preLinePoint.Value = currentLinePoint.Value;
                        }
                    }
                }

                // This is cleared only after every value has been copied. An exception partway
                // through the loop still leaves it true, and the finally block then binds the new
                // series.
                setSeriesList = false;

                // After the in-place update the old series objects stay on the chart, so the
                // stored render data must point at them. The next render then diffs against the
                // objects that are actually displayed.
                currentSeriesList = preRenderData.SeriesList;
                currentSeriesDic = preRenderData.SeriesDic;
            }
            catch (Exception)
            {
                // After a failure, the record keeps its own new lists, which the finally block
                // puts on the chart because setSeriesList is still true.
                currentSeriesList = currentRenderData.SeriesList;
                currentSeriesDic = currentRenderData.SeriesDic;
            }
            finally
            {
                if (setSeriesList)
                {
                    // When the chart is rebuilt here, target gets the record's
                    // ObservableCollection. Render's own rebuild path assigns its plain List.
                    target.Series = currentSeriesList;
                }
                // The finally block runs on every path, including the early returns.
                // currentRenderData therefore always ends up holding the series list that is bound
                // to the chart.
                currentRenderData.SeriesDic = currentSeriesDic;
                currentRenderData.SeriesList = currentSeriesList;
            }
        }
    }
}
