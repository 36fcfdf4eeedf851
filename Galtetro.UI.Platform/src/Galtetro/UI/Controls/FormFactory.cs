using System.Windows.Forms;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Makes the program's dialog windows.
    /// </summary>
    public static class FormFactory
    {
        /// <summary>
        /// A dialog window: centred on its owner, not in the task bar, without a minimize box.
        /// </summary>
        public static C1RibbonForm Create()
        {
            return new C1RibbonForm
            {
                StartPosition = FormStartPosition.CenterParent,
                ShowInTaskbar = false,
                MinimizeBox = false,
            };
        }
    }
}
