// Stands in for ComponentOne's C1.C1Excel.XLAlignHorzEnum: the horizontal alignment of a cell.
namespace C1.C1Excel
{
    public enum XLAlignHorzEnum
    {
        General,
        Left,
        Center,
        Right,
        Fill,
        Justify
    }
}
