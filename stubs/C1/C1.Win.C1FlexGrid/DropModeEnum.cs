// Stands in for ComponentOne's C1.Win.C1FlexGrid.DropModeEnum: whether the grid accepts drops; Manual leaves them to the caller.
namespace C1.Win.C1FlexGrid
{
    public enum DropModeEnum
    {
        None,
        Manual
    }
}
