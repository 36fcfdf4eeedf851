using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The theme in use, and giving controls its colours.
    /// </summary>
    public static class Theme
    {
        public static JalrorioTheme SelectedJalrorioTheme { get; } = new JalrorioTheme();

        /// <summary>
        /// The picture behind the window in themes that have one; a blank placeholder here.
        /// </summary>
        public static Bitmap CurrentBackgroudImage { get; } = new Bitmap(1, 1);

        /// <summary>
        /// Gives the control and every control inside it the theme's colours, except controls
        /// marked INotUseThemeControl and what is inside them.
        /// </summary>
        public static void SetCurrentTree(Control root)
        {
            if (root is INotUseThemeControl)
                return;
            SetCurrentObject(root);
            foreach (Control child in root.Controls)
            {
                SetCurrentTree(child);
            }
        }

        /// <summary>
        /// Gives one control the theme's colours: a grid its cell, header and selection colours,
        /// a window or panel its background; buttons and scroll bars keep their own.
        /// </summary>
        public static void SetCurrentObject(Control control)
        {
            var theme = SelectedJalrorioTheme;
            var grid = control as C1FlexGridBase;
            if (grid != null)
            {
                grid.Styles.Normal.BackColor = theme.BackColor;
                grid.Styles.Normal.ForeColor = theme.ForeColor;
                grid.Styles.Fixed.BackColor = theme.HeaderColor;
                grid.Styles.Fixed.ForeColor = theme.ForeColor;
                grid.Styles.Highlight.BackColor = theme.HighlightColor;
                grid.Styles.Highlight.ForeColor = theme.HighlightTextColor;
                grid.BackColor = theme.BackColor;
            }
            else if (control is Form || control is Panel)
            {
                control.BackColor = theme.BackColor;
                control.ForeColor = theme.ForeColor;
            }
        }

        /// <summary>
        /// Draws a one-pixel frame of the theme's border colour round the control's client area.
        /// </summary>
        public static void DrawFormBorder(Control control, Graphics graphics)
        {
            using (var pen = new Pen(SelectedJalrorioTheme.BorderColor))
            {
                Rectangle rc = control.ClientRectangle;
                graphics.DrawRectangle(pen, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
            }
        }
    }
}
