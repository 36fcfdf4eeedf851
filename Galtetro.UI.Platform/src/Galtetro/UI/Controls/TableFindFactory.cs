namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Gives the table editor its find and replace window. The editor attaches its handlers to
    /// each window it gets, so every Get closes the window it gave before and gives a new one:
    /// one window is open at a time and each search reaches the editor once.
    /// </summary>
    public class TableFindFactory
    {
        private TableFindForm _form;

        public TableFindForm Get()
        {
            _form?.Close();
            _form = new TableFindForm();
            return _form;
        }
    }
}
