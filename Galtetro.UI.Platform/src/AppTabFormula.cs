/*
 * Ribbon tab holding a single formula-tip group.
 */
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    public class AppTabFormula : AppCommandTab
    {
        public override string Text
        {
            get { return "公式编辑"; }
        }

        public AppTabFormula()
        {
            this.Groups.Add(AppCommandGroups.FormulaTip);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // Shown only while editing a formula, a validation rule or a ticket formula; every
            // other view kind hides it.
            this.Visible = state.ViewKind == MainFormView.EditingFormula
                || state.ViewKind == MainFormView.EditingValidation
                || state.ViewKind == MainFormView.TicketFormula;
        }
    }
}
