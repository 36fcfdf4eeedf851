// Stands in for ComponentOne's C1.Win.C1FlexGrid.HitTestTypeEnum: what lies under a point (HitTestInfo.Type); Header is the top-left corner of fixed cells.
namespace C1.Win.C1FlexGrid
{
    public enum HitTestTypeEnum
    {
        None,
        Cell,
        ColumnHeader,
        RowHeader,
        Header,
        ColumnResize,
        RowResize,
        ColumnFreeze
    }
}
