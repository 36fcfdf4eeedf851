using System.Drawing;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ribbon colour picker: a picked colour runs Clicked with it.
    /// </summary>
    public class AppCommandColorPicker : AppCommand
    {
        public virtual Image Icon
        {
            get { return null; }
        }

        protected virtual void Clicked(Color color)
        {
        }

        protected override RibbonItem CreateRibbonItem()
        {
            var picker = new RibbonColorPicker { SmallImage = Icon };
            picker.SelectedColorChanged += (s, e) => Pick(picker.Color);
            return picker;
        }

        /// <summary>
        /// Runs the command as picking the colour in its ribbon picker does.
        /// </summary>
        public void Pick(Color color)
        {
            Clicked(color);
        }
    }
}
