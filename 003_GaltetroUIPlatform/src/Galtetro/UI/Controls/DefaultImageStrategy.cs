using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Shows pictures as they are; other strategies change them for the theme.
    /// </summary>
    public class DefaultImageStrategy
    {
        public virtual Image ProcessImage(Image image)
        {
            return image;
        }
    }
}
