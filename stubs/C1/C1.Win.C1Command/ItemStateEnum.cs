// Stands in for ComponentOne's C1.Win.C1Command.ItemStateEnum: how a toolbar link is drawn.
namespace C1.Win.C1Command
{
    public enum ItemStateEnum
    {
        Normal,
        Hot,
        Pressed
    }
}
