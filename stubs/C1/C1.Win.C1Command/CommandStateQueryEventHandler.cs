// Stands in for ComponentOne's C1.Win.C1Command.CommandStateQueryEventHandler.
namespace C1.Win.C1Command
{
    public delegate void CommandStateQueryEventHandler(object sender, CommandStateQueryEventArgs e);
}
