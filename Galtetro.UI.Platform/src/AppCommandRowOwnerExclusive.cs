using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Lets each user edit only the rows he created; the table editor shows the table's setting.
    /// </summary>
    public class AppCommandRowOwnerExclusive : AppCommandToggleButton
    {
        public override string Text
        {
            get { return "行独占"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.RowOwnerExclusive; }
        }

        protected override void Pressed()
        {
            Program.MainForm.SetRowOwnerExclusive(true);
        }

        protected override void Unpressed()
        {
            Program.MainForm.SetRowOwnerExclusive(false);
        }
    }
}
