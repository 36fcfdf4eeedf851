using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Moves the selected columns of the table one place to the left.
    /// </summary>
    public class AppCommandMoveLeftColumn : AppCommandButton
    {
        public override string Text
        {
            get { return "左移"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.ColumnLeft; }
        }

        protected override void Clicked()
        {
            Program.MainForm.MoveLeftColumn();
        }
    }
}
