/*
 * Ribbon tab that collects six advanced command groups and sets its own visibility from the
 * licence, the current edition and the view kind. Without the table-structure licence, it appears
 * only in Document view under an edition that is not AppEditionGeneral. With the licence, Table
 * view is added for every edition.
 */
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppTabAdvanced : AppCommandTab
    {
        public override string Text
        {
            get { return "高级功能"; }
        }

        public AppTabAdvanced()
        {
            this.Groups.Add(AppCommandGroups.CollectLedger);
            this.Groups.Add(AppCommandGroups.Consolidate);
            this.Groups.Add(AppCommandGroups.Reference);
            this.Groups.Add(AppCommandGroups.Confirmation);
            this.Groups.Add(AppCommandGroups.BatchColumn);
            this.Groups.Add(AppCommandGroups.ControlFormula);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);

            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                // Example: a general edition in Document view without the licence gives false,
                // while any other edition in Document view gives true.
                if (!(Program.MainForm.CurrentEdition is AppEditionGeneral) && state.ViewKind == MainFormView.Document)
                {
                    this.Visible = true;
                }
                else
                {
                    this.Visible = false;
                }
            }
            else
            {
                // && binds tighter than ||, so this reads as Table view, or a non-general edition
                // in Document view.
                this.Visible = state.ViewKind == MainFormView.Table
                    || !(Program.MainForm.CurrentEdition is AppEditionGeneral) && state.ViewKind == MainFormView.Document;
            }
        }
    }
}
