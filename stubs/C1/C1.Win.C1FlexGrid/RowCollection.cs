// Stands in for ComponentOne's C1.Win.C1FlexGrid.RowCollection: the rows of a grid (C1FlexGrid.Rows),
// the first Fixed of them being header rows.
using System.Collections;
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public class RowCollection : IEnumerable
    {
        readonly C1FlexGridBase _grid;
        internal readonly List<Row> _list = new List<Row>();
        int _fixed;
        int _defaultSize = 20;

        internal RowCollection(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public int Count
        {
            get { return _list.Count; }
            set
            {
                if (value < _list.Count) RemoveRange(value, _list.Count - value);
                else if (value > _list.Count) InsertRange(_list.Count, value - _list.Count);
            }
        }

        public int Fixed
        {
            get { return _fixed; }
            set
            {
                _fixed = value;
                if (Count < value) Count = value;
                _grid.InvalidateLayout();
            }
        }

        public int DefaultSize
        {
            get { return _defaultSize; }
            set { _defaultSize = value; _grid.InvalidateLayout(); }
        }

        public Row this[int index] => _list[index];

        public Row Add()
        {
            InsertRange(_list.Count, 1);
            return _list[_list.Count - 1];
        }

        public Row Insert(int index)
        {
            InsertRange(index, 1);
            return _list[index];
        }

        public void InsertRange(int index, int count)
        {
            var rows = new List<Row>();
            for (int i = 0; i < count; i++) rows.Add(new Row(_grid));
            _list.InsertRange(index, rows);
            Renumber(index);
            _grid.OnRowsChanged();
        }

        public void Remove(int index)
        {
            RemoveRange(index, 1);
        }

        public void RemoveRange(int index, int count)
        {
            _list.RemoveRange(index, count);
            Renumber(index);
            _grid.OnRowsChanged();
        }

        /// <summary>Appends a node row of the given outline level.</summary>
        public Node AddNode(int level)
        {
            Row row = Add();
            row._level = level;
            row.IsNode = true;
            return row.Node;
        }

        internal void Renumber(int from)
        {
            for (int i = from; i < _list.Count; i++) _list[i]._index = i;
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }
}
