namespace Galtetro.UI.Controls
{
    /// <summary>
    /// What a grid selection holds: some cells, whole columns, whole rows or the whole table.
    /// </summary>
    public enum SelectionType
    {
        CellRange,
        CellRangeEntireColumn,
        CellRangeEntireRow,
        CellRangeEntireTable
    }
}
