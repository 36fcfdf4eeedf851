using System.Drawing;

namespace Galtetro.Model
{
    /// <summary>
    /// One chart on a dashboard page; each chart type has its own subclass with its settings.
    /// </summary>
    public abstract class ChartCard
    {
        /// <summary>
        /// Font the caption of every chart is drawn with.
        /// </summary>
        public static Font ChartTitleFont = new Font("微软雅黑", 9);

        /// <summary>
        /// Id of the colour style (ChartStyleManager) the chart is drawn with.
        /// </summary>
        public int ChartStyleId { get; set; }

        public string ChartTitle { get; set; }
        public ChartTextHorizontalAlignment ChartTitleAlignment { get; set; }
        public Color PanelBackColor { get; set; } = Color.White;

        /// <summary>
        /// Place and size on the page's layout grid, in grid cells.
        /// </summary>
        public int LocationX { get; set; }
        public int LocationY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// View state the chart's panel left behind (selection, scroll), handed back when the
        /// panel is drawn again.
        /// </summary>
        public object RenderPanelInitCacheData { get; set; }
    }
}
