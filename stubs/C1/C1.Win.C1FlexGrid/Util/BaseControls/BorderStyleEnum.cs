// Stands in for ComponentOne's C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum: the frame
// around the whole grid (C1FlexGrid.BorderStyle).
namespace C1.Win.C1FlexGrid.Util.BaseControls
{
    public enum BorderStyleEnum
    {
        None,
        FixedSingle
    }
}
