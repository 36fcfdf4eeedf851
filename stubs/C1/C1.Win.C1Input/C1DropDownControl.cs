// Stands in for ComponentOne's C1.Win.C1Input.C1DropDownControl: a C1TextBox with a drop-down
// style; with DropDownList its text cannot be typed in.
namespace C1.Win.C1Input
{
    public class C1DropDownControl : C1TextBox
    {
        private DropDownStyle _dropDownStyle;

        public DropDownStyle DropDownStyle
        {
            get { return _dropDownStyle; }
            set
            {
                _dropDownStyle = value;
                ReadOnly = value == DropDownStyle.DropDownList;
            }
        }
    }
}
