namespace Galtetro.UI.Platform
{
    /// <summary>
    /// What the main window shows now; handed to every tab, group and command on a change.
    /// </summary>
    public class AppState
    {
        public AppState(MainFormView viewKind)
        {
            ViewKind = viewKind;
        }

        public MainFormView ViewKind { get; }
    }
}
