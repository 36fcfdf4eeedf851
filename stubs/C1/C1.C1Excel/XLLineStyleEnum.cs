// Stands in for ComponentOne's C1.C1Excel.XLLineStyleEnum: the line of a cell border.
namespace C1.C1Excel
{
    public enum XLLineStyleEnum
    {
        None,
        Hair,
        Thin,
        Medium,
        Thick,
        Dotted,
        Dashed,
        Double
    }
}
