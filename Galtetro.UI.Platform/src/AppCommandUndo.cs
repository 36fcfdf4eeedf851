/*
 * Ribbon button that calls Program.MainForm.Undo on click and shows the Undo resource image as its
 * large icon.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppCommandUndo : AppCommandButton
    {
        public override string Text
        {
            get { return "撤销"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.Undo; }
        }
        public AppCommandUndo()
        {
        }
        protected override void Clicked()
        {
            Program.MainForm.Undo();
        }


        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // Works like the redo button: base handling runs first, then the button is enabled
            // only while the main form is in Table view.
            this.Enabled = state.ViewKind == MainFormView.Table;
        }
    }
}
