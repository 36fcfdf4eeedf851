// Stands in for ComponentOne's C1.Win.C1FlexGrid.AllowDraggingEnum: whether rows or columns can be dragged with the mouse; the callers only turn it off.
namespace C1.Win.C1FlexGrid
{
    public enum AllowDraggingEnum
    {
        None
    }
}
