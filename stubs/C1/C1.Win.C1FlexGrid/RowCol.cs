// Stands in for ComponentOne's C1.Win.C1FlexGrid.RowCol: what rows and columns share: index,
// visibility, own style, user data and the edit switch.
namespace C1.Win.C1FlexGrid
{
    public abstract class RowCol
    {
        internal readonly C1FlexGridBase _grid;
        internal int _index;
        internal int _pos;
        internal int _sizeDisplay;
        internal bool _hiddenByTree;
        bool _visible = true;
        CellStyle _style;

        internal RowCol(C1FlexGridBase grid)
        {
            _grid = grid;
        }

        public int Index => _index;

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; _grid.InvalidateLayout(); }
        }

        /// <summary>False when hidden, or when a collapsed tree node above hides the row.</summary>
        public bool IsVisible
        {
            get { _grid.EnsureLayout(); return _visible && !_hiddenByTree; }
        }

        public object UserData { get; set; }

        public bool AllowEditing { get; set; } = true;

        internal abstract bool IsFixed { get; }

        public CellStyle Style
        {
            get { return _style; }
            set { _style = value; _grid.Invalidate(); }
        }

        public CellStyle StyleNew => _style ?? (Style = _grid.Styles.CreateOwnStyle(IsFixed));
    }
}
