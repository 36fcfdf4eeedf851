using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Keeps each row with the user who created it; the table editor shows the table's setting.
    /// </summary>
    public class AppCommandRowOwnerLoad : AppCommandToggleButton
    {
        public override string Text
        {
            get { return "行归属"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.RowOwnerLoad; }
        }

        protected override void Pressed()
        {
            Program.MainForm.SetRowOwnerLoad(true);
        }

        protected override void Unpressed()
        {
            Program.MainForm.SetRowOwnerLoad(false);
        }
    }
}
