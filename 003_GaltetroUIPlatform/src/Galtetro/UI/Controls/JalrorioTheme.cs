using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The program's look: a fixed light theme, white windows and grids whose selected cells are
    /// dark blue with white text (so icons on them are drawn white).
    /// </summary>
    public class JalrorioTheme
    {
        public Color BackColor { get; } = Color.White;
        public Color ForeColor { get; } = Color.FromArgb(0x33, 0x33, 0x33);
        public Color BorderColor { get; } = Color.FromArgb(0xD0, 0xD0, 0xD0);
        public Color HeaderColor { get; } = Color.FromArgb(0xF2, 0xF2, 0xF2);
        public Color HighlightColor { get; } = Color.FromArgb(0x1E, 0x64, 0xC8);
        public Color HighlightTextColor { get; } = Color.White;

        public ThemeContext ThemeContext { get; } = new ThemeContext { GridMoreMenuImageIndexOnHighLightRow = GridMoreMenuImageIndex.Option2 };

        /// <summary>
        /// A window icon of the picture; the light theme shows pictures as they are.
        /// </summary>
        public Icon GetThemedIcon(Bitmap bitmap)
        {
            return Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
