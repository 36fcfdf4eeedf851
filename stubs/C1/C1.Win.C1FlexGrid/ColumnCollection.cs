// Stands in for ComponentOne's C1.Win.C1FlexGrid.ColumnCollection: the columns of a grid
// (C1FlexGrid.Cols), the first Fixed of them being header columns and the next Frozen ones not
// scrolling sideways.
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public class ColumnCollection : RowColCollection<Column>
    {
        int _frozen;

        internal ColumnCollection(C1FlexGridBase grid) : base(grid, 75)
        {
        }

        internal override Column Create() => new Column(_grid);

        internal override void OnChanged(List<Column> gone)
        {
            foreach (Row row in _grid.Rows._list)
                foreach (Column col in gone) row._cells.Remove(col);
            _grid.OnColsChanged();
        }

        /// <summary>How many columns after the fixed ones stay put when the grid scrolls sideways.</summary>
        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = value; _grid.InvalidateLayout(); }
        }

        public Column this[string name] => _list[IndexOf(name)];

        public bool Contains(string name) => IndexOf(name) >= 0;

        public int IndexOf(string name) => _list.FindIndex(c => c.Name == name);
    }
}
