// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellRange: a block of cells of one grid, from
// (r1, c1) to (r2, c2) in either order, with the data and styles of its cells.
using System;

namespace C1.Win.C1FlexGrid
{
    public struct CellRange
    {
        internal C1FlexGridBase _grid;
        public int r1;
        public int c1;
        public int r2;
        public int c2;

        internal CellRange(C1FlexGridBase grid, int row1, int col1, int row2, int col2)
        {
            _grid = grid;
            r1 = row1;
            c1 = col1;
            r2 = row2;
            c2 = col2;
        }

        public int TopRow => Math.Min(r1, r2);
        public int BottomRow => Math.Max(r1, r2);
        public int LeftCol => Math.Min(c1, c2);
        public int RightCol => Math.Max(c1, c2);
        public bool IsSingleCell => r1 == r2 && c1 == c2;

        /// <summary>True when every corner lies inside the grid.</summary>
        public bool IsValid => _grid != null && TopRow >= 0 && LeftCol >= 0
            && BottomRow < _grid.Rows.Count && RightCol < _grid.Cols.Count;

        public bool Contains(int row, int col) => ContainsRow(row) && ContainsCol(col);
        public bool ContainsRow(int row) => row >= TopRow && row <= BottomRow;
        public bool ContainsCol(int col) => col >= LeftCol && col <= RightCol;

        /// <summary>The own style of the top-left cell; setting it gives every cell that style.</summary>
        public CellStyle Style
        {
            get { return IsValid ? _grid.GetCellStyle(TopRow, LeftCol) : null; }
            set
            {
                if (!IsValid) return;
                for (int r = TopRow; r <= BottomRow; r++)
                    for (int c = LeftCol; c <= RightCol; c++)
                        _grid.SetCellStyle(r, c, value);
            }
        }

        /// <summary>
        /// The style that all cells of the range share; when they share none, a new one (based on
        /// Normal, or Fixed for fixed cells) is made and given to them all.
        /// </summary>
        public CellStyle StyleNew
        {
            get
            {
                if (!IsValid) return null;
                CellStyle shared = Style;
                for (int r = TopRow; r <= BottomRow && shared != null; r++)
                    for (int c = LeftCol; c <= RightCol; c++)
                        if (_grid.GetCellStyle(r, c) != shared) { shared = null; break; }
                if (shared == null)
                {
                    shared = _grid.Styles.CreateOwnStyle(_grid.IsFixedCell(TopRow, LeftCol));
                    Style = shared;
                }
                return shared;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is CellRange other && other.r1 == r1 && other.c1 == c1 && other.r2 == r2 && other.c2 == c2;
        }

        public override int GetHashCode()
        {
            return ((r1 * 397 ^ c1) * 397 ^ r2) * 397 ^ c2;
        }

        public override string ToString()
        {
            return string.Format("({0},{1})-({2},{3})", r1, c1, r2, c2);
        }
    }
}
