// Stands in for ComponentOne's C1.C1Excel.XLAlignVertEnum: the vertical alignment of a cell.
namespace C1.C1Excel
{
    public enum XLAlignVertEnum
    {
        Top,
        Center,
        Bottom,
        Justify
    }
}
