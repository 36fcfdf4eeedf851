// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellStyle: how cells look (font, colours,
// alignment, grid lines, margins, format) and edit (data type, map, editor). Each element the
// style does not define (DefinedElements) comes from its parent style, at the root from the grid.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class CellStyle
    {
        internal readonly C1FlexGridBase _grid;
        internal CellStyle _parent;
        readonly string _name;
        StyleElementFlags _defined;
        Font _font;
        Color _backColor;
        Color _foreColor;
        Margins _margins;
        TextAlignEnum _textAlign;
        ImageAlignEnum _imageAlign;
        bool _wordWrap;
        DisplayEnum _display;
        string _format;
        Type _dataType;
        IDictionary _dataMap;
        Control _editor;
        readonly CellBorder _border;

        internal CellStyle(C1FlexGridBase grid, string name, CellStyle parent)
        {
            _grid = grid;
            _name = name;
            _parent = parent;
            _border = new CellBorder(this);
        }

        public string Name => _name;

        public StyleElementFlags DefinedElements
        {
            get { return _defined; }
            set { _defined = value; Changed(); }
        }

        bool Has(StyleElementFlags flag) => (_defined & flag) != 0;

        void Define(StyleElementFlags flag)
        {
            _defined |= flag;
            Changed();
        }

        internal void Changed()
        {
            _grid?.Invalidate();
        }

        public Font Font
        {
            get { return Has(StyleElementFlags.Font) ? _font : _parent != null ? _parent.Font : _grid.Font; }
            set { _font = value; Define(StyleElementFlags.Font); }
        }

        public Color BackColor
        {
            get { return Has(StyleElementFlags.BackColor) ? _backColor : _parent != null ? _parent.BackColor : SystemColors.Window; }
            set { _backColor = value; Define(StyleElementFlags.BackColor); }
        }

        public Color ForeColor
        {
            get { return Has(StyleElementFlags.ForeColor) ? _foreColor : _parent != null ? _parent.ForeColor : SystemColors.WindowText; }
            set { _foreColor = value; Define(StyleElementFlags.ForeColor); }
        }

        public Margins Margins
        {
            get { return Has(StyleElementFlags.Margins) ? _margins : _parent != null ? _parent.Margins : new Margins(2, 2, 1, 1); }
            set { _margins = value; Define(StyleElementFlags.Margins); }
        }

        public TextAlignEnum TextAlign
        {
            get { return Has(StyleElementFlags.TextAlign) ? _textAlign : _parent != null ? _parent.TextAlign : TextAlignEnum.GeneralCenter; }
            set { _textAlign = value; Define(StyleElementFlags.TextAlign); }
        }

        public ImageAlignEnum ImageAlign
        {
            get { return Has(StyleElementFlags.ImageAlign) ? _imageAlign : _parent != null ? _parent.ImageAlign : ImageAlignEnum.LeftCenter; }
            set { _imageAlign = value; Define(StyleElementFlags.ImageAlign); }
        }

        public bool WordWrap
        {
            get { return Has(StyleElementFlags.WordWrap) ? _wordWrap : _parent != null && _parent.WordWrap; }
            set { _wordWrap = value; Define(StyleElementFlags.WordWrap); }
        }

        public DisplayEnum Display
        {
            get { return Has(StyleElementFlags.Display) ? _display : _parent != null ? _parent.Display : DisplayEnum.Stack; }
            set { _display = value; Define(StyleElementFlags.Display); }
        }

        /// <summary>A .NET format string for the cell's value (e.g. "#,0.00").</summary>
        public string Format
        {
            get { return Has(StyleElementFlags.Format) ? _format : _parent?.Format; }
            set { _format = value; Define(StyleElementFlags.Format); }
        }

        public Type DataType
        {
            get { return Has(StyleElementFlags.DataType) ? _dataType : _parent?.DataType; }
            set { _dataType = value; Define(StyleElementFlags.DataType); }
        }

        /// <summary>Maps stored values to the text shown; editing offers the mapped texts.</summary>
        public IDictionary DataMap
        {
            get { return Has(StyleElementFlags.DataMap) ? _dataMap : _parent?.DataMap; }
            set { _dataMap = value; Define(StyleElementFlags.DataMap); }
        }

        /// <summary>The control that edits the cell instead of the grid's own text box.</summary>
        public Control Editor
        {
            get { return Has(StyleElementFlags.Editor) ? _editor : _parent?.Editor; }
            set { _editor = value; Define(StyleElementFlags.Editor); }
        }

        public CellBorder Border => _border;

        /// <summary>Drops every element the style defines, so all come from its parent again.</summary>
        public void Clear()
        {
            DefinedElements = StyleElementFlags.None;
        }

        /// <summary>Where an image of this style sits inside a cell rectangle.</summary>
        public Rectangle GetImageRectangle(Rectangle rc, Image img)
        {
            if (img == null) return Rectangle.Empty;
            Margins m = Margins;
            Rectangle inner = new Rectangle(rc.X + m.Left, rc.Y + m.Top,
                Math.Max(0, rc.Width - m.Left - m.Right), Math.Max(0, rc.Height - m.Top - m.Bottom));
            int pos = (int)ImageAlign;
            int col = pos / 3, row = pos % 3;
            int x = col == 0 ? inner.Left : col == 1 ? inner.Left + (inner.Width - img.Width) / 2 : inner.Right - img.Width;
            int y = row == 0 ? inner.Top : row == 1 ? inner.Top + (inner.Height - img.Height) / 2 : inner.Bottom - img.Height;
            return new Rectangle(x, y, img.Width, img.Height);
        }

        /// <summary>Copies the elements that <paramref name="other"/> itself defines into this style.</summary>
        internal void MergeWith(CellStyle other)
        {
            if (other == null) return;
            StyleElementFlags d = other._defined;
            if ((d & StyleElementFlags.Font) != 0) _font = other._font;
            if ((d & StyleElementFlags.BackColor) != 0) _backColor = other._backColor;
            if ((d & StyleElementFlags.ForeColor) != 0) _foreColor = other._foreColor;
            if ((d & StyleElementFlags.Margins) != 0) _margins = other._margins;
            if ((d & StyleElementFlags.TextAlign) != 0) _textAlign = other._textAlign;
            if ((d & StyleElementFlags.ImageAlign) != 0) _imageAlign = other._imageAlign;
            if ((d & StyleElementFlags.WordWrap) != 0) _wordWrap = other._wordWrap;
            if ((d & StyleElementFlags.Display) != 0) _display = other._display;
            if ((d & StyleElementFlags.Format) != 0) _format = other._format;
            if ((d & StyleElementFlags.DataType) != 0) _dataType = other._dataType;
            if ((d & StyleElementFlags.DataMap) != 0) _dataMap = other._dataMap;
            if ((d & StyleElementFlags.Editor) != 0) _editor = other._editor;
            if ((d & StyleElementFlags.Border) != 0) _border.CopyFrom(other._border);
            _defined |= d;
        }
    }
}
