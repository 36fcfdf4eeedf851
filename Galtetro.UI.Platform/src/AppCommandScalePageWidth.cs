using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Fits the printed table to the page width: the preview keeps its horizontal zoom at most 100%.
    /// </summary>
    public class AppCommandScalePageWidth : AppCommandToggleButton
    {
        public override string Text
        {
            get { return "适应页宽"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.PageView; }
        }

        public bool IsChecked
        {
            get { return IsPressed; }
        }

        protected override void Pressed()
        {
            Program.MainForm.Preview.WidthLock = true;
        }

        protected override void Unpressed()
        {
            Program.MainForm.Preview.WidthLock = false;
        }
    }
}
