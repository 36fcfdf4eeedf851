using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Shows or hides the information panel beside the table.
    /// </summary>
    public class AppCommandInformation : AppCommandToggleButton
    {
        public override string Text
        {
            get { return "信息"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.Infomation; }
        }

        /// <summary>
        /// Releases the button and hides the panel, as when an editor takes the place beside the
        /// table.
        /// </summary>
        public void HideInformation()
        {
            if (IsPressed)
                Toggle(false);
        }

        protected override void Pressed()
        {
            Program.MainForm.ShowInformation();
        }

        protected override void Unpressed()
        {
            Program.MainForm.HideInformation();
        }
    }
}
