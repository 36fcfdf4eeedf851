/*
 * Ribbon tab holding the table-calculation, table-validation and document-validation groups,
 * visible in Table, Document and TicketInput views and the raw 0 view kind.
 */
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    public class AppTabCalculation : AppCommandTab
    {
        public override string Text
        {
            get { return "运算校验"; }
        }

        public AppTabCalculation()
        {
            this.Groups.Add(AppCommandGroups.CalculateTable);
            this.Groups.Add(AppCommandGroups.ValidateTable);
            this.Groups.Add(AppCommandGroups.ValidateDocument);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // This is the same set as AppGroupValidateTable's, so that group is never hidden while
            // this tab shows. AppGroupValidateDocument inside the tab narrows itself to Document
            // view.
            this.Visible = state.ViewKind == MainFormView.Table
                || state.ViewKind == MainFormView.Document
                || state.ViewKind == 0
                || state.ViewKind == MainFormView.TicketInput;
        }
    }
}
