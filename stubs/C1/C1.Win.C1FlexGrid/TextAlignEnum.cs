// Stands in for ComponentOne's C1.Win.C1FlexGrid.TextAlignEnum: where a cell's text sits; General puts numbers right and other text left.
namespace C1.Win.C1FlexGrid
{
    public enum TextAlignEnum
    {
        LeftTop,
        LeftCenter,
        LeftBottom,
        CenterTop,
        CenterCenter,
        CenterBottom,
        RightTop,
        RightCenter,
        RightBottom,
        GeneralTop,
        GeneralCenter,
        GeneralBottom
    }
}
