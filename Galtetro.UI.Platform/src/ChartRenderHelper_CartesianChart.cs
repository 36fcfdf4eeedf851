/*
 * Works out a "nice" Y-axis range and tick step from the series values, so grid lines land on
 * round numbers. Stacked chart types measure the positive and negative totals at each X position,
 * while other types use the plain minimum and maximum. The range is then padded for outside-end
 * labels and split into about targetLines intervals. Each step is snapped to 1, 2, 5 or 10 times a
 * power of ten, and the ends are rounded outward to whole steps.
 */
using Galtetro.Model;
using System.Collections.Generic;
using LiveChartsCore.Geo;
using LiveChartsCore.Measure;
using System;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using System.Collections.Concurrent;
using System.Linq;
using LiveChartsCore.SkiaSharpView.WinForms;

namespace Galtetro.UI.Platform
{
    public class ChartRenderHelper_CartesianChart
    {
        /// <summary>
        /// Its defaults of 0 to 5 with step 1 are what callers get when there is no data to
        /// measure.
        /// </summary>
        public class AxisYRenderData
        {
            public double MinValue = 0;
            public double MaxValue = 5;
            public double Step = 1;
        }

        /// <summary>
        /// renderSetting is read after the empty check, so it must be non-null whenever series are
        /// passed, and every series must have a non-null ValueList.
        /// </summary>
        public static AxisYRenderData GetAxisYNiceRenderData(ChartRenderSetting_CartesianChart renderSetting
            , ChartSeriesData[] valueListArr, int targetLines = 5)
        {
            if (valueListArr == null || valueListArr.Length == 0)
            {
                return new AxisYRenderData();
            }

            bool isFirstData = false;
            int dataCnt = 0;
            double maxVal = 0;
            double minVal = 0;

            // Stacked bars grow both ways from zero, so positives and negatives are summed apart.
            // For example, with A = [3, -1] and B = [2, -4], index 0 gives +5 and index 1 gives
            // -5, so the range is -5 to 5.
            if (renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StackColumn
                || renderSetting.LineType == ChartRenderSetting_CartesianChart.SeriesLineType.StackRow)
            {
                double overallMaxVal = 0;
                double overallMinVal = 0;

                int maxCnt = 0;
                for (int i = 0; i < valueListArr.Length; i++)
                {
                    List<double> arr = valueListArr[i].ValueList;
                    maxCnt = Math.Max(maxCnt, arr.Count);
                    dataCnt = Math.Max(dataCnt, arr.Count);
                }

                for (int x = 0; x < maxCnt; x++)
                {
                    double xMaxVal = 0;
                    double xMinVal = 0;

                    for (int i = 0; i < valueListArr.Length; i++)
                    {
                        // A shorter series adds nothing at the indices past its end.
                        if (x < valueListArr[i].ValueList.Count)
                        {
                            double val = valueListArr[i].ValueList[x];

                            if (val >= 0)
                            {
                                xMaxVal += val;
                            }
                            else
                            {
                                xMinVal += val;
                            }
                        }
                    }

                    overallMaxVal = Math.Max(xMaxVal, overallMaxVal);
                    overallMinVal = Math.Min(xMinVal, overallMinVal);
                }

                maxVal = overallMaxVal;
                minVal = overallMinVal;
            }
            else
            {
                // 循环计算最大值和最小值
                for (int i = 0; i < valueListArr.Length; i++)
                {
                    List<double> targetList = valueListArr[i].ValueList;
                    // The first non-empty series seeds min and max with a real value, so an
                    // all-negative data set is not pulled up to 0 on the max side.
                    if (targetList.Count == 0) continue;

                    if (!isFirstData)
                    {
                        minVal = targetList[0];
                        maxVal = targetList[0];
                        isFirstData = true;
                    }

                    for (int j = 0; j < targetList.Count; j++)
                    {
                        minVal = Math.Min(minVal, targetList[j]);
                        maxVal = Math.Max(maxVal, targetList[j]);
                    }

                    dataCnt = Math.Max(dataCnt, targetList.Count);
                }
            }

            // Every series was empty, so the default axis is returned.
            if (dataCnt == 0)
            {
                return new AxisYRenderData();
            }

            // A range that is all positive is extended down to 0 so bars start at the baseline.
            // For example, values from 40 to 80 become 0 to 80.
            if (minVal > 0) minVal = 0;

            // On bar types, outside-end labels need 5% headroom beyond the far ends: a max of 80
            // becomes 84. Line types are left as they are.
            if (renderSetting.DataLabelPosition == ChartDataLabelPosition.OutsideEnd
                && renderSetting.LineType != ChartRenderSetting_CartesianChart.SeriesLineType.StraightLine
                && renderSetting.LineType != ChartRenderSetting_CartesianChart.SeriesLineType.SmoothLine)
            {
                if (maxVal > 0)
                {
                    maxVal += maxVal * 0.05f;
                }
                if (minVal < 0)
                {
                    minVal += minVal * 0.05f;
                }
            }

            // 计算总范围
            double range = maxVal - minVal;
            // When all values are zero, the range is 0. Log10 of a zero step would be infinite and
            // make the snapped step NaN.
            if (range == 0) range = 1; // 排除 0 的情况

            // 算出每一格占多少
            double step = range / targetLines;

            // 调整步长
            // 计算以 10 为底的量级 (例如 0.123 -> -1, 123 -> 2)
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(step)));
            // 归一化步长，让它落在 1.0 到 10.0 之间 (例如 0.123 -> 1.23, 123 -> 1.23)
            double residual = step / magnitude;

            // Worked case: range 84 with 5 target lines gives step 16.8 and magnitude 10. The
            // residual is 1.68, so tickStep becomes 20.
            double tickStep;

            // 根据余数吸附到最近的“好数”
            if (residual <= 1.5) tickStep = 1 * magnitude;
            else if (residual <= 3) tickStep = 2 * magnitude;
            else if (residual <= 7) tickStep = 5 * magnitude;
            else tickStep = 10 * magnitude;

            // 保证模糊度有意义的值的个数小于等于 8 个, 否则都变得模糊
            int realLines = (int)Math.Ceiling(range / tickStep);
            // Doubling caps the count at 8 intervals. For example, range 100 with 20 target lines
            // snaps to step 5 (20 intervals), then 10 (10 intervals), then 20 (5 intervals).
            while (realLines > 8)
            {
                tickStep *= 2;
                realLines = (int)Math.Ceiling(range / tickStep);
            }

            // 重新计算最小最大值，确保数据点能落在刻度上
            double finalMin = Math.Floor(minVal / tickStep) * tickStep;
            // The ends are rounded outward to whole steps. With min 0, max 84 and step 20, the
            // axis runs from 0 to 100.
            double finalMax = Math.Ceiling(maxVal / tickStep) * tickStep;

            var render = new AxisYRenderData();
            render.MinValue = finalMin;
            render.MaxValue = finalMax;
            render.Step = tickStep;
            return render;
        }
    }
}
