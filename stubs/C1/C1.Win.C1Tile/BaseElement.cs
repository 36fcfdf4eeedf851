// Stands in for ComponentOne's C1.Win.C1Tile.BaseElement: a part of a tile template, drawn in a
// box of a fixed size aligned within the tile.
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Tile
{
    public abstract class BaseElement
    {
        public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter;
        public int FixedWidth { get; set; }
        public int FixedHeight { get; set; }
        public Padding Margin { get; set; }

        /// <summary>The element's box in the tile: its fixed size (or the tile's) at its alignment.</summary>
        internal Rectangle Place(Rectangle tile)
        {
            tile = new Rectangle(tile.X + Margin.Left, tile.Y + Margin.Top, tile.Width - Margin.Horizontal, tile.Height - Margin.Vertical);
            int w = FixedWidth > 0 ? FixedWidth : tile.Width;
            int h = FixedHeight > 0 ? FixedHeight : tile.Height;
            return new Rectangle(Align(tile.X, tile.Width, w, Alignment, ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter, ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight),
                Align(tile.Y, tile.Height, h, Alignment, ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter | ContentAlignment.MiddleRight, ContentAlignment.BottomLeft | ContentAlignment.BottomCenter | ContentAlignment.BottomRight), w, h);
        }

        private static int Align(int start, int room, int size, ContentAlignment a, ContentAlignment centre, ContentAlignment end)
        {
            if ((a & centre) != 0)
                return start + (room - size) / 2;
            if ((a & end) != 0)
                return start + room - size;
            return start;
        }

        internal abstract void Draw(Graphics g, Tile tile, Rectangle bounds, Font font, Color foreColor);
    }
}
