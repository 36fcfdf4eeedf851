using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Generates formulas for the selected columns in one go; the table editor enables it with the schema permission.
    /// </summary>
    public class AppCommandGenerateBatchFormula : AppCommandButton
    {
        public override string Text
        {
            get { return "批量公式"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.GenerateBatchFormula; }
        }

        protected override void Clicked()
        {
            Program.MainForm.GenerateBatchFormula();
        }
    }
}
