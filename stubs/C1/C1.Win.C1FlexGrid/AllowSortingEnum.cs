// Stands in for ComponentOne's C1.Win.C1FlexGrid.AllowSortingEnum: header-click sorting; the callers only turn it off, and the grid never sorts.
namespace C1.Win.C1FlexGrid
{
    public enum AllowSortingEnum
    {
        None
    }
}
