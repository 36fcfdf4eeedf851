using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Fits the printed table to the page height: the preview keeps its vertical zoom at most 100%.
    /// </summary>
    public class AppCommandScalePageHeight : AppCommandToggleButton
    {
        public override string Text
        {
            get { return "适应页高"; }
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
            Program.MainForm.Preview.HeightLock = true;
        }

        protected override void Unpressed()
        {
            Program.MainForm.Preview.HeightLock = false;
        }
    }
}
