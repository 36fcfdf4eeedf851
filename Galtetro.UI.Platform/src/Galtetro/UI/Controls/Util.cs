using System;
using System.Drawing;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Small helpers for colours and pictures.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The colour made darker by the fraction given: 0.1 takes a tenth off each component.
        /// </summary>
        public static Color DarkenColor(this Color color, double amount)
        {
            Func<int, int> darken = v => (int)Math.Round(v * (1 - amount));
            return Color.FromArgb(color.A, darken(color.R), darken(color.G), darken(color.B));
        }

        /// <summary>
        /// True when the two colours have the same red, green and blue, whatever their alpha.
        /// </summary>
        public static bool RgbEquals(Color a, Color b)
        {
            return a.R == b.R && a.G == b.G && a.B == b.B;
        }

        /// <summary>
        /// The picture drawn into a square of the size given.
        /// </summary>
        public static Image StandardImage(Image image, int size)
        {
            var result = new Bitmap(size, size);
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, size, size);
            }
            return result;
        }

        /// <summary>
        /// The user's head picture in a square of the size given, cut to a circle when
        /// <paramref name="round"/>. Users have no pictures here, so the picture is blank.
        /// </summary>
        public static Image GetHeadPic(User user, int size, bool round)
        {
            return new Bitmap(size, size);
        }
    }
}
