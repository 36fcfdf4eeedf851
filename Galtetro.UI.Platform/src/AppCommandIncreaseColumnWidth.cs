/*
 * Mirrors the narrowing button: the large icon also serves as the small one, and Clicked leaves
 * the widening of the selected column to the main form.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Widens the selected column of the table.
    /// </summary>
    public class AppCommandIncreaseColumnWidth : AppCommandButton
    {
        public override string Text
        {
            get { return "增加列宽"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.IncreaseColumnWidth; }
        }

        protected override void Clicked()
        {
            Program.MainForm.IncreaseColumnWidth();
        }
    }
}
