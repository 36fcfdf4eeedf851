// Stands in for ComponentOne's C1.Win.C1Tile.TextElement: draws the tile's text.
using System.Drawing;

namespace C1.Win.C1Tile
{
    public class TextElement : BaseElement
    {
        /// <summary>Where the text sits within the element's box.</summary>
        public ContentAlignment AlignmentOfContents { get; set; } = ContentAlignment.MiddleCenter;

        public bool SingleLine { get; set; } = true;
        public TextTrimming TextTrimming { get; set; }

        internal override void Draw(Graphics g, Tile tile, Rectangle bounds, Font font, Color foreColor)
        {
            if (string.IsNullOrEmpty(tile.Text))
                return;
            using (var format = new StringFormat())
            using (var brush = new SolidBrush(foreColor))
            {
                int a = (int)AlignmentOfContents;
                // ContentAlignment packs rows of three bits: left, centre, right for top, middle, bottom.
                format.Alignment = (a & 0x222) != 0 ? StringAlignment.Center : (a & 0x444) != 0 ? StringAlignment.Far : StringAlignment.Near;
                format.LineAlignment = (a & 0x070) != 0 ? StringAlignment.Center : (a & 0x700) != 0 ? StringAlignment.Far : StringAlignment.Near;
                format.Trimming = TextTrimming == TextTrimming.EllipsisCharacter ? StringTrimming.EllipsisCharacter : TextTrimming == TextTrimming.Character ? StringTrimming.Character : StringTrimming.None;
                if (SingleLine)
                    format.FormatFlags |= StringFormatFlags.NoWrap;
                g.DrawString(tile.Text, font, brush, Place(bounds), format);
            }
        }
    }
}
