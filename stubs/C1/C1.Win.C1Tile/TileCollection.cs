// Stands in for ComponentOne's C1.Win.C1Tile.TileCollection: the tiles of a group.
using System.Collections.ObjectModel;

namespace C1.Win.C1Tile
{
    public class TileCollection : Collection<Tile>
    {
        private readonly Group _group;

        internal TileCollection(Group group)
        {
            _group = group;
        }

        protected override void InsertItem(int index, Tile item)
        {
            item.Group = _group;
            base.InsertItem(index, item);
            _group.Control?.Relayout();
        }
    }
}
