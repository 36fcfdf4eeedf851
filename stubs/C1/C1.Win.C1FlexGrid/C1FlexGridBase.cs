// Stands in for ComponentOne's C1.Win.C1FlexGrid.C1FlexGridBase: the grid control itself. It holds
// rows, columns, cell data and styles, draws cells, headers, grid lines, merged ranges, the tree
// and the selection with GDI+, and lets the user select, scroll, resize and edit with mouse and
// keyboard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GridBorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum;

namespace C1.Win.C1FlexGrid
{
    public class C1FlexGridBase : Control
    {
        enum DragKind { None, Cells, Rows, Columns, ResizeRow, ResizeColumn }

        readonly HScrollBar _hbar = new HScrollBar();
        readonly VScrollBar _vbar = new VScrollBar();
        Point _scroll;
        bool _hbarShown, _vbarShown;
        int _row = -1, _col = -1, _rowSel = -1, _colSel = -1;
        int _updating;
        bool _painting;
        bool _layoutDirty = true;
        int _totalWidth, _totalHeight, _fixedWidth, _fixedHeight;
        ScrollBars _scrollBars = ScrollBars.Both;
        GridBorderStyle _borderStyle = GridBorderStyle.FixedSingle;
        bool _extendLastCol;
        DropModeEnum _dropMode = DropModeEnum.None;

        Control _editor;
        Control _editorParent;
        int _editRow = -1, _editCol = -1;
        bool _finishing, _cancelPending;
        TextBox _textBox;
        ComboBox _comboBox;

        DragKind _drag;
        int _dragIndex, _dragStart, _dragSize;
        int _mouseRow = -1, _mouseCol = -1;
        Cursor _cursorBeforeResize;

        public C1FlexGridBase()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            Rows = new RowCollection(this);
            Cols = new ColumnCollection(this);
            Styles = new CellStyleCollection(this);
            MergedRanges = new CellRangeCollection(this);
            Tree = new GridTree(this);
            Glyphs = new GridGlyphs();
            _hbar.Visible = false;
            _vbar.Visible = false;
            _hbar.Scroll += (s, e) => ScrollPosition = new Point(-e.NewValue, _scroll.Y);
            _vbar.Scroll += (s, e) => ScrollPosition = new Point(_scroll.X, -e.NewValue);
            Controls.Add(_hbar);
            Controls.Add(_vbar);
            Rows.Count = 50;
            Rows.Fixed = 1;
            Cols.Count = 10;
            Cols.Fixed = 1;
            Size = new Size(240, 150);
        }

        #region Events
        public event EventHandler<BeforeMouseDownEventArgs> BeforeMouseDown;
        public event EventHandler<RangeEventArgs> BeforeSelChange;
        public event EventHandler<RangeEventArgs> AfterSelChange;
        public event EventHandler<RangeEventArgs> AfterRowColChange;
        public event EventHandler<RangeEventArgs> AfterScroll;
        public event EventHandler SelChange;
        public event EventHandler<OwnerDrawCellEventArgs> OwnerDrawCell;
        public event EventHandler<RowColEventArgs> BeforeEdit;
        public event EventHandler<RowColEventArgs> StartEdit;
        public event EventHandler<RowColEventArgs> SetupEditor;
        public event EventHandler<ValidateEditEventArgs> ValidateEdit;
        public event EventHandler<RowColEventArgs> AfterEdit;
        public event EventHandler<RowColEventArgs> MouseEnterCell;
        public event EventHandler<RowColEventArgs> MouseLeaveCell;
        public event EventHandler<RowColEventArgs> BeforeResizeRow;
        public event EventHandler<RowColEventArgs> AfterResizeRow;
        public event EventHandler<RowColEventArgs> BeforeResizeColumn;
        public event EventHandler<RowColEventArgs> AfterResizeColumn;
        public event EventHandler<RowColEventArgs> BeforeAutosizeRow;
        public event EventHandler<RowColEventArgs> BeforeAutosizeColumn;
        #endregion Events

        #region Settings
        public RowCollection Rows { get; }
        public ColumnCollection Cols { get; }
        public CellStyleCollection Styles { get; }
        public CellRangeCollection MergedRanges { get; }
        public GridTree Tree { get; }
        public GridGlyphs Glyphs { get; }

        public bool AllowEditing { get; set; } = true;
        /// <summary>The grid has no new-row template; this stays a setting.</summary>
        public bool AllowAddNew { get; set; }
        /// <summary>The grid never deletes rows by key; this stays a setting.</summary>
        public bool AllowDelete { get; set; }
        /// <summary>The grid has no filter menus; this stays a setting.</summary>
        public bool AllowFiltering { get; set; }
        /// <summary>
        /// Stored only: this stub never moves a row or column by dragging, whereas the real grid
        /// can reorder columns or rows by dragging their headers when this setting allows it.
        /// </summary>
        public AllowDraggingEnum AllowDragging { get; set; }
        /// <summary>
        /// Stored only: a header click here selects the column and never sorts, whereas the real
        /// grid sorts by the clicked column when sorting is allowed.
        /// </summary>
        public AllowSortingEnum AllowSorting { get; set; }
        public AllowResizingEnum AllowResizing { get; set; } = AllowResizingEnum.Columns;
        /// <summary>
        /// Stored only: this stub never starts an OLE drag by itself, unlike the real grid in
        /// automatic drag mode.
        /// </summary>
        public DragModeEnum DragMode { get; set; }
        /// <summary>
        /// Stored only: changing it leaves every style as it was, whereas the real grid recolours
        /// its built-in styles to match the chosen visual style.
        /// </summary>
        public VisualStyle VisualStyle { get; set; }

        public AllowMergingEnum AllowMerging
        {
            get { return _allowMerging; }
            set { _allowMerging = value; Invalidate(); }
        }
        AllowMergingEnum _allowMerging;

        public DrawModeEnum DrawMode
        {
            get { return _drawMode; }
            set { _drawMode = value; Invalidate(); }
        }
        DrawModeEnum _drawMode;

        public SelectionModeEnum SelectionMode
        {
            get { return _selectionMode; }
            set { _selectionMode = value; Invalidate(); }
        }
        SelectionModeEnum _selectionMode;

        public HighLightEnum HighLight
        {
            get { return _highLight; }
            set { _highLight = value; Invalidate(); }
        }
        HighLightEnum _highLight = HighLightEnum.Always;

        public FocusRectEnum FocusRect
        {
            get { return _focusRect; }
            set { _focusRect = value; Invalidate(); }
        }
        FocusRectEnum _focusRect = FocusRectEnum.Light;

        /// <summary>Manual makes the grid accept drops, which its DragDrop handlers then take.</summary>
        public DropModeEnum DropMode
        {
            get { return _dropMode; }
            set { _dropMode = value; AllowDrop = value != DropModeEnum.None; }
        }

