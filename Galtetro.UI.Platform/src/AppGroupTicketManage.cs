/*
 * Builds the ticket-management group: the constructor fills Commands with seven ticket commands,
 * and Text returns the caption 票管理.
 */
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 票管理类命令组（B04 项卡二 第2row 第1col）。
    /// </summary>
    public class AppGroupTicketManage : AppCommandGroup
    {
        /// <summary>
        /// The commands go into Commands in this order: TicketDelete, TicketSave, TicketPrevious,
        /// TicketNext, TicketDesign, TicketNav, TicketExport.
        /// </summary>
        public AppGroupTicketManage()
        {
            this.Commands.Add(AppCommands.TicketDelete);
            this.Commands.Add(AppCommands.TicketSave);
            this.Commands.Add(AppCommands.TicketPrevious);
            this.Commands.Add(AppCommands.TicketNext);
            this.Commands.Add(AppCommands.TicketDesign);
            this.Commands.Add(AppCommands.TicketNav);
            this.Commands.Add(AppCommands.TicketExport);
        }

        public override string Text
        {
            get { return "票管理"; }
        }
    }
}
