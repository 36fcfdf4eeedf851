using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Settings of a theme that drawing code asks for.
    /// </summary>
    public class ThemeContext
    {
        public GridMoreMenuImageIndex GridMoreMenuImageIndexOnHighLightRow { get; set; }

        /// <summary>
        /// The strong colour of the theme, for outlines drawn over the grid.
        /// </summary>
        public Color DarkColor { get; set; }
    }
}
