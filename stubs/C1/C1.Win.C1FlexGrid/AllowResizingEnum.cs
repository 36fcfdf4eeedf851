// Stands in for ComponentOne's C1.Win.C1FlexGrid.AllowResizingEnum: which sizes the user can drag in the headers.
namespace C1.Win.C1FlexGrid
{
    public enum AllowResizingEnum
    {
        None,
        Columns,
        Rows,
        Both
    }
}
