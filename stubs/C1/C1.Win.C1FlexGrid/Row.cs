// Stands in for ComponentOne's C1.Win.C1FlexGrid.Row: one grid row with its cells, height, place
// on the grid and outline node.
using System.Collections.Generic;

namespace C1.Win.C1FlexGrid
{
    public class Row : RowCol
    {
        internal readonly Dictionary<Column, GridCell> _cells = new Dictionary<Column, GridCell>();
        internal int _level;
        internal bool _collapsed;
        int _height = -1;
        bool _isNode;
        Node _node;

        internal Row(C1FlexGridBase grid) : base(grid)
        {
        }

        internal override bool IsFixed => _index < _grid.Rows.Fixed;

        /// <summary>The row's own height, or -1 for Rows.DefaultSize.</summary>
        public int Height
        {
            get { return _height; }
            set { _height = value; _grid.InvalidateLayout(); }
        }

        public int HeightDisplay
        {
            get { _grid.EnsureLayout(); return _sizeDisplay; }
        }

        /// <summary>The row's top edge on the unscrolled grid.</summary>
        public int Top
        {
            get { _grid.EnsureLayout(); return _pos; }
        }

        public int Bottom => Top + HeightDisplay;

        public bool IsNode
        {
            get { return _isNode; }
            set { _isNode = value; _grid.InvalidateLayout(); }
        }

        /// <summary>The row seen as an outline node (Level, Expanded, children, AddNode).</summary>
        public Node Node => _node ?? (_node = new Node(this));

        public object this[string colName]
        {
            get { return _grid.GetData(_index, _grid.Cols.IndexOf(colName)); }
            set { _grid.SetData(_index, _grid.Cols.IndexOf(colName), value); }
        }

        internal GridCell GetCell(Column col, bool create)
        {
            GridCell cell;
            if (!_cells.TryGetValue(col, out cell) && create)
            {
                cell = new GridCell();
                _cells.Add(col, cell);
            }
            return cell;
        }
    }
}
