// Stands in for ComponentOne's C1.Win.C1Input.C1CheckBox: a WinForms CheckBox.
using System.Windows.Forms;

namespace C1.Win.C1Input
{
    public class C1CheckBox : CheckBox
    {
    }
}
