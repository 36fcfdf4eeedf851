using System.Drawing;
using System.Runtime.CompilerServices;
using C1.Win.C1Command;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Gives a command a picture changed for the theme while keeping the picture it had first, so
    /// each theme starts from the original.
    /// </summary>
    public class C1CommandAdapter
    {
        private static readonly ConditionalWeakTable<C1Command, Image> OriginImages = new ConditionalWeakTable<C1Command, Image>();

        private readonly C1Command _command;

        public C1CommandAdapter(C1Command command)
        {
            _command = command;
        }

        /// <summary>
        /// The picture the command had before any theme changed it.
        /// </summary>
        public Image GetOrignImage()
        {
            return OriginImages.GetValue(_command, c => c.Image);
        }

        /// <summary>
        /// The original picture once a theme has changed it; null before.
        /// </summary>
        public Image GetImage()
        {
            Image image;
            return OriginImages.TryGetValue(_command, out image) ? image : null;
        }

        public void SetImage(Image image)
        {
            GetOrignImage();
            _command.Image = image;
        }
    }
}
