/*
 * Ribbon commands and groups for ticket forms. The record buttons delete, save and step through
 * records by calling Program.MainForm.TicketInputEditor, and the row group's height buttons call
 * that same editor. The design buttons first set the table's Ticket.Level through TableEditor and
 * then switch to the ticket design view. Their visibility is gated by
 * SoftwareLicenseManager.IsAllowDesignTicket. The previous-record and next-record buttons reuse
 * the error-navigation images.
 */
using C1.Win.C1Ribbon;
using Galtetro.UI.Platform.Properties;


namespace Galtetro.UI.Platform
{
    public class AppCommandTicketDelete : AppCommandButton
    {
        public override string Text
        {
            get { return "删除表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.RemoveProject; }
        }
        protected override void Clicked()
        {
            // Works on the ticket input editor, not on the table editor that the design commands
            // change.
            Program.MainForm.TicketInputEditor.DeleteRecord();
        }
    }
    public class AppCommandTicketSave : AppCommandButton
    {
        public override string Text
        {
            get { return "保存表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.SaveProject; }
        }
        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.SaveRecord(true, true);
        }
    }
    public class AppCommandTicketPrevious : AppCommandButton
    {
        public override string Text
        {
            get { return "上一个表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.PreviousError; }
        }
        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.PreviousRecord();
        }
    }
    public class AppCommandTicketNext : AppCommandButton
    {
        public override string Text
        {
            get { return "下一个表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.NextError; }
        }
        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.NextRecord();
        }
    }

    public class AppCommandTicketDesign : AppCommandButton
    {
        public override string Text
        {
            get { return "设计表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.TicketDesign; }
        }
        protected override void Clicked()
        {
            Program.MainForm.SwitchToTicketDesignView();
        }

        /// <summary>
        /// The ticket input view's 票管理 holds the button too; the design view stays behind the
        /// licence there as well.
        /// </summary>
        public override void OnAppStateChanged(AppState state)
        {
            // This override has no base.OnAppStateChanged call and no view check, so visibility
            // follows only the licence, whatever state arrives.
            this.Visible = SoftwareLicenseManager.IsAllowDesignTicket();
        }
    }

    public class AppGroupTicketMode : AppCommandGroup
    {
        public AppGroupTicketMode()
        {
            this.Commands.Add(AppCommands.TicketMode);
            this.Commands.Add(AppCommands.TicketReport);
        }

        public override string Text
        {
            get { return "设计表单"; }
        }

        public override System.Drawing.Image Image
        {
            get { return Resources.TicketReport16; }
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);

            // The licence check comes first and returns early, so without the licence the group
            // stays hidden even in Table view.
            if (!SoftwareLicenseManager.IsAllowDesignTicket())
            {
                this.Visible = false;
                return;
            }

            // With the licence, Table view is the only view kind that shows the group.
            this.Visible = state.ViewKind == MainFormView.Table;
            
        }
    }
    public class AppCommandTicketMode : AppCommandButton
    {
        public override string Text
        {
            get { return "设计单据"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.TicketMode; }
        }
        protected override void Clicked()
        {
            // Level is set before the switch, so the table already carries General when
            // SwitchToTicketDesignView runs. TableEditor.Table and its Ticket must be non-null at
            // this point.
            Program.MainForm.TableEditor.Table.Ticket.Level = Model.TicketLevel.General;
            Program.MainForm.SwitchToTicketDesignView();
        }

        public override void OnAppStateChanged(AppState state)
        {
            // Hides the button on every state change and skips the base handler. Of
            // AppGroupTicketMode's two commands, only TicketReport can become visible.
            this.Visible = false;
        }
    }

    public class AppCommandTicketReport : AppCommandButton
    {
        public override string Text
        {
            get { return "设计表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.TicketMode; }
        }
        protected override void Clicked()
        {
            // Follows the same sequence as AppCommandTicketMode but sets the Report level. This is
            // the button that can stay visible in AppGroupTicketMode.
            Program.MainForm.TableEditor.Table.Ticket.Level = Model.TicketLevel.Report;
            Program.MainForm.SwitchToTicketDesignView();
        }
    }

    /// <summary>
    /// Overrides only Text, with no Image or OnAppStateChanged, so its visibility is whatever the
    /// base class gives it.
    /// </summary>
    public class AppGroupTicketRow : AppCommandGroup
    {
        public AppGroupTicketRow()
        {
            // The move-up and move-down commands come first, then the two row-height commands
            // defined below.
            this.Commands.Add(AppCommands.MoveUpTicketRow);
            this.Commands.Add(AppCommands.MoveDownTicketRow);
            this.Commands.Add(AppCommands.TicketRowHeightIncrease);
            this.Commands.Add(AppCommands.TicketRowHeightDecrease);
        }

        public override string Text
        {
            get { return "行操作"; }
        }
    }

    
    public class AppCommandTicketRowHeightIncrease : AppCommandButton
    {
        public override string Text
        {
            get { return "增加行高"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.IncreaseRowHeight; }
        }
        protected override void Clicked()
        {
            // Row-height changes go to the ticket input editor, the same object the record buttons
            // use.
            Program.MainForm.TicketInputEditor.IncreaseRowHeight();
        }
    }
    public class AppCommandTicketRowHeightDecrease : AppCommandButton
    {
        public override string Text
        {
            get { return "减少行高"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.DecreaseRowHeight; }
        }
        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.DecreaseRowHeight();
        }
    }
}
