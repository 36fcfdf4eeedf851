using System.Drawing;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Cell size, font size and text color for the chart-type tiles. Width is also the width of the
    /// text element.
    /// </summary>
    public class ChartCreateTileSetting
    {
        /// <summary>
        /// Tile宽度
        /// </summary>
        public int Width { get; set; } = 90;
        /// <summary>
        /// Tile高度
        /// </summary>
        public int Height { get; set; } = 90;
        /// <summary>
        /// Tile字体大小
        /// </summary>
        public int FontSize { get; set; } = 9;
        /// <summary>
        /// Tile字体颜色
        /// </summary>
        public Color FontColor { get; set; } = Color.Black;
    }
}
