/*
 * Carries chart series as named lists of values, or as a named single value, and holds the shared
 * label, legend and gauge font settings. The static constructor resolves the label font name once,
 * before any member of the settings class is first used.
 */
using Galtetro.Model;
using System.Collections.Generic;
using System.Drawing;

namespace Galtetro.UI.Platform
{
    public class ChartSeriesData
    {
        /// <summary>
        /// One value per X position; the stacked Y-axis calculation adds up values that share the
        /// same index across series.
        /// </summary>
        public List<double> ValueList;
        public string SeriesName;
    }

    public class PieChartSeriesData
    {
        public double Value;
        public string SeriesName;
    }

    public class ChartRenderCommsetting
    {
        /// <summary>
        /// 图表标签字体
        /// </summary>
        public readonly static string LabelFontName;

        /// <summary>
        /// 图表标签字体大小
        /// </summary>
        public const float LabelFontSize = 12;

        /// <summary>
        /// 图表Legend (图例)字体大小
        /// </summary>
        public const float LegendTextSize = 12;

        /// <summary>
        /// 进度表字体大小
        /// </summary>
        public const float ProgressGaugeTextSize = 25;

        static ChartRenderCommsetting()
        {
            LabelFontName = "Microsoft YaHei"; // 主用字体
            LabelFontName = SystemFonts.MenuFont.Name; // 优先采用系统字体 (如果主用字体没安装, 那么采用系统字体可以避免标签显示 □ 方框问题)
        }
    }
}
