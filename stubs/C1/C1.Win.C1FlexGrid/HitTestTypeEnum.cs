// Stands in for ComponentOne's C1.Win.C1FlexGrid.HitTestTypeEnum: what lies under a point (HitTestInfo.Type); ColumnHeader
// is a fixed row (its fixed column too), and Header the same, as the formula editor's header clicks read it.
namespace C1.Win.C1FlexGrid
{
    public enum HitTestTypeEnum
    {
        None,
        Cell,
        ColumnHeader,
        RowHeader,
        ColumnResize,
        RowResize,
        ColumnFreeze,
        Header = ColumnHeader
    }
}
