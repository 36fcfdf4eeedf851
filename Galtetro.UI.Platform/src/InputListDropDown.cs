using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The editor of a cell whose list formula holds an input list: a DropDown editor showing the
    /// list's values; typing is allowed only when CanInputTextbox is set.
    /// </summary>
    public class InputListDropDown
    {
        private const string ErrorText = "列表公式有误，无法列出选项";
        private readonly ListBox _list = new ListBox { BorderStyle = BorderStyle.None };

        public InputListDropDown(C1FlexGridEx grid)
        {
            DropDown = new DropDownEditor { List = _list };
            grid.Controls.Add(DropDown);
            _list.MouseClick += (s, e) =>
            {
                if (_list.SelectedItem is string text) DropDown.Pick(text, true);
            };
        }

        public DropDownEditor DropDown { get; }

        public bool CanInputTextbox
        {
            get { return !DropDown.ReadOnly; }
            set { DropDown.ReadOnly = !value; }
        }

        public InputListOperand Op { get; set; }

        /// <summary>
        /// Lists the input list's items.
        /// </summary>
        public void Populate()
        {
            _list.Items.Clear();
            if (Op?.Items != null)
                _list.Items.AddRange(Op.Items.Cast<object>().ToArray());
        }

        public void Clear()
        {
            _list.Items.Clear();
        }

        /// <summary>
        /// Shows that the list formula could not give a list: one line that cannot be picked.
        /// </summary>
        public void PopulateError()
        {
            _list.Items.Clear();
            _list.Items.Add(new ListErrorItem());
        }

        /// <summary>
        /// Starts the editor at the value and selects it in the list when it is there.
        /// </summary>
        public void SetInitValue(string value)
        {
            DropDown.EditorInitValue = value;
            _list.SelectedItem = _list.Items.OfType<string>().FirstOrDefault(i => i == value);
        }

        private sealed class ListErrorItem
        {
            public override string ToString()
            {
                return ErrorText;
            }
        }
    }
}
