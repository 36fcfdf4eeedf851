using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Row height of the title or foot being edited.
    /// </summary>
    public class AppCommandTitleDecreaseRowHeight : AppCommandButton
    {
        public override string Text
        {
            get { return "减少行高"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.DecreaseRowHeight; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TitleDecreaseRowHeight();
        }
    }
}
