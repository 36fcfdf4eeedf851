// Stands in for ComponentOne's C1.Win.C1Input.C1Label: a WinForms Label that shows a value.
using System.Windows.Forms;

namespace C1.Win.C1Input
{
    public class C1Label : Label
    {
        private object _value;

        /// <summary>The value shown; the label's text is its ToString().</summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Text = value == null ? string.Empty : value.ToString();
            }
        }
    }
}
