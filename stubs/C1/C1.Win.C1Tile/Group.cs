// Stands in for ComponentOne's C1.Win.C1Tile.Group: a titled group of tiles.
namespace C1.Win.C1Tile
{
    public class Group
    {
        internal C1TileControl Control;

        public Group()
        {
            Tiles = new TileCollection(this);
        }

        public string Text { get; set; }
        public TileCollection Tiles { get; }
    }
}
