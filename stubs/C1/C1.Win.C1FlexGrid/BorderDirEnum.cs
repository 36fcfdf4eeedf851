// Stands in for ComponentOne's C1.Win.C1FlexGrid.BorderDirEnum: which cell edges (right, bottom) get the grid line.
namespace C1.Win.C1FlexGrid
{
    public enum BorderDirEnum
    {
        Both,
        Horizontal,
        Vertical
    }
}
