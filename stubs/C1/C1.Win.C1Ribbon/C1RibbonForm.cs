// Stands in for ComponentOne's C1.Win.C1Ribbon.C1RibbonForm: the ribbon window, here a plain
// WinForms Form that the ribbon is docked into.
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    public class C1RibbonForm : Form
    {
    }
}
