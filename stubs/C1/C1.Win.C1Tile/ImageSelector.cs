// Stands in for ComponentOne's C1.Win.C1Tile.ImageSelector: which image of a tile an image element shows.
namespace C1.Win.C1Tile
{
    public enum ImageSelector
    {
        Image1
    }
}
