using System;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The cell editor of a list cell: a text box that opens its list (List) under itself when it
    /// is shown or clicked. The grid reads the edited value from Value. The list is a child of
    /// the editor's window, so the keys typed stay with the editor.
    /// </summary>
    public class DropDownEditor : TextBox
    {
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
                CloseList();
                _list = value;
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
            var form = FindForm();
            if (_list == null || !Visible || form == null || (_list.Visible && _list.Parent == form)) return;
            _list.Font = Font;
            form.Controls.Add(_list);
            _list.Bounds = new System.Drawing.Rectangle(form.PointToClient(PointToScreen(new System.Drawing.Point(0, Height))),
                new System.Drawing.Size(Math.Max(Width, 160), 200));
            _list.Visible = true;
            _list.BringToFront();
        }

        private void CloseList()
        {
            if (_list != null) _list.Visible = false;
        }

        /// <summary>
        /// Takes a value picked in the list; closing the list ends the edit with it.
        /// </summary>
        public void Pick(string text, bool close)
        {
            Text = text;
            if (!close) return;
            CloseList();
            var grid = Parent as C1.Win.C1FlexGrid.C1FlexGridBase;
            if (grid != null) grid.FinishEditing(false);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && IsHandleCreated) BeginInvoke(new Action(ShowList));
            else CloseList();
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
