using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Helpers for drawing tools: cursors from files, pens, timers, text in a rectangle, and
    /// holding back a control's drawing while it changes a lot.
    /// </summary>
    public static class ToolExtensions
    {
        /// <summary>
        /// The cursor in the file: a .cur file as it is, any other picture with its hot spot at
        /// the top left.
        /// </summary>
        public static Cursor GetCursor(string path)
        {
            if (string.Equals(Path.GetExtension(path), ".cur", StringComparison.OrdinalIgnoreCase))
                return new Cursor(path);
            using (var bitmap = new Bitmap(path))
            {
                return new Cursor(bitmap.GetHicon());
            }
        }

        public static Pen CreateSolidPen(Color color, float width)
        {
            return new Pen(color, width);
        }

        public static Pen CreateDashPen(Color color, float width)
        {
            return new Pen(color, width) { DashStyle = DashStyle.Dash };
        }

        /// <summary>
        /// A stopped timer that ticks every <paramref name="interval"/> milliseconds once started.
        /// </summary>
        public static Timer CreateTimer(int interval)
        {
            return new Timer { Interval = interval };
        }

        /// <summary>
        /// Draws the text in the control's default font, laid out in the rectangle by the format.
        /// </summary>
        public static void DrawString(this Graphics graphics, string text, Brush brush, Rectangle rect, TextFormat format)
        {
            graphics.DrawString(text, Control.DefaultFont, brush, rect, format.StringFormat);
        }

        /// <summary>
        /// Holds back the control's layout until ResumeDrawing, so many changes show at once.
        /// Calls nest.
        /// </summary>
        public static void SuspendDrawing(this Control control)
        {
            control.SuspendLayout();
        }

        /// <summary>
        /// Lays the control out again and redraws it with everything inside.
        /// </summary>
        public static void ResumeDrawing(this Control control)
        {
            control.ResumeLayout(true);
            control.Invalidate(true);
        }
    }
}
