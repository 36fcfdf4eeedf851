using C1.Win.C1FlexGrid;

namespace Galtetro.UI.Platform
{
    public partial class TableFootEditor
    {
        /// <summary>
        /// The list drop-down edits text, so the value the user picks is shown as typed; text
        /// changes of the list count again once the editor is set up.
        /// </summary>
        private void _grid_SetupEditor(object sender, RowColEventArgs e)
        {
            if (_grid.Editor == ListDropDown.DropDown)
                ListDropDown.DropDown.DataType = typeof(string);
            ListDropDown.SkipTextChanged = false;
        }
    }
}
