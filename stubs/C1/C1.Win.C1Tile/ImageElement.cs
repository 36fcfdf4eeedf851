// Stands in for ComponentOne's C1.Win.C1Tile.ImageElement: draws one of the tile's images.
using System.Drawing;

namespace C1.Win.C1Tile
{
    public class ImageElement : BaseElement
    {
        public ImageSelector ImageSelector { get; set; }

        /// <summary>The image is scaled down, keeping its shape, to fit the element's box.</summary>
        internal override void Draw(Graphics g, Tile tile, Rectangle bounds, Font font, Color foreColor)
        {
            Image image = tile.Image1;
            if (image == null || image.Width == 0 || image.Height == 0)
                return;
            Rectangle r = Place(bounds);
            float scale = System.Math.Min(1f, System.Math.Min((float)r.Width / image.Width, (float)r.Height / image.Height));
            int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
            g.DrawImage(image, r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
        }
    }
}
