using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Shows pictures as they are; other strategies change them for the theme.
    /// </summary>
    public class DefaultImageStrategy : ImageStrategy
    {
        public override Image ProcessImage(Image image)
        {
            return image;
        }
    }
}
