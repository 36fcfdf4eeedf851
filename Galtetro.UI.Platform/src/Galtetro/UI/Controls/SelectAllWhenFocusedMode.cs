namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Whether a C1TextBoxEx selects all its text when it gets the focus.
    /// </summary>
    public enum SelectAllWhenFocusedMode
    {
        Never,
        Always
    }
}
