// Stands in for ComponentOne's C1.Win.C1FlexGrid.CheckEnum: the check box state of a cell.
namespace C1.Win.C1FlexGrid
{
    public enum CheckEnum
    {
        None,
        Checked,
        Unchecked
    }
}
