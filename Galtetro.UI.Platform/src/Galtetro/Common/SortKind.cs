namespace Galtetro.Common
{
    /// <summary>
    /// How a window orders its items; kept with the window's size and view mode. Nothing names a
    /// kind yet, so the default is the only one.
    /// </summary>
    public enum SortKind
    {
    }
}
