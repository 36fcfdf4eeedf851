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
                _grid.DrawCellParts(Graphics, Row, Col, Bounds, Style, Text, Image, flags);
            }
        }

        public void DrawCell()
        {
            DrawCell(DrawCellFlags.All);
        }
    }
}
