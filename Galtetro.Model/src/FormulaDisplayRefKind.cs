namespace Galtetro.Model
{
    /// <summary>
    /// What a reference shown in the formula editor points at, so the grid can outline it.
    /// </summary>
    public enum FormulaDisplayRefKind
    {
        Cell,
        Column,
        ColumnTable,
        Contain,
        Data,
        HeaderCellData,
        Set,
        TableTitleFootCells
    }
}
