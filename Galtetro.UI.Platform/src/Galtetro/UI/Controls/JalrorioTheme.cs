using System.Collections.Generic;
using System.Drawing;
using C1.Win.C1Themes;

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

        public ThemeContext ThemeContext { get; }

        public string Name { get; } = "jalrorio_Light";

        /// <summary>
        /// The light theme has no background picture and draws charts in colour.
        /// </summary>
        public ThemeEnum ThemeFlags { get; } = ThemeEnum.None;

        public JalrorioTheme()
        {
            ThemeContext = new ThemeContext { GridMoreMenuImageIndexOnHighLightRow = GridMoreMenuImageIndex.Option2, DarkColor = HighlightColor };
        }

        /// <summary>
        /// The theme's colours by the path of the control part they paint.
        /// </summary>
        public C1Theme GetC1Theme()
        {
            return new C1Theme(new Dictionary<string, Color>
            {
                { @"C1FlexGrid\Styles\Normal\Border\Color", BorderColor },
                { @"C1FlexGrid\Styles\Highlight\ForeColor", HighlightTextColor },
                { @"C1FlexGrid\Styles\Highlight\Background", HighlightColor },
                { @"C1Command\C1OutBar\Page\Title\Hot\Background", HeaderColor }
            });
        }

        /// <summary>
        /// The one colour of the background at the path; the light theme paints no gradients.
        /// </summary>
        public Color GetBackgroundSolidColor(string path)
        {
            return GetC1Theme().GetColor(path);
        }

        /// <summary>
        /// A window icon of the picture; the light theme shows pictures as they are.
        /// </summary>
        public Icon GetThemedIcon(Bitmap bitmap)
        {
            return Icon.FromHandle(bitmap.GetHicon());
        }

        /// <summary>
        /// The picture in the theme's colours; the light theme shows pictures as they are.
        /// </summary>
        public Bitmap GetThemedBitmap(Bitmap bitmap)
        {
            return bitmap;
        }
    }
}
