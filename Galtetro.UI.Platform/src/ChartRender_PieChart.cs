/*
 * Builds and draws pie charts in two steps. GetChartRenderSetting evaluates the card's data-source
 * formula through a caller-supplied callback and turns the first two table columns into
 * category/value pairs, plus legend, label and color options. Render then turns those pairs into
 * one single-value pie series per category on a PieChartEx. Each Render stores what it built in
 * target.PreviousRenderData. On the next call, GenerateStepAnimation compares the new categories
 * with the stored ones; when they match, the existing point objects get the new values, so the
 * chart updates in place instead of receiving new series.
 */
using Galtetro.Model;
using Galtetro.UI.Platform;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.SKCharts;
using LiveChartsCore.SkiaSharpView.VisualElements;
using LiveChartsCore.SkiaSharpView.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using SkiaSharp;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 饼状图渲染器
    /// </summary>
    public class ChartRender_PieChart
    {

        /// <summary>
        /// 获取渲染设置
        /// </summary>
        /// <param name="chartSetting"></param>
        /// <param name="dataSourceValueCalcCallback"></param>
        /// <returns></returns>
        public virtual ChartRenderSetting_PieChart GetChartRenderSetting(Galtetro.Model.ChartCard_Pie chartSetting, Func<string, Operand> dataSourceValueCalcCallback)
        {
            ChartRenderSetting_PieChart renderSetting = new ChartRenderSetting_PieChart();

            List<PieChartSeriesData> serietDataList = new List<PieChartSeriesData>();

            //数据计算
            Operand dataSourceResult = dataSourceValueCalcCallback(chartSetting.DataSourceFormula);
            // Only a table result is used; any other operand type, or a table with no columns,
            // leaves the list empty and the chart gets no slices.
            DataTableOperand dataTableResult = dataSourceResult as DataTableOperand;
            if (dataTableResult != null && dataTableResult.ColsCount > 0)
            {
                // Column 0 supplies each row's category name, and a null cell becomes an empty
                // name; one entry is created per row, in row order.
                int rowsCount = dataTableResult.RowsCount;
                for (int i = 0; i < rowsCount; i++)
                {
                    Operand operCategory = dataTableResult.GetCellValue(i, 0);
                    string categoryStr = operCategory == null ? string.Empty : operCategory.ToStringOp().Value;

                    serietDataList.Add(new PieChartSeriesData() { SeriesName = categoryStr });
                }
                // Values come from column 1 only; with a single column the entries keep whatever
                // Value a new PieChartSeriesData starts with.
                if (dataTableResult.ColsCount >= 2)
                {
                    for (int i = 0; i < rowsCount; i++)
                    {
                        Operand operValue = dataTableResult.GetCellValue(i, 1); //取默认列
                        double valueDouble = operValue == null ? 0 : operValue.ToNumber().Value;
                        // Negative values are clamped, e.g. -5 becomes 0, so they add nothing to
                        // the total and later get no data label.
                        serietDataList[i].Value = Math.Max(valueDouble, 0); //如果是负数就设置为0
                    }

                }
            }

            // Only the first 50 rows are kept; with 70 rows, rows 50 to 69 are dropped rather than
            // merged into another slice.
            int maxCategoryCount = 50;
            if (serietDataList.Count > maxCategoryCount)
            {
                List<PieChartSeriesData> list = serietDataList;
                serietDataList = new List<PieChartSeriesData>();
                serietDataList.AddRange(list.GetRange(0, maxCategoryCount));
            }

            renderSetting.ValueList = serietDataList.ToArray();
            renderSetting.LegendPosition = chartSetting.LegendPosition;
            renderSetting.DataLabelPosition = chartSetting.DataLabelPosition;
            renderSetting.DataLabelContent = chartSetting.DataLabelContent;
            // Colors come from the style looked up by ChartStyleId through
            // GetNotNullChartStyleSetting.
            renderSetting.ChartColorSetting = ChartStyleManager.GetNotNullChartStyleSetting(chartSetting.ChartStyleId).ColorPalette;
            return renderSetting;
        }

        /// <summary>
        /// 渲染饼状图
        /// </summary>
        /// <param name="target"></param>
        /// <param name="renderSetting"></param>
        public virtual void Render(PieChartEx target, ChartRenderSetting_PieChart renderSetting)
        {
            try
            {
                // Any legend position other than the four sides hides the legend and skips setting
                // its text size and paint.
                bool useLegend = true;
                switch (renderSetting.LegendPosition)
                {
                    case ChartLegendPosition.Top:
                        target.LegendPosition = LegendPosition.Top;
                        break;
                    case ChartLegendPosition.Bottom:
                        target.LegendPosition = LegendPosition.Bottom;
                        break;
                    case ChartLegendPosition.Left:
                        target.LegendPosition = LegendPosition.Left;
                        break;
                    case ChartLegendPosition.Right:
                        target.LegendPosition = LegendPosition.Right;
                        break;
                    default:
                        target.LegendPosition = LegendPosition.Hidden;
                        useLegend = false;
                        break;
                }
                if (useLegend)
                {
                    target.LegendTextSize = ChartRenderCommsetting.LegendTextSize;
                    target.LegendTextPaint = new SolidColorPaint(renderSetting.ChartColorSetting.AxisLabelColor.ToSKColor()) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) };
                }

                ChartRenderPreviousRenderData_PieChart previousRenderData = new ChartRenderPreviousRenderData_PieChart();
                List<string> totalDataLabelList = new List<string>();
                // DataLabelContent is read as a set of flags further down; only the HideDataLabel
                // value turns the label paint off entirely.
                Boolean useDataLabel = (renderSetting.DataLabelContent != ChartDataLabelContent.HideDataLabel);

                // Both formatters capture this total, so each label shows its share of this
                // render's sum.
                var totalValue = renderSetting.ValueList.Sum(u => u.Value);
                List<ISeries> series = new List<ISeries>();
                if (renderSetting.ValueList != null)
                {
                    for (int i = 0; i < renderSetting.ValueList.Length; i++)
                    {
                        PieChartSeriesData seriesData = renderSetting.ValueList[i];
                        // Palette colors repeat cyclically: with a 3-color palette, slice index 3
                        // uses color 0 and index 4 uses color 1.
                        SKColor color = renderSetting.ChartColorSetting.SeriesColor[i % renderSetting.ChartColorSetting.SeriesColor.Length].ToSKColor();
                        SKColor dataLabelcolor = color;
                        // OutsideEnd labels use the slice's own fill color; other positions take
                        // the palette's DataLabelColor list, also cycled by index.
                        if (renderSetting.DataLabelPosition != ChartDataLabelPosition.OutsideEnd)
                        {
                            dataLabelcolor = renderSetting.ChartColorSetting.DataLabelColor[i % renderSetting.ChartColorSetting.DataLabelColor.Length].ToSKColor();
                        }

                        // Each category becomes its own series holding one ObservableValue;
                        // GenerateStepAnimation later updates this object in place.
                        var oneValue = new ObservableValue() { Value = seriesData.Value };
                        var mpc = new ObservableCollection<ObservableValue> { oneValue };
                        var ps = new SupportInnerRadiusRaido_PieSeries<ObservableValue>
                        {
                            Values = mpc,
                            Name = seriesData == null ? string.Empty : seriesData.SeriesName,
                            Fill = new SolidColorPaint(color),
                            Stroke = null,
                            HoverPushout = renderSetting.PushOut,
                            InnerRadiusRatio = renderSetting.PieRenderType == PieChartRenderType.YuanHuanTu ? 0.55F : 1,
                            DataLabelsSize = ChartRenderCommsetting.LabelFontSize,
                            DataLabelsPaint = useDataLabel ? new SolidColorPaint(dataLabelcolor) { SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName) } : null,
                            DataLabelsPosition = renderSetting.DataLabelPosition == ChartDataLabelPosition.InsideCenter ? PolarLabelsPosition.Middle : PolarLabelsPosition.Outer,
                            DataLabelsFormatter = (point) =>
                            {
                                double value = point.Coordinate.PrimaryValue;
                                // A zero total yields a zero proportion, so an all-zero chart
                                // shows no labels instead of dividing by zero.
                                double proportion = totalValue == 0 ? 0 : value / totalValue;

                                if (proportion == 0)
                                {
                                    return string.Empty;
                                }
                                StringBuilder sb = new StringBuilder();
                                // Parts are added in the order name, value, percent, separated by
                                // two spaces; e.g. with CategoryName and ValuePercent set, a value
                                // of 25 out of 100 gives "Name  25%".
                                if (((int)renderSetting.DataLabelContent & (int)ChartDataLabelContent.CategoryName) != 0)
                                {
                                    sb.Append(seriesData == null ? string.Empty : seriesData.SeriesName);
                                }
                                if (((int)renderSetting.DataLabelContent & (int)ChartDataLabelContent.ValueValue) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    sb.Append(Math.Round(value, 4).ToString());
                                }

                                if (((int)renderSetting.DataLabelContent & (int)ChartDataLabelContent.ValuePercent) != 0)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append("  ");
                                    }
                                    // The share is rounded to four decimals before scaling, so 1/3
                                    // shows as about 33.33 percent.
                                    sb.Append((Math.Round(proportion, 4) * 100).ToString()).Append("%");
                                }

                                return sb.ToString();
                            },
                            ToolTipLabelFormatter = (point) =>
                            {
                                // The tooltip always shows the raw value and the percentage,
                                // whatever DataLabelContent says.
                                double value = point.Coordinate.PrimaryValue;
                                double proportion = totalValue == 0 ? 0 : value / totalValue;
                                string pt = (Math.Round(proportion, 4) * 100).ToString();
                                return $"{value}  {pt}%";
                            },
                        };
                        series.Add(ps);
                        previousRenderData.SeriesList.Add(ps);
                        totalDataLabelList.Add(ps.Name);
                        // Unnamed slices are left out of the point lookup, and a repeated name
                        // keeps only the later point, so the lookup can have fewer entries than
                        // there are series.
                        if (!string.IsNullOrEmpty(ps.Name))
                        {
                            previousRenderData.DataPointsList[ps.Name] = mpc[0];
                        }
                    }
                }
                previousRenderData.DataLabelList = totalDataLabelList;

                // Without stored data of this type (first render, or a different kind of data) the
                // new series are assigned directly.
                var tempPreviousRenderData = target.PreviousRenderData as ChartRenderPreviousRenderData_PieChart;
                if (tempPreviousRenderData == null)
                {
                    target.Series = series;
                }
                else
                {
                    GenerateStepAnimation(target, tempPreviousRenderData, previousRenderData);
                }
                // Stored after the animation step, which may have swapped in the series still
                // shown on the chart, so the next comparison runs against live objects.
                target.PreviousRenderData = previousRenderData;
                // 优化饼图的Tooltip样式
                target.TooltipTextSize = 13;
                target.TooltipTextPaint = new SolidColorPaint(new SKColor(0, 0, 0))
                {
                    SKTypeface = SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName)
                };
            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Reuses the series already on the chart when the new render has the same category names
        /// in the same order and the same set of named points. Otherwise it returns early and the
        /// finally block assigns the new series; an exception also falls back to the new series.
        /// </summary>
        protected void GenerateStepAnimation(PieChartEx target, ChartRenderPreviousRenderData_PieChart preRenderData, ChartRenderPreviousRenderData_PieChart currentRenderData)
        {
            bool needResetSeries = true;
            ObservableCollection<ISeries> tempSeries = currentRenderData.SeriesList;
            Dictionary<string, ObservableValue> tempPointsDict = currentRenderData.DataPointsList;

            try
            {
                if (preRenderData == null)
                {
                    return;
                }
                if (preRenderData.DataLabelList.Count != currentRenderData.DataLabelList.Count)
                {
                    return;
                }

                for (int i = 0; i < currentRenderData.DataLabelList.Count; i++)
                {
                    if (currentRenderData.DataLabelList[i] != preRenderData.DataLabelList[i])
                    {
                        return;
                    }
                }

                if (preRenderData.DataPointsList.Count != currentRenderData.DataPointsList.Count)
                {
                    return;
                }
                foreach (var preKey in currentRenderData.DataPointsList.Keys)
                {
                    if (!preRenderData.DataPointsList.ContainsKey(preKey))
                    {
                        return;
                    }
                }
                // The old series keep formatters that capture the old total and entry, so the new
                // formatters are copied over before the values change.
                for (int i = 0; i < preRenderData.SeriesList.Count && i < currentRenderData.SeriesList.Count; i++)
                {
                    var preSeries = preRenderData.SeriesList[i] as SupportInnerRadiusRaido_PieSeries<ObservableValue>;
                    var curSeries = currentRenderData.SeriesList[i] as SupportInnerRadiusRaido_PieSeries<ObservableValue>;
                    if (preSeries != null && curSeries != null)
                    {
                        preSeries.DataLabelsFormatter = curSeries.DataLabelsFormatter;
                        preSeries.ToolTipLabelFormatter = curSeries.ToolTipLabelFormatter;
                    }
                }
                foreach (var key in currentRenderData.DataPointsList.Keys)
                {
                    var otherPoint = currentRenderData.DataPointsList[key];
                    var thisPoint = preRenderData.DataPointsList[key];
                    // Setting the ObservableValue lets the chart animate each slice from its old
                    // value to its new one.
                    if (thisPoint.Value != otherPoint.Value)
                    {
                        thisPoint.Value = otherPoint.Value;
                    }
                }
                needResetSeries = false;

                tempSeries = preRenderData.SeriesList;
                tempPointsDict = preRenderData.DataPointsList;
            }
            catch (Exception ex1)
            {
                tempSeries = currentRenderData.SeriesList;
                tempPointsDict = currentRenderData.DataPointsList;
            }
            finally
            {
                // Runs on every exit path, including the early returns, which leave
                // needResetSeries true.
                if (needResetSeries)
                {
                    target.Series = tempSeries;
                }
                // Points the new render data at whichever series and points are actually
                // displayed, since the caller stores this object as the next comparison baseline.
                currentRenderData.DataPointsList = tempPointsDict;
                currentRenderData.SeriesList = tempSeries;
            }
        }

        /// <summary>
        /// State kept on the chart between renders: the series in display order, the slice names in
        /// order, and the point object for each non-empty name.
        /// </summary>
        protected class ChartRenderPreviousRenderData_PieChart
        {
            public ObservableCollection<ISeries> SeriesList = new ObservableCollection<ISeries>();
            public List<string> DataLabelList = new List<string>();
            public Dictionary<string, ObservableValue> DataPointsList = new Dictionary<string, ObservableValue>();
        }
    }

}
