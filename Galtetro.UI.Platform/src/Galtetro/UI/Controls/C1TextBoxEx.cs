using System;
using System.Windows.Forms;
using C1.Win.C1Input;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The C1TextBox used as the grid's date and time editor: it can drop its border, so it sits
    /// flush in a cell, and can select all its text when it gets the focus, so typing replaces it.
    /// </summary>
    public class C1TextBoxEx : C1TextBox
    {
        public bool IsBorderless
        {
            get { return BorderStyle == BorderStyle.None; }
            set { BorderStyle = value ? BorderStyle.None : BorderStyle.Fixed3D; }
        }

        public SelectAllWhenFocusedMode SelectAllWhenFocused { get; set; }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Selecting after the focus message has been handled keeps a mouse click from
            // putting the caret back in place of the selection.
            if (SelectAllWhenFocused == SelectAllWhenFocusedMode.Always && IsHandleCreated)
                BeginInvoke(new Action(SelectAll));
        }
    }
}
