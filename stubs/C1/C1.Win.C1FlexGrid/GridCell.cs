// Part of the C1.Win.C1FlexGrid stand-in: what one cell holds (data, own style, image, check box).
namespace C1.Win.C1FlexGrid
{
    internal class GridCell
    {
        public object Data;
        public CellStyle Style;
        public CellImage Image;
        public CheckEnum Check;
    }
}
