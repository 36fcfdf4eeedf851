using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Moves the current row of the ticket one place down.
    /// </summary>
    public class AppCommandMoveDownTicketRow : AppCommandButton
    {
        public override string Text
        {
            get { return "下移"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.MoveDown; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.MoveDownRow();
        }
    }
}
