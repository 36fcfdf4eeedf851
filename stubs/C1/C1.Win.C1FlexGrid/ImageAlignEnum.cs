// Stands in for ComponentOne's C1.Win.C1FlexGrid.ImageAlignEnum: where a cell's image sits.
namespace C1.Win.C1FlexGrid
{
    public enum ImageAlignEnum
    {
        LeftTop,
        LeftCenter,
        LeftBottom,
        CenterTop,
        CenterCenter,
        CenterBottom,
        RightTop,
        RightCenter,
        RightBottom
    }
}
