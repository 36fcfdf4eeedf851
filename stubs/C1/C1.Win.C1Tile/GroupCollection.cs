// Stands in for ComponentOne's C1.Win.C1Tile.GroupCollection: the groups of a tile control.
using System.Collections.ObjectModel;

namespace C1.Win.C1Tile
{
    /// <summary>
    /// Unlike the library's, removing or replacing a group here triggers no relayout.
    /// </summary>
    public class GroupCollection : Collection<Group>
    {
        private readonly C1TileControl _control;

        internal GroupCollection(C1TileControl control)
        {
            _control = control;
        }

        protected override void InsertItem(int index, Group item)
        {
            item.Control = _control;
            base.InsertItem(index, item);
            _control.Relayout();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _control.Relayout();
        }
    }
}
