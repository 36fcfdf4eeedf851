/*
 * Defines the table-validation ribbon group, the validate-all button and the previous-error
 * button. The group holds current-table and all-table validation, a separator, then previous-error
 * and next-error navigation. It stays visible in four view states. The previous-error button
 * limits itself to Table view and applies its own visibility to the ribbon item just before it in
 * the group. Tooltips come from TipResource.
 */
using Galtetro.UI.Controls.Properties;
using Galtetro.UI.Platform.Properties;
using System;


namespace Galtetro.UI.Platform
{
    public class AppGroupValidateTable : AppCommandGroup
    {
        public override string Text
        {
            get
            {
                return "表格校验";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return Resources.ValidateTable;
            }
        }

        public AppGroupValidateTable()
        {
            this.Commands.Add(AppCommands.ValidateCurrentTable);
            this.Commands.Add(AppCommands.ValidateAllTables);
            this.Commands.Add(new AppCommandSeparator());
            this.Commands.Add(AppCommands.PreviousError);
            this.Commands.Add(AppCommands.NextError);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // Uses the same four states as AppTabCalculation. The raw 0 is compared as it stands,
            // alongside the named Table, Document and TicketInput values.
            this.Visible = state.ViewKind == MainFormView.Table || state.ViewKind == MainFormView.Document || state.ViewKind == 0 || state.ViewKind == MainFormView.TicketInput;
        }
    }

    public class AppCommandValidateAllTables : AppCommandButton
    {
        public override string Text
        {
            get
            {
                return "全部表校验";
            }
        }

        public override System.Drawing.Image LargeIcon
        {
            get
            {
                return Resources.ValidateAllTables;
            }
        }

        public AppCommandValidateAllTables()
        {
        }

        /// <summary>
        /// Declared async void, so Clicked returns to its caller once ValidateAll first yields, and
        /// the rest runs as a continuation.
        /// </summary>
        protected override async void Clicked()
        {
            await Program.MainForm.ValidateAll();
        }

        protected override string Tooltip
        {
            get
            {
                return TipResource.全部表校验;
            }
        }
    }

    public class AppCommandPreviousError : AppCommandButton
    {
        public override string Text
        {
            get
            {
                return "上一个错误";
            }
        }

        public override System.Drawing.Image LargeIcon
        {
            get
            {
                return Resources.PreviousError;
            }
        }
        public AppCommandPreviousError()
        {
        }
        protected override void Clicked()
        {
            Program.MainForm.PreviousError();
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // This is narrower than the group: the group shows in four states, but this button
            // shows only in Table view.
            this.Visible = state.ViewKind == MainFormView.Table;


            // Copies this visibility to the ribbon item one position earlier in the same group. In
            // AppGroupValidateTable's Commands list, the entry before PreviousError is the
            // separator. IndexOf must find this item at index 1 or later; otherwise the computed
            // index is negative and the lookup throws.
            this.RibbonItem.Group.Items[this.RibbonItem.Group.Items.IndexOf(this.RibbonItem) - 1].Visible = this.Visible;

        }

        protected override string Tooltip
        {
            get
            {
                return TipResource.上一个错误;
            }
        }
    }

}
