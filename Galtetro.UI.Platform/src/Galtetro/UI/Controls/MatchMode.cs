namespace Galtetro.UI.Controls
{
    /// <summary>
    /// How the find text must sit in a cell's text for the cell to match.
    /// </summary>
    public enum MatchMode
    {
        Contain,
        Equals,
        StartWith,
        EndWith
    }
}
