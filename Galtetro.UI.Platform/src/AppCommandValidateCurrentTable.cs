/*
 * A ribbon button with its own label and the ValidateTable icon; its Clicked override hands the
 * check of the table being edited to the main form.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppCommandValidateCurrentTable : AppCommandButton
    {
        public override string Text
        {
            get { return "当前表校验"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.ValidateTable; }
        }

        protected override void Clicked()
        {
            Program.MainForm.ValidateCurrentTable();
        }
    }
}
