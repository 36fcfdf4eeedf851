/*
 * Plain control with user painting enabled and an empty OnPaint, so it draws no content of its
 * own.
 */
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class InvisibleControl : Control
    {
        public InvisibleControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
        }
    }
}
