// Stands in for ComponentOne's C1.Win.C1FlexGrid.DragModeEnum: how dragging starts; Manual leaves DoDragDrop to the caller.
namespace C1.Win.C1FlexGrid
{
    public enum DragModeEnum
    {
        Manual
    }
}
