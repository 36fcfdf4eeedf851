using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Row height of the title or foot being edited.
    /// </summary>
    public class AppCommandTitleUnifyRowHeight : AppCommandButton
    {
        public override string Text
        {
            get { return "统一行高"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.UnifyRowHeight; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TitleUnifyRowHeight();
        }
    }
}
