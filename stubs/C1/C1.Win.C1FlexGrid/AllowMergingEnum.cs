// Stands in for ComponentOne's C1.Win.C1FlexGrid.AllowMergingEnum: which cells merge; Custom merges the ranges in MergedRanges.
namespace C1.Win.C1FlexGrid
{
    public enum AllowMergingEnum
    {
        None,
        Custom
    }
}
