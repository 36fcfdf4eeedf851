/*
 * Combo box that drops the Win32 EM_SETSEL message, so selection-setting requests never reach the
 * base control.
 */
using C1.Win.C1Input;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class NoSelectC1ComboBox : C1ComboBox
    {
        private const int EM_SETSEL = 0x00B1;
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == EM_SETSEL) return;
            base.WndProc( ref m);
        }

    }
}
