// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellBorder: the grid line a style draws on the
// right and/or bottom edge of its cells. Setting any part makes the border the style's own.
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public class CellBorder
    {
        readonly CellStyle _owner;
        BorderStyleEnum _style;
        Color _color;
        int _width;
        BorderDirEnum _direction;

        internal CellBorder(CellStyle owner)
        {
            _owner = owner;
            _style = BorderStyleEnum.Flat;
            _color = Color.FromArgb(0xD0, 0xD7, 0xE5);
            _width = 1;
            _direction = BorderDirEnum.Both;
        }

        bool Own => (_owner.DefinedElements & StyleElementFlags.Border) != 0 || _owner._parent == null;
        CellBorder Inherited => _owner._parent.Border;

        public BorderStyleEnum Style
        {
            get { return Own ? _style : Inherited.Style; }
            set { Take(); _style = value; }
        }

        public Color Color
        {
            get { return Own ? _color : Inherited.Color; }
            set { Take(); _color = value; }
        }

        public int Width
        {
            get { return Own ? _width : Inherited.Width; }
            set { Take(); _width = value; }
        }

        public BorderDirEnum Direction
        {
            get { return Own ? _direction : Inherited.Direction; }
            set { Take(); _direction = value; }
        }

        void Take()
        {
            if (!Own)
            {
                CopyFrom(Inherited);
                _owner.DefinedElements |= StyleElementFlags.Border;
            }
            _owner.Changed();
        }

        internal void CopyFrom(CellBorder other)
        {
            _style = other.Style;
            _color = other.Color;
            _width = other.Width;
            _direction = other.Direction;
        }
    }
}
