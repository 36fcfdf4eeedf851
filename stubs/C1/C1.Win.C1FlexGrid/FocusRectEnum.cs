// Stands in for ComponentOne's C1.Win.C1FlexGrid.FocusRectEnum: the frame drawn around the cursor cell.
namespace C1.Win.C1FlexGrid
{
    public enum FocusRectEnum
    {
        None,
        Light
    }
}
