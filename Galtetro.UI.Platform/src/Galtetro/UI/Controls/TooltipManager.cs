using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Shows the help tips of the table editor (column headers, tool bar buttons) one at a time.
    /// </summary>
    public class TooltipManager
    {
        private readonly TooltipBox _box = new TooltipBox();

        /// <summary>
        /// Whether help tips are shown at all.
        /// </summary>
        public bool ShouldDisplay { get; set; } = true;

        /// <summary>
        /// Shows the tip at the point of the control, unless tips are switched off.
        /// </summary>
        public void Show(TipInfo tip, Control control, int x, int y)
        {
            if (!ShouldDisplay) return;
            _box.SetText(tip.Title, tip.Text, false);
            _box.Show(control, new Point(x, y));
        }

        public void Hide()
        {
            _box.Hide();
        }
    }
}
