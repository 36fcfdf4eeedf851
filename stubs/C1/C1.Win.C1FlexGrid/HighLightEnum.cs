// Stands in for ComponentOne's C1.Win.C1FlexGrid.HighLightEnum: when the selection is highlighted.
namespace C1.Win.C1FlexGrid
{
    public enum HighLightEnum
    {
        Never,
        WithFocus,
        Always
    }
}
