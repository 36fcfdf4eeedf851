using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Turns a picture white, keeping its transparency, for icons on dark backgrounds.
    /// </summary>
    public class WhiteImageStrategy : DefaultImageStrategy
    {
        public override Image ProcessImage(Image image)
        {
            var source = new Bitmap(image);
            var result = new Bitmap(source.Width, source.Height);
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    result.SetPixel(x, y, Color.FromArgb(source.GetPixel(x, y).A, Color.White));
                }
            }
            source.Dispose();
            return result;
        }
    }
}
