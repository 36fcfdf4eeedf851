namespace Galtetro.Common
{
    /// <summary>
    /// Whether a window shows its items as a list or as tiles.
    /// </summary>
    public enum ListTileViewMode
    {
        List,
        Tile
    }
}
