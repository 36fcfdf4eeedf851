// Stands in for ComponentOne's C1.Win.C1FlexGrid.SelectionModeEnum: what a click selects; Row selects whole rows.
namespace C1.Win.C1FlexGrid
{
    public enum SelectionModeEnum
    {
        Default,
        Row
    }
}
