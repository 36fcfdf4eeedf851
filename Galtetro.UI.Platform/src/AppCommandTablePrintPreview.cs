using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Shows the print preview of the table being edited.
    /// </summary>
    public class AppCommandTablePrintPreview : AppCommandButton
    {
        public override string Text
        {
            get { return "打印预览"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.PrintPreview; }
        }

        protected override void Clicked()
        {
            Program.MainForm.PrintPreview();
        }
    }
}
