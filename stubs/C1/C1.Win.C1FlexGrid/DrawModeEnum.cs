// Stands in for ComponentOne's C1.Win.C1FlexGrid.DrawModeEnum: whether OwnerDrawCell is raised for each cell.
namespace C1.Win.C1FlexGrid
{
    public enum DrawModeEnum
    {
        Normal,
        OwnerDraw
    }
}
