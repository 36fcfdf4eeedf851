using Galtetro.Model;
using LiveChartsCore.Geo;
using LiveChartsCore.Measure;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using System.Collections.Concurrent;
using LiveChartsCore.SkiaSharpView.WinForms;

namespace Galtetro.UI.Platform
{
    public class AxisXRenderSetting_CartesianChart
    {
        /// <summary>
        /// This starts true, meaning nothing is set for the axis yet.
        /// </summary>
        public bool IsEmtpy = true;

        public string[] Labels;
        public string Title;
    }

    /// <summary>
    /// Y轴渲染设置
    /// </summary>
    public class AxisYRenderSetting_CartesianChart
    {
        /// <summary>
        /// 目标分割线数量，默认 5
        /// </summary>
        public int TargetLines = 5;

        public bool IsEmtpy = true;
    }

    /// <summary>
    /// 图表渲染统一设置
    /// </summary>
    public class ChartRenderSetting_CartesianChart
    {
        public enum SeriesLineType
        {
            /// <summary>
            /// 直线
            /// </summary>
            StraightLine,

            /// <summary>
            /// 光滑曲线
            /// </summary>
            SmoothLine,

            /// <summary>
            /// 柱状图
            /// </summary>
            Column,

            /// <summary>
            /// 堆积柱状图
            /// </summary>
            StackColumn,

            /// <summary>
            /// 条状图 (Column 倒置)
            /// </summary>
            Row,

            /// <summary>
            /// 堆积条状图
            /// </summary>
            StackRow,

            /// <summary>
            /// 组合图 (目前是柱状 + 曲线的组合, 用户接口暂不对外开放)
            /// </summary>
            ZuHeTu,
        }


        /// <summary>
        /// 图表类型大部分都可以按照该数据结构进行数据表达
        /// 比如柱形图,折线图（按照不同的列分多个系列进行显示）,该数据结构可以有多列数据,每一列数据为一个系列; 如果图表为直线图,则数据结构列数可以大于
        /// 1,每列数据分为一个系列,则每一个系列绘制一个折线
        /// 如果图表类型按照单组数据进行展示,则该数组只能有单个数据,如进度表,仪表等图表
        /// </summary>
        public ChartSeriesData[] ValueList;

        /// <summary>
        /// X轴渲染设置
        /// </summary>
        public AxisXRenderSetting_CartesianChart AxisXRenderSetting;

        /// <summary>
        /// Y轴渲染设置
        /// </summary>
        public AxisYRenderSetting_CartesianChart AxisYRenderSetting;

        /// <summary>
        /// 图例位置
        /// </summary>
        public ChartLegendPosition LegendPosition;

        /// <summary>
        /// 图表数据标签位置
        /// </summary>
        public ChartDataLabelPosition DataLabelPosition;

        /// <summary>
        /// 数据标签内容
        /// </summary>
        public ChartDataLabelContent DataLabelContent;

        /// <summary>
        /// 折线类型
        /// </summary>
        public SeriesLineType LineType = SeriesLineType.StraightLine;

        /// <summary>
        /// 是否显示Y轴的横向网格线
        /// </summary>
        public bool ShowGridLineY = true;

        /// <summary>
        /// 渲染颜色设置
        /// </summary>
        public ChartStyleManager.ChartStyleColorPalette ChartColorSetting;

        /// <summary>
        /// 折线系列数量（一般用于折线数量控制，如列里面数据过多，默认情况下LiveCharts2会自己根据宽度分配折线数量以控制折线数量，此参数可以强制制定折线数量）
        /// 该参数一般用于业务系列生成器
        /// </summary>
        public int LineCount = 0;

        /// <summary>
        /// A default palette is assigned so that ChartColorSetting is never null on a new instance.
        /// </summary>
        public ChartRenderSetting_CartesianChart()
        {
            this.ChartColorSetting = ChartStyleManager.GetDefaultChartStyleSetting().ColorPalette;
        }
    }
}
