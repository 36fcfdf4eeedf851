// Stands in for ComponentOne's C1.Win.C1FlexGrid.GridTree: the outline tree's settings
// (C1FlexGrid.Tree): the column it is drawn in (-1 for none), its look and indent.
namespace C1.Win.C1FlexGrid
{
    public class GridTree
    {
        readonly C1FlexGridBase _grid;
        int _column = -1;
        TreeStyleFlags _style = TreeStyleFlags.Symbols;
        int _indent = 16;

        internal GridTree(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public int Column
        {
            get { return _column; }
            set { _column = value; _grid.Invalidate(); }
        }

        public TreeStyleFlags Style
        {
            get { return _style; }
            set { _style = value; _grid.Invalidate(); }
        }

        public int Indent
        {
            get { return _indent; }
            set { _indent = value; _grid.Invalidate(); }
        }
    }
}
