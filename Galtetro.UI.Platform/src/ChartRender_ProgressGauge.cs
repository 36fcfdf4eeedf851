/*
 * Draws a progress ring whose value comes from a chart card's data source formula.
 * GetChartRenderSetting evaluates the formula through a caller-supplied callback into a fraction
 * and picks the card's palette. Render turns that fraction into a clamped percentage drawn as two
 * doughnut series: the progress arc and a translucent full ring behind it. It stores the value and
 * series on the control as PreviousRenderData. On later renders GenerateStepAnimation changes the
 * value already bound to the chart instead of replacing the series, so the control eases to the
 * new value.
 */
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using Galtetro.Model;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 进度环图表渲染设置类
    /// </summary>
    public class ChartRenderSetting_ProgressGauge
    {
        /// <summary>
        /// 当前进度值
        /// </summary>
        public double ProgressValue;

        /// <summary>
        /// 图表配色方案
        /// </summary>
        public ChartStyleManager.ChartStyleColorPalette ChartColorSetting;

        /// <summary>
        /// 构造函数，使用默认样式配色方案
        /// </summary>
        public ChartRenderSetting_ProgressGauge()
        {
            // The default palette applies only until GetChartRenderSetting replaces it with the
            // card's own style.
            ChartColorSetting = ChartStyleManager.GetDefaultChartStyleSetting().ColorPalette;
        }
    }

    /// <summary>
    /// 进度环图表渲染器类
    /// </summary>
    public class ChartRender_ProgressGauge
    {
        /// <summary>
        /// 获取图表渲染设置
        /// 根据图表配置和数据源计算出最终的进度值和配色方案
        /// </summary>
        /// <param name="chartSetting">进度环图表配置对象</param>
        /// <param name="dataSourceValueCalcCallback">数据源公式计算回调函数</param>
        /// <returns>图表渲染设置对象</returns>
        public virtual ChartRenderSetting_ProgressGauge GetChartRenderSetting(ChartCard_JinDuHuan chartSetting, Func<string, Operand> dataSourceValueCalcCallback)
        {
            // The progress starts at 0, and a result that is not a ValueOperand leaves it there. A
            // formula result of 0.75 becomes ProgressValue 0.75, which Render draws as 75%.
            var setting = new ChartRenderSetting_ProgressGauge();
            double? progressValue = 0;

            // 计算数据源公式的值
            var v = dataSourceValueCalcCallback.Invoke(chartSetting.DataSourceFormula);
            if (v is ValueOperand val)
            {
                progressValue = val.ToNumber().Value;
            }

            // 设置进度值和配色方案
            setting.ProgressValue = progressValue.Value;
            // The palette follows the card's style id, not the default one set in the constructor.
            setting.ChartColorSetting =
                ChartStyleManager.GetNotNullChartStyleSetting(chartSetting.ChartStyleId).ColorPalette;
            return setting;
        }

        /// <summary>
        /// 渲染进度环图表
        /// 在饼图上绘制动画进度效果
        /// </summary>
        /// <param name="target">目标饼图控件</param>
        /// <param name="renderSetting">渲染设置</param>
        /// <param name="centerLabelInitSize">中心标签初始大小</param>
        public virtual void Render(PieChartEx target, ChartRenderSetting_ProgressGauge renderSetting, double centerLabelInitSize = 30)
        {
            try
            {
                // 计算进度百分比，并进行四舍五入和边界限制
                double value = Math.Round(renderSetting.ProgressValue * 100, 2);
                // The fraction is scaled to a percentage, rounded to two decimals and clamped:
                // 0.45678 gives 45.68, 1.2 gives 120 and is cut to 100, and -0.05 gives 0.
                if (value < 0)
                    value = 0;
                else if (value > 100)
                    value = 100;

                #region 推导前一个动画时间点的图形数据

                // 设置圆环内径
                float innerRadius = 0.6F;

                // 获取主题颜色
                var c = renderSetting.ChartColorSetting.SeriesColor[0].ToSKColor();

                // 创建半透明的背景颜色（alpha=55）
                var c2 = new SKColor(c.Red, c.Green, c.Blue, 55);

                // 存储当前渲染数据，用于保存并与下一步进行对比
                var previousChartRenderData = new ChartRenderPreviousRenderData_JinDuHuan();

                // 初始化系列列表
                List<ISeries> seriesList = new List<ISeries>();

                ChartRenderPreviousRenderData_JinDuHuan preRenderData;

                // 第一个进度环数据（实际进度）
                var values = new ObservableCollection<ObservableValue>();
                values.Add(new ObservableValue { Value = value });
                // Both gauge flags are set. With an inner ratio of 0.6, the series' Invalidate
                // makes the ring width radius × 0.5 × 0.4. The data label is drawn at the chart
                // center.
                var progressSeries = new SupportInnerRadiusRaido_PieSeries<ObservableValue>(true, true)
                {
                    Values = values,
                    InnerRadiusRatio = innerRadius,
                    IsAsCenterLabel = true,
                    HoverPushout = 0,
                    Fill = new SolidColorPaint(c),
                    DataLabelsPosition = PolarLabelsPosition.ChartCenter,
                    DataLabelsSize = centerLabelInitSize,
                    DataLabelsPaint = new SolidColorPaint(renderSetting.ChartColorSetting.KPIValueColor.ToSKColor())
                    {
                        SKTypeface = SkiaSharp.SKTypeface.FromFamilyName(ChartRenderCommsetting.LabelFontName, SkiaSharp.SKFontStyle.Bold),
                    },
                    DataLabelsFormatter = point =>
                    {
                        // A value of 45.6 shows as "45.6%", and 100 shows as "100%".
                        var val = point.Coordinate.PrimaryValue;
                        return val.ToString("0.##") + "%";
                    },
                } as ISeries;
                seriesList.Add(progressSeries);
                // The same ObservableValue instance is kept so a later render can change it in
                // place.
                previousChartRenderData.ProgressValue = values[0];


                // 第二个圆环数据（背景圆环，固定值100）
                var backgroundValues = new ObservableCollection<ObservableValue>();
                backgroundValues.Add(new ObservableValue { Value = 100 });
                // The value 100 equals MaxValue, so this ring fills the whole circle. ZIndex -1
                // draws it behind the progress arc. A zero animation speed keeps it still, and it
                // is hidden from the legend.
                var backgroundSeries = new SupportInnerRadiusRaido_PieSeries<ObservableValue>(true, true)
                {
                    ZIndex = -1,
                    IsFillSeries = true,
                    IsVisibleAtLegend = false,
                    Values = backgroundValues,
                    InnerRadiusRatio = innerRadius,
                    HoverPushout = 0,
                    Fill = new SolidColorPaint(c2),
                    AnimationsSpeed = TimeSpan.Zero,
                } as ISeries;

                seriesList.Add(backgroundSeries);
                previousChartRenderData.SeriesList = seriesList;

                // 设置图表属性
                target.TooltipPosition = TooltipPosition.Hidden;
                // Rotation 90, a 360-degree sweep and a 0–100 range make the arc's share of the
                // circle equal its percentage.
                target.InitialRotation = 90;
                target.MaxAngle = 360;
                target.MinValue = 0;
                target.MaxValue = 100;
                target.EasingFunction = EasingFunctions.CubicOut;

                #endregion

                #region 计算指针位置，控制动画，实现计量环动画

                // 检查是否有上一次的渲染数据
                preRenderData = target.PreviousRenderData as ChartRenderPreviousRenderData_JinDuHuan;

                // A null result means a first render, or earlier data of another type; the new
                // series are assigned directly.
                if (preRenderData == null)
                {
                    // 第一次渲染，直接设置系列
                    target.Series = seriesList;
                }
                else
                {
                    // When earlier data exists, the series built above are not assigned in this
                    // path; only the progress value is carried to the chart already on screen.
                    GenerateStepAnimation(target, preRenderData, previousChartRenderData);
                }

                #endregion 计算指针位置，控制动画，实现计量环动画

                // 保存当前渲染数据供下次使用
                target.PreviousRenderData = previousChartRenderData;
            }
            catch (Exception)
            {
                // 忽略渲染异常，不中断流程
            }
        }

        /// <summary>
        /// 保存读取动画步进，用于实现进度环动画
        /// </summary>
        /// <param name="target">目标饼图控件</param>
        /// <param name="preRenderData">上一次的渲染数据</param>
        /// <param name="currentRenderData">当前的渲染数据</param>
        protected void GenerateStepAnimation(PieChartEx target,
            ChartRenderPreviousRenderData_JinDuHuan preRenderData,
            ChartRenderPreviousRenderData_JinDuHuan currentRenderData)
        {
            // If this method returns before the flag is cleared, or throws, finally assigns the
            // series directly.
            bool isSetValueDirctly = true;
            var progressValue = currentRenderData.ProgressValue;
            var seriesCollection = currentRenderData.SeriesList;
            try
            {
                if (preRenderData == null)
                    return;

                // 获取前一个和当前进度值
                var preValue = preRenderData.ProgressValue;
                var curValue = currentRenderData.ProgressValue;

                // 更新进度值 
                if (preValue.Value != curValue.Value)
                {
                    // 修改图表属性
                    preValue.Value = currentRenderData.ProgressValue.Value;
                }
                // The series on the chart are left in place, so the changed ObservableValue drives
                // the eased transition.
                isSetValueDirctly = false;

                // 渲染图表
                progressValue = preRenderData.ProgressValue;
                // The current data takes over the objects already bound to the chart.
                seriesCollection = preRenderData.SeriesList;
            }
            catch (Exception)
            {
                // 出现异常时使用当前的系列数据
                seriesCollection = currentRenderData.SeriesList;
            }
            finally
            {
                // 如果无法进行动画，直接渲染图表数据
                if (isSetValueDirctly)
                    target.Series = seriesCollection;
                // Whatever ends up on the chart is saved, so the next render changes the same
                // ObservableValue. For example, with 40 shown and 70 requested, the bound value
                // changes from 40 to 70 and the chart animates the arc.
                currentRenderData.ProgressValue = progressValue;
                currentRenderData.SeriesList = seriesCollection;
            }
        }

        /// <summary>
        /// 进度环图表渲染数据类
        /// 保存当前渲染状态以供下一次动画使用
        /// </summary>
        protected class ChartRenderPreviousRenderData_JinDuHuan
        {
            /// <summary>
            /// 当前进度值
            /// </summary>
            public ObservableValue ProgressValue = new ObservableValue();

            /// <summary>
            /// 图表系列列表
            /// </summary>
            public List<ISeries> SeriesList = new List<ISeries>();
        }
    }
}
