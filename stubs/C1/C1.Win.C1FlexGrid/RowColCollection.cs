// Stands in for ComponentOne's C1.Win.C1FlexGrid.RowColCollection: what the row and column
// collections of a grid share: the count, the fixed (header) count, the default size, inserting
// and removing.
using System.Collections;
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public abstract class RowColCollection<T> : IEnumerable where T : RowCol
    {
        internal readonly C1FlexGridBase _grid;
        internal readonly List<T> _list = new List<T>();
        int _fixed;
        int _defaultSize;

        internal RowColCollection(C1FlexGridBase grid, int defaultSize)
        {
            _grid = grid;
            _defaultSize = defaultSize;
        }

        internal abstract T Create();

        /// <summary>Called after items were inserted or removed; gone holds the removed ones.</summary>
        internal abstract void OnChanged(List<T> gone);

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

        public T this[int index] => _list[index];

        public T Add()
        {
            InsertRange(_list.Count, 1);
            return _list[_list.Count - 1];
        }

        public T Insert(int index)
        {
            InsertRange(index, 1);
            return _list[index];
        }

        public void InsertRange(int index, int count)
        {
            var items = new List<T>();
            for (int i = 0; i < count; i++) items.Add(Create());
            _list.InsertRange(index, items);
            Renumber(index);
            OnChanged(new List<T>());
        }

        public void RemoveRange(int index, int count)
        {
            List<T> gone = _list.GetRange(index, count);
            _list.RemoveRange(index, count);
            Renumber(index);
            OnChanged(gone);
        }

        internal void Renumber(int from)
        {
            for (int i = from; i < _list.Count; i++) _list[i]._index = i;
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }
}
