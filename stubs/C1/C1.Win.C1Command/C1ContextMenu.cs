// Stands in for ComponentOne's C1.Win.C1Command.C1ContextMenu: a menu of command links shown at a
// point of a control, as a WinForms ContextMenuStrip built when it is shown.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public class C1ContextMenu : C1CommandMenu
    {
        private ContextMenuStrip _strip;

        /// <summary>Raised when the shown menu has closed.</summary>
        public event EventHandler Closed;

        /// <summary>
        /// Shows the menu at a point in the control's client coordinates and returns at once; a
        /// disabled menu is not shown.
        /// </summary>
        public void ShowContextMenu(Control control, Point pos)
        {
            if (!Enabled)
                return;
            if (_strip == null)
            {
                _strip = new ContextMenuStrip();
                _strip.Closed += (s, e) => Closed?.Invoke(this, EventArgs.Empty);
            }
            OnPopup();
            FillItems(_strip.Items);
            if (_strip.Items.Count > 0)
                _strip.Show(control, pos);
            else
                Closed?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _strip != null)
                _strip.Dispose();
            base.Dispose(disposing);
        }
    }
}