        public GridBorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; InvalidateLayout(); }
        }

        /// <summary>Widens the last visible column to fill the grid.</summary>
        public bool ExtendLastCol
        {
            get { return _extendLastCol; }
            set { _extendLastCol = value; InvalidateLayout(); }
        }

        public ScrollBars ScrollBars
        {
            get { return _scrollBars; }
            set { _scrollBars = value; InvalidateLayout(); }
        }
        #endregion Settings

        #region Layout and scrolling
        internal int TreeColumnIndex => Tree.Column;
        /// <summary>
        /// Frozen columns count with the fixed ones, so they stay still while the rest scroll. For
        /// rows, only Rows.Fixed is kept still in this layout, whereas the real grid also keeps its
        /// frozen rows from scrolling.
        /// </summary>
        int FixedColCount => Math.Min(Cols.Count, Cols.Fixed + Cols.Frozen);

        internal void InvalidateLayout()
        {
            _layoutDirty = true;
            Invalidate();
        }

        internal void OnRowsChanged()
        {
            InvalidateLayout();
            if (_row >= Rows.Count || _rowSel >= Rows.Count)
            {
                _row = Math.Min(_row, Rows.Count - 1);
                _rowSel = Math.Min(_rowSel, Rows.Count - 1);
            }
        }

        internal void OnColsChanged()
        {
            InvalidateLayout();
            if (_col >= Cols.Count || _colSel >= Cols.Count)
            {
                _col = Math.Min(_col, Cols.Count - 1);
                _colSel = Math.Min(_colSel, Cols.Count - 1);
            }
        }

        /// <summary>Repaints unless updates are held (BeginUpdate) or the grid is painting now.</summary>
        public new void Invalidate()
        {
            if (_updating == 0 && !_painting) base.Invalidate();
        }

        public void BeginUpdate()
        {
            _updating++;
        }

        public void EndUpdate()
        {
            if (_updating > 0) _updating--;
            Invalidate();
        }

        /// <summary>Where cells are drawn: the client area less the border and the scroll bars.</summary>
        Rectangle ViewRect
        {
            get
            {
                EnsureLayout();
                Rectangle rc = InnerRect;
                if (_vbarShown) rc.Width -= _vbar.Width;
                if (_hbarShown) rc.Height -= _hbar.Height;
                return rc;
            }
        }

        Rectangle InnerRect
        {
            get
            {
                Rectangle rc = ClientRectangle;
                if (_borderStyle != GridBorderStyle.None) rc.Inflate(-1, -1);
                return rc;
            }
        }

        /// <summary>Works out tree visibility, row tops, column lefts, sizes and the scroll bars.</summary>
        internal void EnsureLayout()
        {
            if (!_layoutDirty) return;
            _layoutDirty = false;

            int hideBelow = int.MaxValue;
            int pos = 0;
            for (int i = 0; i < Rows.Count; i++)
            {
                Row row = Rows[i];
                if (i < Rows.Fixed)
                {
                    row._hiddenByTree = false;
                }
                else
                {
                    if (row.IsNode && row._level <= hideBelow) hideBelow = int.MaxValue;
                    row._hiddenByTree = hideBelow != int.MaxValue;
                    if (row.IsNode && !row._hiddenByTree && row._collapsed) hideBelow = row._level;
                }
                if (i == Rows.Fixed) _fixedHeight = pos;
                row._pos = pos;
                row._sizeDisplay = row.IsVisible ? (row.Height < 0 ? Rows.DefaultSize : row.Height) : 0;
                pos += row._sizeDisplay;
            }
            if (Rows.Count <= Rows.Fixed) _fixedHeight = pos;
            _totalHeight = pos;

            pos = 0;
            int lastVisible = -1;
            for (int i = 0; i < Cols.Count; i++)
            {
                Column col = Cols[i];
                if (i == FixedColCount) _fixedWidth = pos;
                col._pos = pos;
                col._sizeDisplay = col.IsVisible ? col.Width : 0;
                if (col.IsVisible) lastVisible = i;
                pos += col._sizeDisplay;
            }
            if (Cols.Count <= FixedColCount) _fixedWidth = pos;
            _totalWidth = pos;

            UpdateScrollBars();

            Rectangle view = ViewRect;
            if (_extendLastCol && lastVisible >= 0 && _totalWidth < view.Width)
            {
                Cols[lastVisible]._sizeDisplay += view.Width - _totalWidth;
                _totalWidth = view.Width;
            }
            _scroll = ClampScroll(_scroll);
            if (_hbarShown) _hbar.Value = Math.Min(-_scroll.X, _hbar.Maximum);
            if (_vbarShown) _vbar.Value = Math.Min(-_scroll.Y, _vbar.Maximum);
        }

        void UpdateScrollBars()
        {
            Rectangle inner = InnerRect;
            bool allowH = _scrollBars == ScrollBars.Horizontal || _scrollBars == ScrollBars.Both;
            bool allowV = _scrollBars == ScrollBars.Vertical || _scrollBars == ScrollBars.Both;
            bool needH = false, needV = false;
            for (int pass = 0; pass < 2; pass++)
            {
                needH = allowH && _totalWidth > inner.Width - (needV ? _vbar.Width : 0);
                needV = allowV && _totalHeight > inner.Height - (needH ? _hbar.Height : 0);
            }
            int viewW = inner.Width - (needV ? _vbar.Width : 0);
            int viewH = inner.Height - (needH ? _hbar.Height : 0);
            _hbar.Visible = _hbarShown = needH;
            _vbar.Visible = _vbarShown = needV;
            if (needH)
            {
                _hbar.Bounds = new Rectangle(inner.Left, inner.Bottom - _hbar.Height, viewW, _hbar.Height);
                _hbar.Minimum = 0;
                _hbar.Maximum = Math.Max(0, _totalWidth - _fixedWidth - 1);
                _hbar.LargeChange = Math.Max(1, viewW - _fixedWidth);
                _hbar.SmallChange = Math.Max(1, Cols.DefaultSize / 2);
            }
            if (needV)
            {
                _vbar.Bounds = new Rectangle(inner.Right - _vbar.Width, inner.Top, _vbar.Width, viewH);
                _vbar.Minimum = 0;
                _vbar.Maximum = Math.Max(0, _totalHeight - _fixedHeight - 1);
                _vbar.LargeChange = Math.Max(1, viewH - _fixedHeight);
                _vbar.SmallChange = Math.Max(1, Rows.DefaultSize);
            }
        }

        Point ClampScroll(Point p)
        {
            Rectangle view = ViewRect;
            int maxX = Math.Max(0, _totalWidth - view.Width);
            int maxY = Math.Max(0, _totalHeight - view.Height);
            return new Point(Math.Max(-maxX, Math.Min(0, p.X)), Math.Max(-maxY, Math.Min(0, p.Y)));
        }

        protected override void OnResize(EventArgs e)
        {
            _layoutDirty = true;
            base.OnResize(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }

        /// <summary>The scroll offset of the scrolling cells, zero or negative like AutoScrollPosition.</summary>
        public Point ScrollPosition
        {
            get { EnsureLayout(); return _scroll; }
            set
            {
                EnsureLayout();
                Point p = ClampScroll(value);
                if (p == _scroll) return;
                CellRange old = VisibleRange;
                if (_editor != null) FinishEditing(false);
                _scroll = p;
                if (_hbarShown) _hbar.Value = Math.Min(-p.X, _hbar.Maximum);
                if (_vbarShown) _vbar.Value = Math.Min(-p.Y, _vbar.Maximum);
                base.Invalidate();
                AfterScroll?.Invoke(this, new RangeEventArgs(old, VisibleRange));
            }
        }

        CellRange VisibleRange
        {
            get
            {
                Rectangle view = ViewRect;
                return new CellRange(this, TopRow, LeftCol, RowAt(view.Bottom - 1, true), ColAt(view.Right - 1, true));
            }
        }

        /// <summary>The first scrolling row in view; setting it scrolls that row to the top.</summary>
        public int TopRow
        {
            get { EnsureLayout(); return RowAt(_fixedHeight, true); }
            set
            {
                if (value < Rows.Fixed || value >= Rows.Count) return;
                EnsureLayout();
                ScrollPosition = new Point(_scroll.X, _fixedHeight - Rows[value]._pos);
            }
        }

        /// <summary>The first scrolling column in view; setting it scrolls that column to the left.</summary>
        public int LeftCol
        {
            get { EnsureLayout(); return ColAt(_fixedWidth, true); }
            set
            {
                if (value < FixedColCount || value >= Cols.Count) return;
                EnsureLayout();
                ScrollPosition = new Point(_fixedWidth - Cols[value]._pos, _scroll.Y);
            }
        }

        /// <summary>Scrolls so that the cell is in view.</summary>
        public void ShowCell(int row, int col)
        {
            EnsureLayout();
            Rectangle view = ViewRect;
            Point p = _scroll;
            if (row >= Rows.Fixed && row < Rows.Count)
            {
                Row r = Rows[row];
                if (r._pos + r._sizeDisplay + p.Y > view.Height) p.Y = view.Height - r._pos - r._sizeDisplay;
                if (r._pos + p.Y < _fixedHeight) p.Y = _fixedHeight - r._pos;
            }
            if (col >= FixedColCount && col < Cols.Count)
            {
                Column c = Cols[col];
                if (c._pos + c._sizeDisplay + p.X > view.Width) p.X = view.Width - c._pos - c._sizeDisplay;
                if (c._pos + p.X < _fixedWidth) p.X = _fixedWidth - c._pos;
            }
            ScrollPosition = p;
        }

        /// <summary>The row at a client y, or -1; scrolling rows only when <paramref name="scrolling"/>.</summary>
        int RowAt(int y, bool scrolling)
        {
            int first = Rows.Fixed;
            if (!scrolling && y < _fixedHeight)
            {
                for (int i = 0; i < Rows.Fixed && i < Rows.Count; i++)
                    if (y >= Rows[i]._pos && y < Rows[i]._pos + Rows[i]._sizeDisplay) return i;
                return -1;
            }
            int cy = y - _scroll.Y;
            int lo = first, hi = Rows.Count - 1, found = -1;
            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                if (Rows[mid]._pos <= cy) { found = mid; lo = mid + 1; }
                else hi = mid - 1;
            }
            if (found < 0 || cy >= Rows[found]._pos + Rows[found]._sizeDisplay) return -1;
            return found;
        }

        int ColAt(int x, bool scrolling)
        {
            int fixedCount = FixedColCount;
            if (!scrolling && x < _fixedWidth)
            {
                for (int i = 0; i < fixedCount; i++)
                    if (x >= Cols[i]._pos && x < Cols[i]._pos + Cols[i]._sizeDisplay) return i;
                return -1;
            }
            int cx = x - _scroll.X;
            for (int i = fixedCount; i < Cols.Count; i++)
                if (cx >= Cols[i]._pos && cx < Cols[i]._pos + Cols[i]._sizeDisplay) return i;
            return -1;
        }

        /// <summary>The cell's rectangle in client coordinates (fixed cells do not scroll).</summary>
        public Rectangle GetCellRect(int row, int col)
        {
            EnsureLayout();
            Row r = Rows[row];
            Column c = Cols[col];
            int x = c._pos + (col >= FixedColCount ? _scroll.X : 0);
            int y = r._pos + (row >= Rows.Fixed ? _scroll.Y : 0);
            return new Rectangle(x, y, c._sizeDisplay, r._sizeDisplay);
        }

        Rectangle GetRangeRect(CellRange rg)
        {
            Rectangle a = GetCellRect(rg.TopRow, rg.LeftCol);
            Rectangle b = GetCellRect(rg.BottomRow, rg.RightCol);
            return Rectangle.FromLTRB(a.Left, a.Top, Math.Max(a.Left, b.Right), Math.Max(a.Top, b.Bottom));
        }

        public HitTestInfo HitTest()
        {
            return HitTest(PointToClient(MousePosition));
        }

        public HitTestInfo HitTest(Point pt)
        {
            return HitTest(pt.X, pt.Y);
        }

        /// <summary>Finds the cell, header or resize edge at a client point.</summary>
        public HitTestInfo HitTest(int x, int y)
        {
            EnsureLayout();
            if (!ViewRect.Contains(x, y)) return new HitTestInfo(x, y, -1, -1, HitTestTypeEnum.None);
            int r = RowAt(y, false), c = ColAt(x, false);
            if (r >= 0 && r < Rows.Fixed)
            {
                int edgeCol = c >= 0 && x >= GetCellRect(r, c).Right - 3 ? c : ColAt(x - 3, false);
                if (edgeCol >= 0 && edgeCol != c || c >= 0 && x >= GetCellRect(r, c).Right - 3)
                    return new HitTestInfo(x, y, r, edgeCol, HitTestTypeEnum.ColumnResize);
            }
            if (c >= 0 && c < Cols.Fixed)
            {
                int edgeRow = r >= 0 && y >= GetCellRect(r, c).Bottom - 3 ? r : RowAt(y - 3, false);
                if (edgeRow >= 0 && edgeRow != r || r >= 0 && y >= GetCellRect(r, c).Bottom - 3)
                    return new HitTestInfo(x, y, edgeRow, c, HitTestTypeEnum.RowResize);
            }
            if (r < 0 || c < 0) return new HitTestInfo(x, y, r, c, HitTestTypeEnum.None);
            bool fixedRow = r < Rows.Fixed, fixedCol = c < Cols.Fixed;
            // A point on a check box or on a tree's expand/collapse box still reports Cell here;
            // the real grid reports separate hit types for check boxes and the outline tree.
            HitTestTypeEnum type = fixedRow ? HitTestTypeEnum.ColumnHeader
                : fixedCol ? HitTestTypeEnum.RowHeader : HitTestTypeEnum.Cell;
            return new HitTestInfo(x, y, r, c, type);
        }
        #endregion Layout and scrolling

        #region Data, styles and ranges
        public object this[int row, int col]
        {
            get { return GetData(row, col); }
            set { SetData(row, col, value); }
        }

        public object this[int row, string colName]
        {
            get { return GetData(row, Cols.IndexOf(colName)); }
            set { SetData(row, Cols.IndexOf(colName), value); }
        }

        public object GetData(int row, int col)
        {
            return Rows[row].GetCell(Cols[col], false)?.Data;
        }

        public bool SetData(int row, int col, object value)
        {
            return SetData(row, col, value, true);
        }

        /// <summary>
        /// Stores a cell's value, converted to the cell style's DataType, else the column's, in
        /// scrolling rows when
        /// <paramref name="coerce"/> is set; false (and nothing stored) when it does not convert.
        /// </summary>
        public bool SetData(int row, int col, object value, bool coerce)
        {
            Row r = Rows[row];
            Column c = Cols[col];
            Type type = row >= Rows.Fixed ? GetCellStyle(row, col)?.DataType ?? c.DataType : null;
            if (coerce && type != null && value != null && !type.IsInstanceOfType(value))
            {
                Type t = Nullable.GetUnderlyingType(type) ?? type;
                if (value is string s && s.Length == 0 && t != typeof(string))
                {
                    value = null;
                }
                else
                {
                    try
                    {
                        value = t.IsEnum
                            ? (value is string es ? Enum.Parse(t, es, true) : Enum.ToObject(t, value))
                            : Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException
                        || ex is OverflowException || ex is ArgumentException)
                    {
                        return false;
                    }
                }
            }
            r.GetCell(c, true).Data = value;
            Invalidate();
            return true;
        }

        /// <summary>The text a cell shows: its value through the data map and format.</summary>
        public string GetDataDisplay(int row, int col)
        {
            object data = GetData(row, col);
            if (data == null)
            {
                return row == 0 && Rows.Fixed > 0 ? Cols[col].Caption ?? string.Empty : string.Empty;
            }
            if (data is bool && IsCheckCell(row, col)) return string.Empty;
            IDictionary map = Cols[col].DataMap ?? GetCellStyle(row, col)?.DataMap;
            if (map != null && map.Contains(data)) data = map[data];
            string format = GetCellStyleDisplay(row, col).Format;
            if (!string.IsNullOrEmpty(format) && data is IFormattable f) return f.ToString(format, CultureInfo.CurrentCulture);
            return data.ToString();
        }

        public CellRange GetCellRange(int row, int col)
        {
            return new CellRange(this, row, col, row, col);
        }

        public CellRange GetCellRange(int r1, int c1, int r2, int c2)
        {
            return new CellRange(this, r1, c1, r2, c2);
        }

        /// <summary>The merged range holding the cell, or the cell alone.</summary>
        public CellRange GetMergedRange(int row, int col)
        {
            if (_allowMerging == AllowMergingEnum.Custom)
            {
                CellRange? found = MergedRanges.Find(row, col);
                if (found.HasValue) return found.Value;
            }
            return GetCellRange(row, col);
        }

        /// <summary>The cell's own style, or null.</summary>
        public CellStyle GetCellStyle(int row, int col)
        {
            return Rows[row].GetCell(Cols[col], false)?.Style;
        }

        public void SetCellStyle(int row, int col, CellStyle style)
        {
            Rows[row].GetCell(Cols[col], true).Style = style;
            Invalidate();
        }

        internal bool IsFixedCell(int row, int col)
        {
            return row < Rows.Fixed || col < Cols.Fixed;
        }

        /// <summary>
        /// The style a cell is drawn with: Normal or Fixed, then the column's, row's and cell's own
        /// styles, then Highlight when selected (or SelectedColumnHeader for the header of a selected
        /// column). It carries the name of the style that decided its kind.
        /// </summary>
        public CellStyle GetCellStyleDisplay(int row, int col)
        {
            bool isFixed = IsFixedCell(row, col);
            bool highlight = !isFixed && IsHighlighted(row, col);
            bool selectedHeader = row < Rows.Fixed && col >= Cols.Fixed && ShowsHighlight
                && Selection.IsValid && Selection.ContainsCol(col);
            bool alternate = !isFixed && (row - Rows.Fixed) % 2 == 1 && Styles.Alternate.DefinedElements != StyleElementFlags.None;
            CellStyle kind = highlight ? Styles.Highlight : selectedHeader ? Styles.SelectedColumnHeader
                : isFixed ? Styles.Fixed : alternate ? Styles.Alternate : Styles.Normal;
            var style = new CellStyle(this, kind.Name, isFixed ? Styles.Fixed : Styles.Normal);
            if (alternate) Layer(style, Styles.Alternate);
            Layer(style, Cols[col].Style);
            Layer(style, Rows[row].Style);
            Layer(style, GetCellStyle(row, col));
            if (selectedHeader) Layer(style, Styles.SelectedColumnHeader);
            if (highlight) Layer(style, Styles.Highlight);
            return style;
        }

        void Layer(CellStyle target, CellStyle source)
        {
            if (source == null || source == Styles.Normal || source == Styles.Fixed) return;
            Layer(target, source._parent);
            target.MergeWith(source);
        }

        public CellImage GetCellImage(int row, int col)
        {
            return Rows[row].GetCell(Cols[col], false)?.Image;
        }

        public void SetCellImage(int row, int col, Image image)
        {
            Rows[row].GetCell(Cols[col], true).Image = image == null ? null : new CellImage(image);
            Invalidate();
        }

        public void SetCellImage(int row, string colName, Image image)
        {
            SetCellImage(row, Cols.IndexOf(colName), image);
        }

        bool IsCheckCell(int row, int col)
        {
            if (row < Rows.Fixed) return false;
            return Cols[col].DataType == typeof(bool) || GetCellCheck(row, col) != CheckEnum.None;
        }

        public CheckEnum GetCellCheck(int row, int col)
        {
            if (row >= Rows.Fixed && Cols[col].DataType == typeof(bool))
            {
                return true.Equals(GetData(row, col)) ? CheckEnum.Checked : CheckEnum.Unchecked;
            }
            return Rows[row].GetCell(Cols[col], false)?.Check ?? CheckEnum.None;
        }

        /// <summary>Sets a cell's check box; in a bool column this is the cell's value.</summary>
        public void SetCellCheck(int row, int col, CheckEnum check)
        {
            if (row >= Rows.Fixed && Cols[col].DataType == typeof(bool))
                SetData(row, col, check == CheckEnum.Checked);
            else
                Rows[row].GetCell(Cols[col], true).Check = check;
            Invalidate();
        }
        #endregion Data, styles and ranges

        #region Selection
        public int Row
        {
            get { return _row; }
            set { Select(value, Math.Max(_col, Cols.Fixed)); }
        }

        public int Col
        {
            get { return _col; }
            set { Select(Math.Max(_row, Rows.Fixed), value); }
        }

        public int RowSel => _rowSel;
        public int ColSel => _colSel;

        /// <summary>The selected range from the cursor cell to the extent; whole rows in Row mode.</summary>
        public CellRange Selection
        {
            get
            {
                // Only Row mode is handled apart; every other mode selects a free cell range in
                // this stub, whereas the real grid keeps Cell mode to a single cell and lets
                // ListBox mode pick rows that are not adjacent.
                if (_selectionMode == SelectionModeEnum.Row && _row >= 0)
                    return new CellRange(this, _row, Cols.Fixed, _rowSel, Cols.Count - 1);
                return new CellRange(this, _row, _col, _rowSel, _colSel);
            }
        }

        public void Select(int row, int col)
        {
            Select(row, col, row, col, true);
        }

        public void Select(CellRange range)
        {
            Select(range.r1, range.c1, range.r2, range.c2, true);
        }

        public void Select(int r1, int c1, int r2, int c2)
        {
            Select(r1, c1, r2, c2, true);
        }

        /// <summary>
        /// Moves the cursor to (r1, c1) and extends the selection to (r2, c2), raising
        /// BeforeSelChange (which may cancel), AfterRowColChange, AfterSelChange and SelChange.
        /// Negative indexes clear the selection.
        /// </summary>
        public void Select(int r1, int c1, int r2, int c2, bool show)
        {
            r1 = Math.Min(r1, Rows.Count - 1);
            r2 = Math.Min(r2, Rows.Count - 1);
            c1 = Math.Min(c1, Cols.Count - 1);
            c2 = Math.Min(c2, Cols.Count - 1);
            if (r1 < 0 || c1 < 0) r1 = c1 = r2 = c2 = -1;
            if (_selectionMode == SelectionModeEnum.Row) r2 = r2 < 0 ? r1 : r2;

            CellRange oldRange = Selection;
            CellRange oldCursor = GetCellRange(_row, _col);
            if (r1 == _row && c1 == _col && r2 == _rowSel && c2 == _colSel)
            {
                if (show && r2 >= 0) ShowCell(r2, c2);
                return;
            }
            var before = new RangeEventArgs(oldRange, _selectionMode == SelectionModeEnum.Row && r1 >= 0
                ? new CellRange(this, r1, Cols.Fixed, r2, Cols.Count - 1) : new CellRange(this, r1, c1, r2, c2));
            BeforeSelChange?.Invoke(this, before);
            if (before.Cancel) return;
            if (_editor != null && !FinishEditing(false)) return;

            bool cursorMoved = r1 != _row || c1 != _col;
            _row = r1;
            _col = c1;
            _rowSel = r2;
            _colSel = c2;
            if (show && r2 >= 0) ShowCell(r2, c2);
            Invalidate();
            if (cursorMoved) AfterRowColChange?.Invoke(this, new RangeEventArgs(oldCursor, GetCellRange(_row, _col)));
            AfterSelChange?.Invoke(this, new RangeEventArgs(oldRange, Selection));
            SelChange?.Invoke(this, EventArgs.Empty);
        }

        bool ShowsHighlight => _highLight == HighLightEnum.Always
            || _highLight == HighLightEnum.WithFocus && (Focused || ContainsFocus);

        bool IsHighlighted(int row, int col)
        {
            return ShowsHighlight && Selection.IsValid && Selection.Contains(row, col);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
        #endregion Selection

        #region Painting
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_updating > 0) return;
            _painting = true;
            try
            {
                PaintGrid(e);
            }
            finally
            {
                _painting = false;
            }
            base.OnPaint(e);
        }

        /// <summary>Fills the client area with the empty-area colour, before any cell is drawn.</summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Color empty = Styles.EmptyArea.BackColor;
            using (var brush = new SolidBrush(empty.A == 0 ? BackColor : empty))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }

        void PaintGrid(PaintEventArgs e)
        {
            EnsureLayout();
            Graphics g = e.Graphics;
            Rectangle view = ViewRect;
            int fixedRight = Math.Min(view.Right, _fixedWidth);
            int fixedBottom = Math.Min(view.Bottom, _fixedHeight);
            var scrollingX = Rectangle.FromLTRB(fixedRight, 0, view.Right, 0);
            var scrollingY = Rectangle.FromLTRB(0, fixedBottom, 0, view.Bottom);
            PaintArea(g, Rectangle.FromLTRB(view.Left, view.Top, fixedRight, fixedBottom), 0, Rows.Fixed, 0, FixedColCount);
            PaintArea(g, Rectangle.FromLTRB(scrollingX.Left, view.Top, scrollingX.Right, fixedBottom), 0, Rows.Fixed, FixedColCount, Cols.Count);
            PaintArea(g, Rectangle.FromLTRB(view.Left, scrollingY.Top, fixedRight, scrollingY.Bottom), Rows.Fixed, Rows.Count, 0, FixedColCount);
            PaintArea(g, Rectangle.FromLTRB(scrollingX.Left, scrollingY.Top, scrollingX.Right, scrollingY.Bottom), Rows.Fixed, Rows.Count, FixedColCount, Cols.Count);

            if (_focusRect != FocusRectEnum.None && Focused && _editor == null && _row >= Rows.Fixed && _col >= Cols.Fixed
                && _row < Rows.Count && _col < Cols.Count)
            {
                Rectangle rc = GetRangeRect(GetMergedRange(_row, _col));
                rc.Width -= 2;
                rc.Height -= 2;
                g.SetClip(Rectangle.FromLTRB(fixedRight, fixedBottom, view.Right, view.Bottom));
                ControlPaint.DrawFocusRectangle(g, rc);
                g.ResetClip();
            }
            if (_borderStyle != GridBorderStyle.None)
            {
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
        }

        void PaintArea(Graphics g, Rectangle clip, int r0, int r1, int c0, int c1)
        {
            if (clip.Width <= 0 || clip.Height <= 0 || r0 >= r1 || c0 >= c1) return;
            g.SetClip(clip);
            int start = r0;
            if (r0 >= Rows.Fixed)
            {
                int found = RowAt(Math.Max(clip.Top, _fixedHeight), true);
                if (found >= 0) start = found;
            }
            var drawnMerges = new HashSet<long>();
            for (int r = start; r < r1; r++)
            {
                Row row = Rows[r];
                if (!row.IsVisible) continue;
                Rectangle rowRect = GetCellRect(r, c0);
                if (rowRect.Top >= clip.Bottom) break;
                if (rowRect.Bottom <= clip.Top) continue;
                for (int c = c0; c < c1; c++)
                {
                    if (!Cols[c].IsVisible) continue;
                    Rectangle rc = GetCellRect(r, c);
                    if (rc.Left >= clip.Right) break;
                    CellRange merged = GetMergedRange(r, c);
                    int drawRow = r, drawCol = c;
                    if (!merged.IsSingleCell)
                    {
                        if (!drawnMerges.Add(((long)merged.TopRow << 32) | (uint)merged.LeftCol)) continue;
                        rc = GetRangeRect(merged);
                        drawRow = merged.TopRow;
                        drawCol = merged.LeftCol;
                    }
                    if (rc.Right <= clip.Left) continue;
                    DrawCell(g, drawRow, drawCol, rc);
                }
            }
            g.ResetClip();
        }

        void DrawCell(Graphics g, int row, int col, Rectangle rc)
        {
            CellStyle style = GetCellStyleDisplay(row, col);
            string text = GetDataDisplay(row, col);
            Image image = GetCellImage(row, col)?.Image;
            if (_drawMode == DrawModeEnum.OwnerDraw && OwnerDrawCell != null)
            {
                var state = g.Save();
                var e = new OwnerDrawCellEventArgs(this, g, row, col, style, rc, text, image, false);
                OwnerDrawCell(this, e);
                if (!e.Handled) DrawCellParts(g, row, col, rc, e.Style, e.Text, e.Image, DrawCellFlags.All);
                g.Restore(state);
            }
            else
            {
                DrawCellParts(g, row, col, rc, style, text, image, DrawCellFlags.All);
            }
        }

        /// <summary>Draws the background, content (tree, check box, image, text) and grid lines of a cell.</summary>
        internal void DrawCellParts(Graphics g, int row, int col, Rectangle rc, CellStyle style, string text, Image image, DrawCellFlags flags)
        {
            style = style ?? Styles.Normal;
            if ((flags & DrawCellFlags.Background) != 0 && style.BackColor.A > 0)
            {
                using (var brush = new SolidBrush(style.BackColor)) g.FillRectangle(brush, rc);
            }
            if ((flags & DrawCellFlags.Content) != 0)
            {
                DrawContent(g, row, col, rc, style, text, image);
            }
            CellBorder border = style.Border;
            if ((flags & DrawCellFlags.Border) != 0 && border.Style != BorderStyleEnum.None && border.Width > 0)
            {
                using (var brush = new SolidBrush(border.Color))
                {
                    if (border.Direction != BorderDirEnum.Horizontal)
                        g.FillRectangle(brush, rc.Right - border.Width, rc.Top, border.Width, rc.Height);
                    if (border.Direction != BorderDirEnum.Vertical)
                        g.FillRectangle(brush, rc.Left, rc.Bottom - border.Width, rc.Width, border.Width);
                }
            }
        }

        void DrawContent(Graphics g, int row, int col, Rectangle rc, CellStyle style, string text, Image image)
        {
            var m = style.Margins;
            Rectangle inner = Rectangle.FromLTRB(rc.Left + m.Left, rc.Top + m.Top, rc.Right - m.Right - 1, rc.Bottom - m.Bottom - 1);
            if (row < 0 || col < 0 || row >= Rows.Count || col >= Cols.Count) return;

            Rectangle symbol = TreeSymbolRect(row, col, rc);
            if (!symbol.IsEmpty)
            {
                inner.X = symbol.Right + 3;
                inner.Width = Math.Max(0, rc.Right - m.Right - inner.X);
                Node node = Rows[row].Node;
                // Only the expand/collapse box is drawn; no connecting tree lines are painted
                // whatever Tree.Style holds, unlike the real grid, which draws them when the tree
                // style asks for lines.
                if ((Tree.Style & TreeStyleFlags.Symbols) != 0 && node.Children > 0)
                {
                    g.FillRectangle(Brushes.White, symbol);
                    g.DrawRectangle(SystemPens.ControlDark, symbol);
                    int cy = symbol.Top + symbol.Height / 2, cx = symbol.Left + symbol.Width / 2;
                    g.DrawLine(SystemPens.ControlText, symbol.Left + 2, cy, symbol.Right - 2, cy);
                    if (node.Collapsed) g.DrawLine(SystemPens.ControlText, cx, symbol.Top + 2, cx, symbol.Bottom - 2);
                }
            }

            CheckEnum check = IsCheckCell(row, col) ? GetCellCheck(row, col) : CheckEnum.None;
            if (check != CheckEnum.None)
            {
                Image glyph = Glyphs[check == CheckEnum.Checked ? GlyphEnum.Checked : GlyphEnum.Unchecked];
                Rectangle gr = CheckGlyphRect(row, col, inner, style, glyph, text);
                g.DrawImage(glyph, gr);
                if (!string.IsNullOrEmpty(text)) inner = Rectangle.FromLTRB(gr.Right + 3, inner.Top, inner.Right, inner.Bottom);
            }

            DisplayEnum display = style.Display;
            if (image != null && display != DisplayEnum.TextOnly)
            {
                Rectangle ir = style.GetImageRectangle(Rectangle.FromLTRB(inner.Left - m.Left, rc.Top, rc.Right, rc.Bottom), image);
                g.DrawImage(image, ir);
                if (display == DisplayEnum.Stack && (int)style.ImageAlign / 3 == 0)
                    inner = Rectangle.FromLTRB(ir.Right + 3, inner.Top, inner.Right, inner.Bottom);
            }

            if (display == DisplayEnum.ImageOnly || string.IsNullOrEmpty(text) || inner.Width <= 0 || inner.Height <= 0) return;
            using (var sf = MakeStringFormat(style, GetData(row, col)))
            using (var brush = new SolidBrush(style.ForeColor))
            {
                g.DrawString(text, style.Font, brush, inner, sf);
            }
        }

        static StringFormat MakeStringFormat(CellStyle style, object data)
        {
            var sf = new StringFormat();
            int align = (int)style.TextAlign;
            int horz = align / 3, vert = align % 3;
            if (horz == 3) horz = data is string || data == null || data is bool ? 0 : IsNumber(data) ? 2 : 0;
            sf.Alignment = horz == 0 ? StringAlignment.Near : horz == 1 ? StringAlignment.Center : StringAlignment.Far;
            sf.LineAlignment = vert == 0 ? StringAlignment.Near : vert == 1 ? StringAlignment.Center : StringAlignment.Far;
            if (!style.WordWrap) sf.FormatFlags |= StringFormatFlags.NoWrap;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            return sf;
        }

        static bool IsNumber(object data)
        {
            return data is int || data is long || data is short || data is byte || data is decimal || data is double
                || data is float || data is uint || data is ulong || data is ushort || data is sbyte;
        }

        /// <summary>The expand/collapse box of a node row in the tree column, or empty.</summary>
        Rectangle TreeSymbolRect(int row, int col, Rectangle rc)
        {
            if (col != Tree.Column || row < Rows.Fixed || !Rows[row].IsNode) return Rectangle.Empty;
            int x = rc.Left + 2 + Rows[row]._level * Tree.Indent;
            return new Rectangle(x, rc.Top + (rc.Height - 9) / 2, 9, 9);
        }

        Rectangle CheckGlyphRect(int row, int col, Rectangle inner, CellStyle style, Image glyph, string text)
        {
            int horz = (int)style.TextAlign / 3;
            int x = !string.IsNullOrEmpty(text) || horz == 0 || horz == 3 ? inner.Left
                : horz == 1 ? inner.Left + (inner.Width - glyph.Width) / 2 : inner.Right - glyph.Width;
            return new Rectangle(x, inner.Top + (inner.Height - glyph.Height) / 2, glyph.Width, glyph.Height);
        }
        #endregion Painting

        #region Sizing
        public void AutoSizeCol(int col)
        {
            AutoSizeCols(0, col, Rows.Count - 1, col, 0, AutoSizeFlags.None);
        }

        /// <summary>Sets each column of the range as wide as its widest cell in the rows given, plus extra.</summary>
        public void AutoSizeCols(int r1, int c1, int r2, int c2, int extra, AutoSizeFlags flags)
        {
            EnsureLayout();
            using (Graphics g = CreateGraphics())
            {
                for (int c = Math.Max(0, c1); c <= c2 && c < Cols.Count; c++)
                {
                    int width = 0;
                    for (int r = Math.Max(0, r1); r <= r2 && r < Rows.Count; r++)
                    {
                        if (Rows[r].IsVisible) width = Math.Max(width, MeasureCell(g, r, c, 0).Width);
                    }
                    if (width > 0) Cols[c].Width = width + extra;
                }
            }
        }

        public void AutoSizeRow(int row)
        {
            AutoSizeRows(row, 0, row, Cols.Count - 1, 0, AutoSizeFlags.None);
        }

        /// <summary>Sets each row of the range as high as its highest cell in the columns given, plus extra.</summary>
        public void AutoSizeRows(int r1, int c1, int r2, int c2, int extra, AutoSizeFlags flags)
        {
            EnsureLayout();
            using (Graphics g = CreateGraphics())
            {
                for (int r = Math.Max(0, r1); r <= r2 && r < Rows.Count; r++)
                {
                    int height = 0;
                    for (int c = Math.Max(0, c1); c <= c2 && c < Cols.Count; c++)
                    {
                        if (Cols[c].IsVisible) height = Math.Max(height, MeasureCell(g, r, c, Cols[c]._sizeDisplay).Height);
                    }
                    if (height > 0) Rows[r].Height = height + extra;
                }
            }
        }

        /// <summary>The size a cell's content needs; wrapped to <paramref name="width"/> when the style wraps.</summary>
        Size MeasureCell(Graphics g, int row, int col, int width)
        {
            CellStyle style = GetCellStyleDisplay(row, col);
            string text = GetDataDisplay(row, col);
            Image image = GetCellImage(row, col)?.Image;
            if (_drawMode == DrawModeEnum.OwnerDraw && OwnerDrawCell != null)
            {
                var e = new OwnerDrawCellEventArgs(this, g, row, col, style, GetCellRect(row, col), text, image, true);
                OwnerDrawCell(this, e);
                style = e.Style ?? style;
                text = e.Text;
                image = e.Image;
            }
            var m = style.Margins;
            int extraW = m.Left + m.Right + 2, extraH = m.Top + m.Bottom + 2;
            if (image != null) extraW += image.Width + 3;
            if (IsCheckCell(row, col)) extraW += 16;
            if (col == Tree.Column && row >= Rows.Fixed && Rows[row].IsNode) extraW += 14 + Rows[row]._level * Tree.Indent;
            SizeF size = string.IsNullOrEmpty(text) ? SizeF.Empty
                : style.WordWrap && width > extraW ? g.MeasureString(text, style.Font, width - extraW) : g.MeasureString(text, style.Font);
            int h = Math.Max((int)Math.Ceiling(size.Height), image?.Height ?? 0);
            return new Size((int)Math.Ceiling(size.Width) + extraW, h + extraH);
        }
        #endregion Sizing

        #region Mouse
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused && _editor == null) Focus();
            var before = new BeforeMouseDownEventArgs(e);
            BeforeMouseDown?.Invoke(this, before);
            if (!before.Cancel && e.Button == MouseButtons.Left) GridMouseDown(e);
            base.OnMouseDown(e);
        }

        void GridMouseDown(MouseEventArgs e)
        {
            if (_editor != null && !FinishEditing(false)) return;
            HitTestInfo hit = HitTest(e.X, e.Y);
            bool shift = (ModifierKeys & Keys.Shift) != 0;
            switch (hit.Type)
            {
                case HitTestTypeEnum.ColumnResize:
                    if (AllowResizing == AllowResizingEnum.Columns || AllowResizing == AllowResizingEnum.Both)
                    {
                        var args = new RowColEventArgs(-1, hit.Column);
                        if (e.Clicks > 1)
                        {
                            BeforeAutosizeColumn?.Invoke(this, args);
                            if (!args.Cancel) AutoSizeCol(hit.Column);
                            return;
                        }
                        BeforeResizeColumn?.Invoke(this, args);
                        if (args.Cancel) return;
                        StartDrag(DragKind.ResizeColumn, hit.Column, e.X, Cols[hit.Column].WidthDisplay);
                        return;
                    }
                    break;
                case HitTestTypeEnum.RowResize:
                    if (AllowResizing == AllowResizingEnum.Rows || AllowResizing == AllowResizingEnum.Both)
                    {
                        var args = new RowColEventArgs(hit.Row, -1);
                        if (e.Clicks > 1)
                        {
                            BeforeAutosizeRow?.Invoke(this, args);
                            if (!args.Cancel) AutoSizeRow(hit.Row);
                            return;
                        }
                        BeforeResizeRow?.Invoke(this, args);
                        if (args.Cancel) return;
                        StartDrag(DragKind.ResizeRow, hit.Row, e.Y, Rows[hit.Row].HeightDisplay);
                        return;
                    }
                    break;
            }
            switch (hit.Type)
            {
                case HitTestTypeEnum.Cell:
                    Rectangle rc = GetRangeRect(GetMergedRange(hit.Row, hit.Column));
                    if (TreeSymbolRect(hit.Row, hit.Column, rc) is Rectangle sym && !sym.IsEmpty
                        && e.X < sym.Right + 2 && Rows[hit.Row].Node.Children > 0)
                    {
                        Rows[hit.Row].Node.Collapsed = !Rows[hit.Row].Node.Collapsed;
                        return;
                    }
                    if (shift && _row >= 0) Select(_row, _col, hit.Row, hit.Column, true);
                    else Select(hit.Row, hit.Column);
                    if (IsCheckCell(hit.Row, hit.Column) && OnCheckGlyph(hit, rc))
                    {
                        ToggleCheck(hit.Row, hit.Column);
                        return;
                    }
                    _drag = DragKind.Cells;
                    if (e.Clicks > 1) StartEditing(hit.Row, hit.Column);
                    break;
                case HitTestTypeEnum.ColumnHeader:
                    if (Rows.Count <= Rows.Fixed) break;
                    if (hit.Column < Cols.Fixed)
                    {
                        if (Cols.Count > Cols.Fixed)
                            Select(Rows.Fixed, Cols.Fixed, Rows.Count - 1, Cols.Count - 1, false);
                        break;
                    }
                    if (shift && _col >= 0) Select(Rows.Fixed, _col, Rows.Count - 1, hit.Column, false);
                    else Select(Rows.Fixed, hit.Column, Rows.Count - 1, hit.Column, false);
                    _drag = DragKind.Columns;
                    break;
                case HitTestTypeEnum.RowHeader:
                    if (Cols.Count <= Cols.Fixed) break;
                    if (shift && _row >= 0) Select(_row, Cols.Fixed, hit.Row, Cols.Count - 1, false);
                    else Select(hit.Row, Cols.Fixed, hit.Row, Cols.Count - 1, false);
                    _drag = DragKind.Rows;
                    break;
            }
        }

        bool OnCheckGlyph(HitTestInfo hit, Rectangle rc)
        {
            CellStyle style = GetCellStyleDisplay(hit.Row, hit.Column);
            var m = style.Margins;
            Rectangle inner = Rectangle.FromLTRB(rc.Left + m.Left, rc.Top + m.Top, rc.Right - m.Right - 1, rc.Bottom - m.Bottom - 1);
            Image glyph = Glyphs[GlyphEnum.Checked];
            Rectangle gr = CheckGlyphRect(hit.Row, hit.Column, inner, style, glyph, GetDataDisplay(hit.Row, hit.Column));
            gr.Inflate(2, 2);
            return gr.Contains(hit.X, hit.Y);
        }

        void StartDrag(DragKind kind, int index, int start, int size)
        {
            _drag = kind;
            _dragIndex = index;
            _dragStart = start;
            _dragSize = size;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A drag whose button went up elsewhere (e.g. during DoDragDrop) has ended.
            if (e.Button == MouseButtons.None) _drag = DragKind.None;
            switch (_drag)
            {
                case DragKind.ResizeColumn:
                    Cols[_dragIndex].Width = Math.Max(0, _dragSize + e.X - _dragStart);
                    break;
                case DragKind.ResizeRow:
                    Rows[_dragIndex].Height = Math.Max(0, _dragSize + e.Y - _dragStart);
                    break;
                case DragKind.Cells:
                case DragKind.Rows:
                case DragKind.Columns:
                    if (e.Button == MouseButtons.Left) ExtendSelection(e);
                    break;
                default:
                    TrackMouseCell(e);
                    break;
            }
            base.OnMouseMove(e);
        }

        void ExtendSelection(MouseEventArgs e)
        {
            Rectangle view = ViewRect;
            int x = Math.Max(Math.Min(_fixedWidth, view.Right - 1), Math.Min(e.X, view.Right - 1));
            int y = Math.Max(Math.Min(_fixedHeight, view.Bottom - 1), Math.Min(e.Y, view.Bottom - 1));
            int r = RowAt(y, true), c = ColAt(x, true);
            if (r < 0) r = Rows.Count - 1;
            if (c < 0) c = Cols.Count - 1;
            if (_drag == DragKind.Columns) Select(_row, _col, Rows.Count - 1, c, false);
            else if (_drag == DragKind.Rows) Select(_row, _col, r, Cols.Count - 1, false);
            else Select(_row, _col, r, c, false);
            if (e.X < _fixedWidth || e.X >= view.Right || e.Y < _fixedHeight || e.Y >= view.Bottom) ShowCell(r, c);
        }

        void TrackMouseCell(MouseEventArgs e)
        {
            HitTestInfo hit = HitTest(e.X, e.Y);
            bool resizeCol = hit.Type == HitTestTypeEnum.ColumnResize
                && (AllowResizing == AllowResizingEnum.Columns || AllowResizing == AllowResizingEnum.Both);
            bool resizeRow = hit.Type == HitTestTypeEnum.RowResize
                && (AllowResizing == AllowResizingEnum.Rows || AllowResizing == AllowResizingEnum.Both);
            if (resizeCol || resizeRow)
            {
                if (_cursorBeforeResize == null) _cursorBeforeResize = Cursor;
                Cursor = resizeCol ? Cursors.VSplit : Cursors.HSplit;
            }
            else if (_cursorBeforeResize != null)
            {
                Cursor = _cursorBeforeResize;
                _cursorBeforeResize = null;
            }
            int row = hit.Type == HitTestTypeEnum.None ? -1 : hit.Row;
            int col = hit.Type == HitTestTypeEnum.None ? -1 : hit.Column;
            if (row != _mouseRow || col != _mouseCol) MoveMouseCell(row, col);
        }

        void MoveMouseCell(int row, int col)
        {
            if (_mouseRow >= 0 && _mouseCol >= 0) MouseLeaveCell?.Invoke(this, new RowColEventArgs(_mouseRow, _mouseCol));
            _mouseRow = row;
            _mouseCol = col;
            if (row >= 0 && col >= 0) MouseEnterCell?.Invoke(this, new RowColEventArgs(row, col));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            DragKind drag = _drag;
            _drag = DragKind.None;
            if (drag == DragKind.ResizeColumn) AfterResizeColumn?.Invoke(this, new RowColEventArgs(-1, _dragIndex));
            if (drag == DragKind.ResizeRow) AfterResizeRow?.Invoke(this, new RowColEventArgs(_dragIndex, -1));
            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            MoveMouseCell(-1, -1);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollPosition = new Point(_scroll.X, _scroll.Y + e.Delta / 120 * 3 * Rows.DefaultSize);
        }
        #endregion Mouse

        #region Keyboard
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                case Keys.Enter:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>Arrows, page and home/end keys move the cursor (Shift extends), F2 edits, Space ticks.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || _editor != null || _row < 0 || _col < 0) return;
            bool extend = e.Shift;
            int r = extend ? _rowSel : _row, c = extend ? _colSel : _col;
            int page = Math.Max(1, (ViewRect.Height - _fixedHeight) / Math.Max(1, Rows.DefaultSize));
            switch (e.KeyCode)
            {
                case Keys.Up: r = NextVisibleRow(r, -1, 1); break;
                case Keys.Down: r = NextVisibleRow(r, 1, 1); break;
                case Keys.PageUp: r = NextVisibleRow(r, -1, page); break;
                case Keys.PageDown: r = NextVisibleRow(r, 1, page); break;
                case Keys.Left: c = NextVisibleCol(c, -1); break;
                case Keys.Right: c = NextVisibleCol(c, 1); break;
                case Keys.Home: c = NextVisibleCol(Cols.Fixed - 1, 1); if (e.Control) r = NextVisibleRow(Rows.Fixed - 1, 1, 1); break;
                case Keys.End: c = NextVisibleCol(Cols.Count, -1); if (e.Control) r = NextVisibleRow(Rows.Count, -1, 1); break;
                // Enter always moves the cursor down one row here; the real grid takes this action
                // from its KeyActionEnter setting.
                case Keys.Enter: r = NextVisibleRow(_row, 1, 1); c = _col; extend = false; break;
                case Keys.F2:
                    StartEditing(_row, _col);
                    e.Handled = true;
                    return;
                case Keys.Space:
                    if (IsCheckCell(_row, _col)) { ToggleCheck(_row, _col); e.Handled = true; }
                    return;
                default:
                    return;
            }
            e.Handled = true;
            if (extend) Select(_row, _col, r, c, true);
            else Select(r, c, r, c, true);
        }

        int NextVisibleRow(int r, int step, int count)
        {
            int result = r;
            for (int i = r + step; i >= Rows.Fixed && i < Rows.Count && count > 0; i += step)
            {
                if (Rows[i].IsVisible) { result = i; count--; }
            }
            return result < Rows.Fixed ? r : result;
        }

        int NextVisibleCol(int c, int step)
        {
            for (int i = c + step; i >= Cols.Fixed && i < Cols.Count; i += step)
                if (Cols[i].IsVisible) return i;
            return c < Cols.Fixed || c >= Cols.Count ? _col : c;
        }

        /// <summary>A typed character starts editing the cursor cell with that character.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || _editor != null || char.IsControl(e.KeyChar) || _row < 0 || _col < 0) return;
            if (IsCheckCell(_row, _col)) return;
            if (StartEditing(_row, _col))
            {
                if (_editor is TextBoxBase tb)
                {
                    tb.Text = e.KeyChar.ToString();
                    tb.SelectionStart = tb.Text.Length;
                }
                e.Handled = true;
            }
        }
        #endregion Keyboard

        #region Editing
        /// <summary>The control editing a cell now, or null.</summary>
        public Control Editor => _editor;

        bool CanEdit(int row, int col)
        {
            return AllowEditing && row >= Rows.Fixed && col >= Cols.Fixed && row < Rows.Count && col < Cols.Count
                && Rows[row].AllowEditing && Cols[col].AllowEditing;
        }

        /// <summary>
        /// Opens the cell's editor (the style's Editor, a list for a data map, else a text box),
        /// raising BeforeEdit and StartEdit (which may cancel) and SetupEditor. A check box cell is
        /// ticked or cleared instead.
        /// </summary>
        public bool StartEditing(int row, int col)
        {
            if (_editor != null && !FinishEditing(false)) return false;
            if (!CanEdit(row, col)) return false;
            if (row != _row || col != _col) Select(row, col);
            if (IsCheckCell(row, col))
            {
                ToggleCheck(row, col);
                return false;
            }
            var args = new RowColEventArgs(row, col);
            BeforeEdit?.Invoke(this, args);
            if (args.Cancel) return false;

            CellStyle style = GetCellStyleDisplay(row, col);
            IDictionary map = Cols[col].DataMap ?? style.DataMap;
            Control editor = style.Editor;
            if (editor == null)
            {
                editor = map != null ? (Control)EnsureComboBox() : EnsureTextBox();
            }
            _editor = editor;
            _editRow = row;
            _editCol = col;
            var start = new RowColEventArgs(row, col);
            StartEdit?.Invoke(this, start);
            if (start.Cancel)
            {
                _editor = null;
                return false;
            }

            object data = GetData(row, col);
            if (editor == _textBox)
            {
                _textBox.Text = data?.ToString() ?? string.Empty;
            }
            else if (editor == _comboBox)
            {
                _comboBox.Items.Clear();
                foreach (DictionaryEntry entry in map) _comboBox.Items.Add(new MapItem(entry.Key, entry.Value));
                foreach (MapItem item in _comboBox.Items)
                    if (Equals(item.Key, data)) _comboBox.SelectedItem = item;
            }
            else
            {
                PropertyInfo value = editor.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
                if (value != null && value.CanWrite && value.GetIndexParameters().Length == 0)
                {
                    try { value.SetValue(editor, data); }
                    catch (TargetInvocationException) { editor.Text = data?.ToString() ?? string.Empty; }
                }
                else editor.Text = data?.ToString() ?? string.Empty;
            }
            if (editor == _textBox || editor == _comboBox)
            {
                editor.Font = style.Font;
                editor.BackColor = style.BackColor.A == 255 ? style.BackColor : SystemColors.Window;
                editor.ForeColor = style.ForeColor;
            }
            SetupEditor?.Invoke(this, new RowColEventArgs(row, col));

            ShowCell(row, col);
            Rectangle rc = Rectangle.Intersect(GetRangeRect(GetMergedRange(row, col)), ViewRect);
            _editorParent = editor.Parent;
            if (_editorParent != this) Controls.Add(editor);
            editor.Bounds = editor == _comboBox ? new Rectangle(rc.X, rc.Y, rc.Width, editor.Height) : rc;
            editor.KeyDown += Editor_KeyDown;
            editor.Visible = true;
            editor.BringToFront();
            editor.Focus();
            if (editor == _textBox) _textBox.SelectAll();
            base.Invalidate();
            return true;
        }

        /// <summary>
        /// Closes the editor. Unless cancelled, ValidateEdit may keep it open; the value is then
        /// stored (converted to the cell's type; an unconvertible value keeps the editor open)
        /// and AfterEdit raised. True when no editor is open afterwards.
        /// </summary>
        public bool FinishEditing(bool cancel)
        {
            if (_editor == null) return true;
            if (_finishing)
            {
                if (cancel) _cancelPending = true;
                return false;
            }
            _finishing = true;
            try
            {
                int row = _editRow, col = _editCol;
                if (!cancel)
                {
                    var validate = new ValidateEditEventArgs(row, col);
                    ValidateEdit?.Invoke(this, validate);
                    if (validate.Cancel && !_cancelPending) return false;
                    cancel = _cancelPending;
                }
                if (!cancel && !SetData(row, col, EditorValue())) return false;

                Control editor = _editor;
                _editor = null;
                editor.KeyDown -= Editor_KeyDown;
                bool hadFocus = editor.ContainsFocus;
                editor.Visible = false;
                if (_editorParent != this)
                {
                    Controls.Remove(editor);
                    _editorParent?.Controls.Add(editor);
                }
                if (hadFocus) Focus();
                if (!cancel) AfterEdit?.Invoke(this, new RowColEventArgs(row, col));
                base.Invalidate();
                return true;
            }
            finally
            {
                _finishing = false;
                _cancelPending = false;
            }
        }

        object EditorValue()
        {
            if (_editor == _textBox) return _textBox.Text;
            if (_editor == _comboBox) return (_comboBox.SelectedItem as MapItem)?.Key;
            PropertyInfo value = _editor.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance);
            if (value != null && value.CanRead && value.GetIndexParameters().Length == 0) return value.GetValue(_editor);
            return _editor.Text;
        }

        /// <summary>Ticks or clears a check box cell, raising BeforeEdit (which may cancel) and AfterEdit.</summary>
        void ToggleCheck(int row, int col)
        {
            if (!CanEdit(row, col)) return;
            var args = new RowColEventArgs(row, col);
            BeforeEdit?.Invoke(this, args);
            if (args.Cancel) return;
            SetCellCheck(row, col, GetCellCheck(row, col) == CheckEnum.Checked ? CheckEnum.Unchecked : CheckEnum.Checked);
            AfterEdit?.Invoke(this, new RowColEventArgs(row, col));
        }

        void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled) return;
            int row = _editRow, col = _editCol;
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    e.Handled = FinishEditing(true);
                    break;
                case Keys.Enter:
                    e.Handled = FinishEditing(false);
                    break;
                case Keys.Tab:
                    if (FinishEditing(false)) { e.Handled = true; Select(row, NextVisibleCol(col, e.Shift ? -1 : 1)); }
                    break;
                case Keys.Up:
                case Keys.Down:
                    if (sender == _textBox && FinishEditing(false))
                    {
                        e.Handled = true;
                        Select(NextVisibleRow(row, e.KeyCode == Keys.Up ? -1 : 1, 1), col);
                    }
                    break;
            }
            if (e.Handled) e.SuppressKeyPress = true;
        }

        /// <summary>Enter, Escape and Tab close the grid's own editors rather than reaching the form.</summary>
        void Editor_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape || e.KeyCode == Keys.Tab) e.IsInputKey = true;
        }

        TextBox EnsureTextBox()
        {
            if (_textBox == null)
            {
                _textBox = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.None, Visible = false, Multiline = false };
                _textBox.LostFocus += (s, e) => { if (_editor == _textBox) FinishEditing(false); };
                _textBox.PreviewKeyDown += Editor_PreviewKeyDown;
            }
            return _textBox;
        }

        ComboBox EnsureComboBox()
        {
            if (_comboBox == null)
            {
                _comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                _comboBox.PreviewKeyDown += Editor_PreviewKeyDown;
                _comboBox.SelectionChangeCommitted += (s, e) => { if (_editor == _comboBox && !_comboBox.DroppedDown) FinishEditing(false); };
            }
            return _comboBox;
        }

        /// <summary>One entry of a data-map list: the stored key and the text shown.</summary>
        sealed class MapItem
        {
            public MapItem(object key, object text)
            {
                Key = key;
                Text = text;
            }

            public object Key { get; }
            public object Text { get; }
            public override string ToString() => Text?.ToString() ?? string.Empty;
        }
        #endregion Editing

        #region Clipboard
        /// <summary>Puts the selected cells' values on the clipboard as tab-separated text.</summary>
        public void Copy()
        {
            CellRange rg = Selection;
            if (!rg.IsValid) return;
            var sb = new StringBuilder();
            for (int r = rg.TopRow; r <= rg.BottomRow; r++)
            {
                for (int c = rg.LeftCol; c <= rg.RightCol; c++)
                {
                    if (c > rg.LeftCol) sb.Append('\t');
                    sb.Append(GetData(r, c));
                }
                sb.Append("\r\n");
            }
            Clipboard.SetText(sb.ToString());
        }

        /// <summary>Copies the selection, then clears its editable cells.</summary>
        public void Cut()
        {
            Copy();
            CellRange rg = Selection;
            if (!rg.IsValid) return;
            for (int r = rg.TopRow; r <= rg.BottomRow; r++)
                for (int c = rg.LeftCol; c <= rg.RightCol; c++)
                    if (CanEdit(r, c)) SetData(r, c, null);
        }

        /// <summary>Writes tab-separated clipboard text into the editable cells from the selection's top-left.</summary>
        public void Paste()
        {
            CellRange rg = Selection;
            if (!rg.IsValid || !Clipboard.ContainsText()) return;
            string[] lines = Clipboard.GetText().TrimEnd('\r', '\n').Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length && rg.TopRow + i < Rows.Count; i++)
            {
                string[] values = lines[i].Split('\t');
                for (int j = 0; j < values.Length && rg.LeftCol + j < Cols.Count; j++)
                {
                    if (CanEdit(rg.TopRow + i, rg.LeftCol + j)) SetData(rg.TopRow + i, rg.LeftCol + j, values[j]);
                }
            }
        }
        #endregion Clipboard
    }
}
