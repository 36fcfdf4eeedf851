/*
 * Ribbon button with a plain text caption and no icon override that calls Program.MainForm.Test
 * when clicked.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppCommandTest : AppCommandButton
    {
        public override string Text
        {
            get { return "test"; }
        }
        public AppCommandTest()
        {
        }
        
        protected override void Clicked()
        {
            Program.MainForm.Test();
        }
    }

}
