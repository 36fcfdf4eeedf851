// Stands in for ComponentOne's C1.Win.C1Command.ClickEventHandler: the handler of C1Command.Click.
namespace C1.Win.C1Command
{
    public delegate void ClickEventHandler(object sender, ClickEventArgs e);
}
