// Stands in for ComponentOne's C1.Win.C1FlexGrid.OwnerDrawCellEventArgs: one cell about to be
// drawn; the handler may change Style, Text and Image, draw parts with DrawCell, and set Handled
// when it has drawn the cell itself.
using System;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public class OwnerDrawCellEventArgs : EventArgs
    {
        readonly C1FlexGridBase _grid;
        readonly int _drawRow, _drawCol;

        internal OwnerDrawCellEventArgs(C1FlexGridBase grid, Graphics graphics, int row, int col,
            CellStyle style, Rectangle bounds, string text, Image image, bool measuring)
        {
            _grid = grid;
            Graphics = graphics;
            Row = row;
            Col = col;
            Style = style;
            Bounds = bounds;
            Text = text;
            Image = image;
            Measuring = measuring;
            _drawRow = row;
            _drawCol = col;
        }

        /// <summary>
        /// The same cell under other indexes (such as a body's); DrawCell still draws the cell
        /// <paramref name="cell"/> names.
        /// </summary>
        public OwnerDrawCellEventArgs(OwnerDrawCellEventArgs cell, int row, int col)
            : this(cell._grid, cell.Graphics, row, col, cell.Style, cell.Bounds, cell.Text, cell.Image, cell.Measuring)
        {
            _drawRow = cell._drawRow;
            _drawCol = cell._drawCol;
        }

        public Graphics Graphics { get; }
        public int Row { get; }
        public int Col { get; }
        public Rectangle Bounds { get; }
        public CellStyle Style { get; set; }
        public string Text { get; set; }
        public Image Image { get; set; }
        public bool Handled { get; set; }

        /// <summary>True when the grid only measures the cell (AutoSize) and nothing is painted.</summary>
        public bool Measuring { get; }

        public void DrawCell(DrawCellFlags flags)
        {
            if (!Measuring)
            {
                _grid.DrawCellParts(Graphics, _drawRow, _drawCol, Bounds, Style, Text, Image, flags);
            }
        }
    }
}
