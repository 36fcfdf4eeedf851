using System;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The cell editor of a list cell: a text box that opens its list (List) under itself when it
    /// is shown or clicked. The grid reads the edited value from Value.
    /// </summary>
    public class DropDownEditor : TextBox
    {
        private readonly ToolStripDropDown _dropDown = new ToolStripDropDown { AutoClose = true, Padding = Padding.Empty };
        private Control _list;

        public DropDownEditor()
        {
            BorderStyle = BorderStyle.None;
            Visible = false;
        }

        /// <summary>
        /// Turns the edited text into the value the cell stores (a year-month, say); none keeps
        /// the text.
        /// </summary>
        public Func<object, object> ConvertEditorInputValueToOwnerCotrolNeedValue { get; set; }

        /// <summary>
        /// The type of the value given back to the grid; text unless set otherwise.
        /// </summary>
        public Type DataType { get; set; } = typeof(string);

        /// <summary>
        /// The type of the text being edited.
        /// </summary>
        public Type EditorDataType { get; set; } = typeof(string);

        /// <summary>
        /// The text the editor starts with instead of the cell's stored value (a date's display
        /// text), or null.
        /// </summary>
        public object EditorInitValue { get; set; }

        /// <summary>
        /// The list shown under the editor.
        /// </summary>
        public Control List
        {
            get { return _list; }
            set
            {
                _dropDown.Close();
                _dropDown.Items.Clear();
                _list = value;
                if (value != null)
                    _dropDown.Items.Add(new ToolStripControlHost(value) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty });
            }
        }

        public object Value
        {
            get
            {
                if (ConvertEditorInputValueToOwnerCotrolNeedValue != null)
                    return ConvertEditorInputValueToOwnerCotrolNeedValue(Text);
                if (DataType == null || DataType == typeof(string) || DataType == typeof(object) || Text.Length == 0)
                    return Text;
                try
                {
                    return Convert.ChangeType(Text, DataType);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    return Text;
                }
            }
            set { Text = (EditorInitValue ?? value)?.ToString() ?? string.Empty; }
        }

        /// <summary>
        /// Opens the list under the editor, as wide as the editor.
        /// </summary>
        public void ShowList()
        {
            if (_list == null || !Visible || _dropDown.Visible) return;
            _dropDown.Items[0].Size = new System.Drawing.Size(Math.Max(Width, 160), 200);
            _list.Font = Font;
            _dropDown.Show(this, 0, Height);
            // Mono's drop-down lays the hosted list out above its top; it is put back at the top.
            _list.Location = System.Drawing.Point.Empty;
        }

        /// <summary>
        /// Takes a value picked in the list; closing the list ends the edit with it.
        /// </summary>
        public void Pick(string text, bool close)
        {
            Text = text;
            if (!close) return;
            _dropDown.Close();
            var grid = Parent as C1.Win.C1FlexGrid.C1FlexGridBase;
            if (grid != null) grid.FinishEditing(false);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && IsHandleCreated) BeginInvoke(new Action(ShowList));
            else _dropDown.Close();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            ShowList();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down))
            {
                ShowList();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }
    }
}
