using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using CellTextAlign = Galtetro.Model.CellTextAlign;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The program's grid: a C1FlexGrid that also speaks in body coordinates, where body row 0 and
    /// body column 0 are the first cells after the fixed rows and columns. Cells are owner drawn,
    /// so BodyOwnerDrawCell can give body cells their text and look.
    /// </summary>
    public class C1FlexGridEx : C1FlexGrid
    {
        public C1FlexGridEx()
        {
            DrawMode = DrawModeEnum.OwnerDraw;
            OwnerDrawCell += RaiseBodyOwnerDrawCell;
            SelChange += (s, e) => BodySelectionChanged?.Invoke(this, e);
            BeforeEdit += (s, e) => RaiseBody(BodyBeforeEdit, e, (r, c) => new RowColEventArgs(r, c));
            StartEdit += (s, e) => RaiseBody(BodyStartEdit, e, (r, c) => new RowColEventArgs(r, c));
            SetupEditor += (s, e) => RaiseBody(BodySetupEditor, e, (r, c) => new RowColEventArgs(r, c));
            ValidateEdit += (s, e) => RaiseBody(BodyValidateEdit, e, (r, c) => new ValidateEditEventArgs(r, c));
            AfterEdit += (s, e) => RaiseBody(BodyAfterEdit, e, (r, c) => new RowColEventArgs(r, c));
            AfterRowColChange += (s, e) => BodyAfterRowColChange?.Invoke(this, new RangeEventArgs(ToBodyRange(e.OldRange), ToBodyRange(e.NewRange)));
            AfterScroll += (s, e) => BodyAfterScroll?.Invoke(this, new RangeEventArgs(ToBodyRange(e.OldRange), ToBodyRange(e.NewRange)));
            BeforeResizeColumn += (s, e) => _resizeColumnArgs = e;
            BeforeResizeRow += (s, e) => _resizeRowArgs = e;
            FilterManager = new FilterManager(this);
        }

        RowColEventArgs _resizeColumnArgs, _resizeRowArgs;

        /// <summary>
        /// The filters of the grid's rows and the menu items that set them.
        /// </summary>
        public FilterManager FilterManager { get; }

        /// <summary>
        /// A body cell is about to be drawn; Row and Col of the arguments are body indexes.
        /// </summary>
        public event EventHandler<OwnerDrawCellEventArgs> BodyOwnerDrawCell;

        /// <summary>
        /// The selection has changed.
        /// </summary>
        public event EventHandler BodySelectionChanged;

        /// <summary>
        /// A body cell is about to be edited; Row and Col are body indexes, Cancel stops the edit.
        /// </summary>
        public event EventHandler<RowColEventArgs> BodyBeforeEdit;

        /// <summary>
        /// The edit events of body cells, in body indexes; Cancel goes back to the grid's event.
        /// </summary>
        public event EventHandler<RowColEventArgs> BodyStartEdit;
        public event EventHandler<RowColEventArgs> BodySetupEditor;
        public event EventHandler<ValidateEditEventArgs> BodyValidateEdit;
        public event EventHandler<RowColEventArgs> BodyAfterEdit;

        /// <summary>
        /// The cursor moved, or the grid scrolled; the ranges are in body indexes.
        /// </summary>
        public event EventHandler<RangeEventArgs> BodyAfterRowColChange;
        public event EventHandler<RangeEventArgs> BodyAfterScroll;

        /// <summary>
        /// The background is being painted, before any cell; what is drawn here shows where no
        /// cell covers it.
        /// </summary>
        public event PaintEventHandler PaintBackground;

        /// <summary>
        /// The number of rows after the fixed ones; setting it adds or removes rows at the end.
        /// </summary>
        public int BodyRowsCount
        {
            get { return Rows.Count - Rows.Fixed; }
            set { Rows.Count = Rows.Fixed + Math.Max(0, value); }
        }

        /// <summary>
        /// The body row of the cursor, or -1 when the cursor is not in the body.
        /// </summary>
        public int BodyRow
        {
            get { return Row < Rows.Fixed ? -1 : Row - Rows.Fixed; }
        }

        /// <summary>
        /// The number of columns after the fixed ones; setting it adds or removes columns at the end.
        /// </summary>
        public int BodyColsCount
        {
            get { return Cols.Count - Cols.Fixed; }
            set { Cols.Count = Cols.Fixed + Math.Max(0, value); }
        }

        /// <summary>
        /// The body column of the cursor, or -1 when the cursor is not in the body.
        /// </summary>
        public int BodyCol
        {
            get { return Col < Cols.Fixed ? -1 : Col - Cols.Fixed; }
        }

        /// <summary>
        /// The body row at the other end of the selection from the cursor.
        /// </summary>
        public int BodyRowSel
        {
            get { return RowSel < Rows.Fixed ? -1 : RowSel - Rows.Fixed; }
        }

        /// <summary>
        /// The body column at the other end of the selection from the cursor.
        /// </summary>
        public int BodyColSel
        {
            get { return ColSel < Cols.Fixed ? -1 : ColSel - Cols.Fixed; }
        }

        /// <summary>
        /// The last body row of the selection.
        /// </summary>
        public int BodyBottomRow
        {
            get { return Selection.BottomRow - Rows.Fixed; }
        }

        /// <summary>
        /// The selection in body indexes.
        /// </summary>
        public CellRange BodySelection
        {
            get { return ToBodyRange(Selection); }
        }

        /// <summary>
        /// True when the selection holds every body row.
        /// </summary>
        public bool IsEntireColumnSelected
        {
            get { return BodyRowsCount > 0 && BodySelection.TopRow <= 0 && BodySelection.BottomRow == BodyRowsCount - 1; }
        }

        /// <summary>
        /// True when the selection holds every body column.
        /// </summary>
        public bool IsEntireRowSelected
        {
            get { return BodyColsCount > 0 && BodySelection.LeftCol <= 0 && BodySelection.RightCol == BodyColsCount - 1; }
        }

        /// <summary>
        /// Whether the selection is some cells, whole columns, whole rows or the whole table.
        /// </summary>
        public SelectionType SelectionType
        {
            get
            {
                if (IsEntireColumnSelected)
                    return IsEntireRowSelected ? SelectionType.CellRangeEntireTable : SelectionType.CellRangeEntireColumn;
                return IsEntireRowSelected ? SelectionType.CellRangeEntireRow : SelectionType.CellRange;
            }
        }

        /// <summary>
        /// True while the user drags a column's edge to resize it.
        /// </summary>
        public bool IsResizingColumn
        {
            get { return IsDragging(_resizeColumnArgs); }
        }

        /// <summary>
        /// True while the user drags a row's edge to resize it.
        /// </summary>
        public bool IsResizingRow
        {
            get { return IsDragging(_resizeRowArgs); }
        }

        bool IsDragging(RowColEventArgs resize)
        {
            return resize != null && !resize.Cancel && MouseButtons == MouseButtons.Left;
        }

        /// <summary>
        /// The grid range given in body indexes.
        /// </summary>
        public CellRange ToBodyRange(CellRange range)
        {
            return GetCellRange(range.r1 - Rows.Fixed, range.c1 - Cols.Fixed, range.r2 - Rows.Fixed, range.c2 - Cols.Fixed);
        }

        /// <summary>
        /// True when the grid cell is not a body cell: it is fixed or lies outside the grid.
        /// </summary>
        public bool IsIndexOutOfRange(int row, int col)
        {
            return row < Rows.Fixed || row >= Rows.Count || col < Cols.Fixed || col >= Cols.Count;
        }

        public Row BodyGetRow(int row)
        {
            return Rows[row + Rows.Fixed];
        }

        public Column BodyGetCol(int col)
        {
            return Cols[col + Cols.Fixed];
        }

        public CellRange BodyGetCell(int row, int col)
        {
            return GetCellRange(row + Rows.Fixed, col + Cols.Fixed);
        }

        public object BodyGetData(int row, int col)
        {
            return GetData(row + Rows.Fixed, col + Cols.Fixed);
        }

        public void BodySetData(int row, int col, object value)
        {
            SetData(row + Rows.Fixed, col + Cols.Fixed, value);
        }

        public void BodyAddMergedRange(int r1, int c1, int r2, int c2)
        {
            MergedRanges.Add(r1 + Rows.Fixed, c1 + Cols.Fixed, r2 + Rows.Fixed, c2 + Cols.Fixed);
        }

        /// <summary>
        /// Inserts <paramref name="count"/> empty rows before the body row given.
        /// </summary>
        public void QuickInsertRows(int row, int count)
        {
            Rows.InsertRange(row + Rows.Fixed, count);
        }

        public void BodySelect(int r1, int c1, int r2, int c2)
        {
            Select(r1 + Rows.Fixed, c1 + Cols.Fixed, r2 + Rows.Fixed, c2 + Cols.Fixed);
        }

        /// <summary>
        /// Selects the cell when it lies in the grid and does nothing otherwise.
        /// </summary>
        public void SafeSelect(int row, int col, bool show)
        {
            if (row >= 0 && row < Rows.Count && col >= 0 && col < Cols.Count)
            {
                Select(row, col, row, col, show);
            }
        }

        /// <summary>
        /// The cell's rectangle, cut horizontally (<paramref name="clipHorizontal"/>) and vertically
        /// (<paramref name="clipVertical"/>) to the part of the client area where the cell can show:
        /// scrolling cells end at the fixed rows and columns.
        /// </summary>
        public Rectangle GetCellRectCliped(int row, int col, bool clipHorizontal, bool clipVertical)
        {
            Rectangle rc = GetCellRect(row, col);
            Rectangle area = ClientRectangle;
            if (clipHorizontal)
            {
                int left = col >= Cols.Fixed + Cols.Frozen ? FixedExtent(Cols.Fixed + Cols.Frozen, i => Cols[i].WidthDisplay) : area.Left;
                rc = Rectangle.FromLTRB(Math.Max(rc.Left, left), rc.Top, Math.Max(Math.Max(rc.Left, left), Math.Min(rc.Right, area.Right)), rc.Bottom);
            }
            if (clipVertical)
            {
                int top = row >= Rows.Fixed ? FixedExtent(Rows.Fixed, i => Rows[i].HeightDisplay) : area.Top;
                rc = Rectangle.FromLTRB(rc.Left, Math.Max(rc.Top, top), rc.Right, Math.Max(Math.Max(rc.Top, top), Math.Min(rc.Bottom, area.Bottom)));
            }
            return rc;
        }

        /// <summary>
        /// The cell's rectangle in client coordinates, also where it lies outside the client area.
        /// </summary>
        public Rectangle GetCellRectUnclipped(int row, int col)
        {
            return GetCellRect(row, col);
        }

        /// <summary>
        /// The rectangle from the top-left cell to the bottom-right cell, in client coordinates
        /// and not cut to the client area.
        /// </summary>
        public Rectangle GetCellRangeRectUnclipped(int r1, int c1, int r2, int c2)
        {
            Rectangle a = GetCellRect(Math.Min(r1, r2), Math.Min(c1, c2));
            Rectangle b = GetCellRect(Math.Max(r1, r2), Math.Max(c1, c2));
            return Rectangle.FromLTRB(a.Left, a.Top, Math.Max(a.Left, b.Right), Math.Max(a.Top, b.Bottom));
        }

        /// <summary>
        /// The whole column, header rows included, not cut to the client area.
        /// </summary>
        public Rectangle GetColumnRectUnclipped(int col)
        {
            return GetCellRangeRectUnclipped(0, col, Rows.Count - 1, col);
        }

        /// <summary>
        /// The width of all columns, which is the width the grid needs to show them without
        /// scrolling.
        /// </summary>
        public int GetGridWidth()
        {
            return FixedExtent(Cols.Count, i => Cols[i].WidthDisplay);
        }

        /// <summary>
        /// Places the grid at <paramref name="left"/> in an area of the size given. With
        /// <paramref name="fitWidth"/> it is no wider than its columns; with
        /// <paramref name="fillHeight"/> it takes the area's whole height, otherwise no more than
        /// its rows need, so what comes below follows the last row.
        /// </summary>
        public void AdjustPosition(Size area, int left, bool fitWidth, bool fillHeight)
        {
            int border = BorderStyle == C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None ? 0 : 2;
            int width = GetGridWidth() + border;
            int height = FixedExtent(Rows.Count, i => Rows[i].HeightDisplay) + border;
            // A scroll bar takes room from the other direction when the cells do not fit.
            bool vbar = height > area.Height;
            bool hbar = width + (vbar ? SystemInformation.VerticalScrollBarWidth : 0) > area.Width;
            width += vbar ? SystemInformation.VerticalScrollBarWidth : 0;
            height += hbar ? SystemInformation.HorizontalScrollBarHeight : 0;
            Bounds = new Rectangle(left, Top, fitWidth ? Math.Min(width, area.Width) : area.Width,
                fillHeight ? area.Height : Math.Min(height, area.Height));
        }

        /// <summary>
        /// The grid's text alignment for a cell alignment of the model.
        /// </summary>
        public static TextAlignEnum ToTextAlign(CellTextAlign align)
        {
            switch (align)
            {
                case CellTextAlign.TopLeft:
                case CellTextAlign.Top: return TextAlignEnum.LeftTop;
                case CellTextAlign.TopCenter: return TextAlignEnum.CenterTop;
                case CellTextAlign.TopRight: return TextAlignEnum.RightTop;
                case CellTextAlign.MiddleCenter:
                case CellTextAlign.Center: return TextAlignEnum.CenterCenter;
                case CellTextAlign.MiddleRight:
                case CellTextAlign.Right: return TextAlignEnum.RightCenter;
                case CellTextAlign.BottomLeft: return TextAlignEnum.LeftBottom;
                case CellTextAlign.BottomCenter: return TextAlignEnum.CenterBottom;
                case CellTextAlign.BottomRight: return TextAlignEnum.RightBottom;
                default: return TextAlignEnum.LeftCenter;
            }
        }

        /// <summary>
        /// The grid's image alignment for a cell alignment of the model.
        /// </summary>
        public static ImageAlignEnum ToImageAlign(CellTextAlign align)
        {
            // The two enumerations name the same nine places in the same order.
            return (ImageAlignEnum)(int)ToTextAlign(align);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            PaintBackground?.Invoke(this, e);
        }

        static int FixedExtent(int count, Func<int, int> size)
        {
            int extent = 0;
            for (int i = 0; i < count; i++)
            {
                extent += size(i);
            }
            return extent;
        }

        void RaiseBody<T>(EventHandler<T> handler, T e, Func<int, int, T> create) where T : RowColEventArgs
        {
            if (handler == null || e.Row < Rows.Fixed || e.Col < Cols.Fixed)
            {
                return;
            }
            T body = create(e.Row - Rows.Fixed, e.Col - Cols.Fixed);
            handler(this, body);
            e.Cancel = body.Cancel;
        }

        void RaiseBodyOwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            if (BodyOwnerDrawCell == null || e.Row < Rows.Fixed || e.Col < Cols.Fixed)
            {
                return;
            }
            var body = new OwnerDrawCellEventArgs(e, e.Row - Rows.Fixed, e.Col - Cols.Fixed);
            BodyOwnerDrawCell(this, body);
            e.Style = body.Style;
            e.Text = body.Text;
            e.Image = body.Image;
            e.Handled = body.Handled;
        }
    }
}
