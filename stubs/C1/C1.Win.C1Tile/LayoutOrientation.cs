// Stands in for ComponentOne's C1.Win.C1Tile.LayoutOrientation: how a tile control stacks its groups.
namespace C1.Win.C1Tile
{
    public enum LayoutOrientation
    {
        /// <summary>Groups side by side, their tiles in columns.</summary>
        Horizontal,
        /// <summary>Groups one under another, their tiles in rows.</summary>
        Vertical
    }
}
