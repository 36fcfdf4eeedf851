// Stands in for ComponentOne's C1.Win.C1FlexGrid.BorderStyleEnum: the style of a cell's grid lines.
namespace C1.Win.C1FlexGrid
{
    public enum BorderStyleEnum
    {
        None,
        Flat
    }
}
