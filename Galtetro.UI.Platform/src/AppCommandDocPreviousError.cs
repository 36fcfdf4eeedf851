using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Selects the document error before the caret, as the last document check found them.
    /// </summary>
    public class AppCommandDocPreviousError : AppCommandButton
    {
        public override string Text
        {
            get { return "上一个错误"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.PreviousError; }
        }

        protected override void Clicked()
        {
            Program.MainForm.CurrentDocumentEditor.PreviousError();
        }
    }
}
