using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Row height of the title or foot being edited.
    /// </summary>
    public class AppCommandTitleIncreaseRowHeight : AppCommandButton
    {
        public override string Text
        {
            get { return "增加行高"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.IncreaseRowHeight; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TitleIncreaseRowHeight();
        }
    }
}
