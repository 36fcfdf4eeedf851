using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Chooses the columns the ticket's navigation tree is built from.
    /// </summary>
    public class AppCommandTicketNav : AppCommandButton
    {
        public override string Text
        {
            get { return "导航树设置"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.TicketNav; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.SetNavColumns();
        }
    }
}
