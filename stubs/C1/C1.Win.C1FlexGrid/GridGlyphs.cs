// Stands in for ComponentOne's C1.Win.C1FlexGrid.GridGlyphs: the images the grid draws for check
// boxes (C1FlexGrid.Glyphs); each can be replaced.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class GridGlyphs
    {
        readonly Dictionary<GlyphEnum, Image> _images = new Dictionary<GlyphEnum, Image>();

        public Image this[GlyphEnum glyph]
        {
            get
            {
                Image img;
                if (!_images.TryGetValue(glyph, out img))
                {
                    img = new Bitmap(13, 13);
                    using (Graphics g = Graphics.FromImage(img))
                    {
                        // Every glyph but Checked is drawn as an empty check box in this stub,
                        // while the library has its own image for each glyph.
                        ControlPaint.DrawCheckBox(g, 0, 0, 13, 13,
                            glyph == GlyphEnum.Checked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
                    }
                    _images[glyph] = img;
                }
                return img;
            }
            set { _images[glyph] = value; }
        }
    }
}
