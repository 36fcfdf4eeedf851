using System;
using System.Drawing;
using C1.Win.C1FlexGrid;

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
        }

        /// <summary>
        /// A body cell is about to be drawn; Row and Col of the arguments are body indexes.
        /// </summary>
        public event EventHandler<OwnerDrawCellEventArgs> BodyOwnerDrawCell;

        /// <summary>
        /// The selection has changed.
        /// </summary>
        public event EventHandler BodySelectionChanged;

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

        public Row BodyGetRow(int row)
        {
            return Rows[row + Rows.Fixed];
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

        static int FixedExtent(int count, Func<int, int> size)
        {
            int extent = 0;
            for (int i = 0; i < count; i++)
            {
                extent += size(i);
            }
            return extent;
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
