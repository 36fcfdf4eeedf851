/*
 * A ribbon button that asks the main form to select the next error, visible only while the main
 * form shows the table view.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The counterpart of AppCommandPreviousError, shown in the table view as it is.
    /// </summary>
    public class AppCommandNextError : AppCommandButton
    {
        public override string Text
        {
            get { return "下一个错误"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.NextError; }
        }

        protected override void Clicked()
        {
            // AppCommandDocNextError goes to the current document editor instead; this one goes
            // through the main form.
            Program.MainForm.NextError();
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            this.Visible = state.ViewKind == MainFormView.Table;
        }
    }
}
