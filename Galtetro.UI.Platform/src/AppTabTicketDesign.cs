using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Ribbon tab holding the voucher design command groups; the groups appear in the order they
    /// are added in the constructor.
    /// </summary>
    public class AppTabTicketDesign : AppCommandTab
    {
        public override string Text
        {
            get
            {
                return "单据设计";
            }
        }

        public AppTabTicketDesign()
        {
            this.Groups.Add(AppCommandGroups.TicketColumnMove);
            this.Groups.Add(AppCommandGroups.TicketFont);
            this.Groups.Add(AppCommandGroups.TicketAlign);
            this.Groups.Add(AppCommandGroups.TicketIndent);
            this.Groups.Add(AppCommandGroups.TicketBorder);
            this.Groups.Add(AppCommandGroups.TicketFormat);
            this.Groups.Add(AppCommandGroups.TicketImport);
        }

        /// <summary>
        /// The tab is shown in the ticket design view, and in the ticket input view with its
        /// record groups (票管理, 行操作) only; it is hidden in every other view.
        /// </summary>
        public override void OnAppStateChanged(AppState state)
        {
            Visible = state.ViewKind == MainFormView.TicketDesign || state.ViewKind == MainFormView.TicketInput;
            foreach (var group in Groups)
                group.Visible = state.ViewKind == MainFormView.TicketDesign || group == AppCommandGroups.TicketManage || group == AppCommandGroups.TicketRow;
            AppCommandGroups.TicketManage.OnAppStateChanged(state);
        }
    }
}
