// Stands in for ComponentOne's C1.Win.C1Tile.TextTrimming: how a text element cuts text that does not fit.
namespace C1.Win.C1Tile
{
    public enum TextTrimming
    {
        None,
        Character,
        EllipsisCharacter
    }
}
