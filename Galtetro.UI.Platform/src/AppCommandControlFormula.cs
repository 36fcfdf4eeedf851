/*
 * A ribbon button with a text and a large icon; since ClickedTask is null, a click reaches
 * Clicked, which calls the main form's table editor.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Opens the current table's control formula window.
    /// </summary>
    public class AppCommandControlFormula : AppCommandButton
    {
        public override string Text
        {
            get { return "控制公式"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.ControlFormula; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TableEditor.SetControlFormula();
        }
    }
}
