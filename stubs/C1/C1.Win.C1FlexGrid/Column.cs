// Stands in for ComponentOne's C1.Win.C1FlexGrid.Column: one grid column with its name, caption,
// width, place on the grid, data type and map.
using System;
using System.Collections;

namespace C1.Win.C1FlexGrid
{
    public class Column : RowCol
    {
        int _width = -1;
        string _caption;
        Type _dataType;
        IDictionary _dataMap;

        internal Column(C1FlexGridBase grid) : base(grid)
        {
        }

        internal override bool IsFixed => _index < _grid.Cols.Fixed;

        public string Name { get; set; }

        /// <summary>The text the first fixed row shows for the column while its cell holds no data.</summary>
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; _grid.Invalidate(); }
        }

        /// <summary>The column's own width, or -1 for Cols.DefaultSize.</summary>
        public int Width
        {
            get { return _width < 0 ? _grid.Cols.DefaultSize : _width; }
            set { _width = value; _grid.InvalidateLayout(); }
        }

        public int WidthDisplay
        {
            get { _grid.EnsureLayout(); return _sizeDisplay; }
        }

        /// <summary>The column's left edge on the unscrolled grid.</summary>
        public int Left
        {
            get { _grid.EnsureLayout(); return _pos; }
        }

        public int Right => Left + WidthDisplay;

        /// <summary>The type that edited and set values of the column's scrollable cells are converted to.</summary>
        public Type DataType
        {
            get { return _dataType; }
            set { _dataType = value; _grid.Invalidate(); }
        }

        public IDictionary DataMap
        {
            get { return _dataMap; }
            set { _dataMap = value; _grid.Invalidate(); }
        }

        public TextAlignEnum TextAlign
        {
            get { return (Style ?? _grid.Styles.Normal).TextAlign; }
            set { StyleNew.TextAlign = value; }
        }
    }
}
