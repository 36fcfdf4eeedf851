using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using System;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 支持内半径设置的 PieSeries，用于绘制圆环图（Doughnut Chart）
    /// </summary>
    public class SupportInnerRadiusRaido_PieSeries<TModel> : PieSeries<TModel, DoughnutGeometry, LabelGeometry>
    {
        /// <summary>
        /// 获取或设置内半径比例（0-1）
        /// 值为 0 时变成实心圆，值大于等于 1 时使用默认的绘制方式
        /// </summary>
        public double InnerRadiusRatio { get; set; } = 1d;

        /// <summary>
        /// 获取或设置是否将此系列的标签作为中心标签显示
        /// </summary>
        public bool IsAsCenterLabel;

        /// <summary>
        /// 初始化 SupportInnerRadiusRaido_PieSeries 的新实例
        /// </summary>
        public SupportInnerRadiusRaido_PieSeries()
            : base() { }

        /// <summary>
        /// 初始化 SupportInnerRadiusRaido_PieSeries 的新实例
        /// </summary>
        /// <param name="isGauge">是否作为仪表系列</param>
        /// <param name="isGaugeFill">是否作为仪表的填充系列</param>
        public SupportInnerRadiusRaido_PieSeries(bool isGauge = false, bool isGaugeFill = false)
            : base(isGauge, isGaugeFill) { }

        /// <summary>
        /// 当图表大小和系列属性改变时被调用
        /// 重写此方法以正确计算圆环图的尺寸和内半径
        /// </summary>
        /// <param name="chart">附加的图表实例</param>
        public override void Invalidate(Chart chart)
        {
            // 如果是完整的圆（内半径比例 >= 1），使用父类的默认实现
            if (this.InnerRadiusRatio >= 1)
            {
                // A ratio of 1 or more keeps the base class's default ring width.
                base.Invalidate(chart);
                return;
            }

            // This cast throws if the series is attached to anything other than a pie chart
            // engine.
            var pieChart = (PieChartEngine)chart;

            // 获取绘制边距的大小
            LvcSize drawMarginSize = chart.DrawMarginSize;

            // 计算可用的最大半径（取宽高的最小值）
            float maxRadius = Math.Min(drawMarginSize.Width, drawMarginSize.Height);

            // 获取该系列的外圈推出距离
            float pushout = (float)pieChart.PushoutBounds.Max;

            // 计算理论最大半径：
            // 减去边框宽度（Stroke thickness * 2）
            // 减去外圈推出距离的两倍
            maxRadius = maxRadius - (Stroke?.StrokeThickness ?? 0) * 2 - pushout * 2;

            // 获取外圈标签占用的空间
            float outerLabelsSpace = chart.SeriesContext.GetPieOuterLabelsSpace<LabelGeometry>();
            // Outer labels and the pushout shrink the usable radius, so the ring stays inside the
            // draw margin.
            maxRadius -= outerLabelsSpace;

            // 减去外圈偏移量
            maxRadius -= (float)OuterRadiusOffset;

            // 关键修正：计算真实厚度
            // 厚度 = （理论最大半径 × 0.5 × (1 - 内半径比例)）
            // 这个公式正确地将存储的内半径（以百分比形式存储）转换为实际渲染时的厚度
            // 如果存储的内半径比例是 60%，那么环宽：
            // 厚度 = 半径 × 0.5 × (1 - 0.6) = 半径 × 0.5 × 0.4 = 半径 × 0.2
            double thickness = maxRadius * 0.5f * (1 - InnerRadiusRatio);

            // 设置最大径向列宽度（即圆环的厚度/环宽）
            MaxRadialColumnWidth = thickness;

            // 调用父类的 Invalidate 方法完成其他计算
            base.Invalidate(chart);
        }
    }
}
