/*
 * A ribbon button with a text and a large icon, which also serves as the small icon, and a Clicked
 * that leaves the narrowing to the main form.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Narrows the selected column of the table.
    /// </summary>
    public class AppCommandDecreaseColumnWidth : AppCommandButton
    {
        public override string Text
        {
            get { return "减少列宽"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.DecreaseColumnWidth; }
        }

        protected override void Clicked()
        {
            Program.MainForm.DecreaseColumnWidth();
        }
    }
}
