using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Moves the selected columns of the table one place to the right.
    /// </summary>
    public class AppCommandMoveRightColumn : AppCommandButton
    {
        public override string Text
        {
            get { return "右移"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.ColumnRight; }
        }

        protected override void Clicked()
        {
            Program.MainForm.MoveRightColumn();
        }
    }
}
