// Stands in for ComponentOne's C1.Win.C1SplitContainer.PanelDockStyle: the side of a split
// container's remaining space that a panel takes.
namespace C1.Win.C1SplitContainer
{
    public enum PanelDockStyle
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
