using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// How a theme changes the pictures of tool bars and menus.
    /// </summary>
    public abstract class ImageStrategy
    {
        public abstract Image ProcessImage(Image image);
    }
}
