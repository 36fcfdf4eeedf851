using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Moves the current row of the ticket one place up.
    /// </summary>
    public class AppCommandMoveUpTicketRow : AppCommandButton
    {
        public override string Text
        {
            get { return "上移"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.MoveUp; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.MoveUpRow();
        }
    }
}
