// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellStyleEnum: the built-in styles of CellStyleCollection.
namespace C1.Win.C1FlexGrid
{
    public enum CellStyleEnum
    {
        Normal,
        Fixed,
        SelectedColumnHeader
    }
}
