// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellRangeCollection: the merged ranges of a grid
// (C1FlexGrid.MergedRanges), drawn as one cell when AllowMerging is Custom.
using System.Collections;
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public class CellRangeCollection : IEnumerable
    {
        readonly C1FlexGridBase _grid;
        readonly List<CellRange> _list = new List<CellRange>();

        internal CellRangeCollection(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public int Count => _list.Count;
        public CellRange this[int index] => _list[index];

        public int Add(CellRange range)
        {
            range._grid = _grid;
            _list.Add(range);
            _grid.Invalidate();
            return _list.Count - 1;
        }

        public int Add(int r1, int c1, int r2, int c2)
        {
            return Add(new CellRange(_grid, r1, c1, r2, c2));
        }

        public bool Contains(CellRange range) => _list.Contains(range);

        public void Remove(CellRange range)
        {
            _list.Remove(range);
            _grid.Invalidate();
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            _grid.Invalidate();
        }

        public void Clear()
        {
            _list.Clear();
            _grid.Invalidate();
        }

        /// <summary>The last added range that holds the cell, or null.</summary>
        internal CellRange? Find(int row, int col)
        {
            for (int i = _list.Count - 1; i >= 0; i--)
                if (_list[i].Contains(row, col)) return _list[i];
            return null;
        }

        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }
}
