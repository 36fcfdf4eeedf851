/*
 * Ribbon button that calls Program.MainForm.Redo when clicked and shows the Redo resource image as
 * its large icon.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppCommandRedo : AppCommandButton
    {
        public override string Text
        {
            get { return "重做"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.Redo; }
        }
        public AppCommandRedo()
        {
        }
        
        protected override void Clicked()
        {
            Program.MainForm.Redo();
        }


        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // The base handler runs first, then the button is enabled only in Table view and
            // greyed out in every other view kind.
            this.Enabled = state.ViewKind == MainFormView.Table;
        }
    }

}
