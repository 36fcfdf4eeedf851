// Stands in for ComponentOne's C1.Win.C1FlexGrid.ColumnCollection: the columns of a grid
// (C1FlexGrid.Cols), the first Fixed of them being header columns and the next Frozen ones not
// scrolling sideways.
using System.Collections;
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public class ColumnCollection : IEnumerable
    {
        readonly C1FlexGridBase _grid;
        internal readonly List<Column> _list = new List<Column>();
        int _fixed;
        int _frozen;
        int _defaultSize = 75;

        internal ColumnCollection(C1FlexGridBase grid)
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

        /// <summary>How many columns after the fixed ones stay put when the grid scrolls sideways.</summary>
        public int Frozen
        {
            get { return _frozen; }
            set { _frozen = value; _grid.InvalidateLayout(); }
        }

        public int DefaultSize
        {
            get { return _defaultSize; }
            set { _defaultSize = value; _grid.InvalidateLayout(); }
        }

        public Column this[int index] => _list[index];

        public Column this[string name] => _list[IndexOf(name)];

        public bool Contains(string name) => IndexOf(name) >= 0;

        public int IndexOf(string name) => _list.FindIndex(c => c.Name == name);

        public Column Add()
        {
            InsertRange(_list.Count, 1);
            return _list[_list.Count - 1];
        }

        public Column Insert(int index)
        {
            InsertRange(index, 1);
            return _list[index];
        }

        public void InsertRange(int index, int count)
        {
            var cols = new List<Column>();
            for (int i = 0; i < count; i++) cols.Add(new Column(_grid));
            _list.InsertRange(index, cols);
            Renumber(index);
            _grid.OnColsChanged();
        }

        public void Remove(int index)
        {
            RemoveRange(index, 1);
        }

        public void RemoveRange(int index, int count)
        {
            List<Column> gone = _list.GetRange(index, count);
            _list.RemoveRange(index, count);
            Renumber(index);
            foreach (Row row in _grid.Rows._list)
                foreach (Column col in gone) row._cells.Remove(col);
            _grid.OnColsChanged();
        }

        void Renumber(int from)
        {
            for (int i = from; i < _list.Count; i++) _list[i]._index = i;
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }
}
