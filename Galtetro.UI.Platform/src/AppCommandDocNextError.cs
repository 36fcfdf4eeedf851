using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Selects the document error after the caret, as the last document check found them.
    /// </summary>
    public class AppCommandDocNextError : AppCommandButton
    {
        public override string Text
        {
            get { return "下一个错误"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.NextError; }
        }

        protected override void Clicked()
        {
            Program.MainForm.CurrentDocumentEditor.NextError();
        }
    }
}
