namespace Galtetro.UI.Platform
{
    /// <summary>
    /// What the formula being edited belongs to: a cell, a column, a header, a title or foot cell,
    /// a table-wide formula, a chart, or one of the task and work formulas.
    /// </summary>
    public enum FormulaContextKind
    {
        None,
        Normal,
        Cell,
        SelectiveCell,
        CellFormula,
        GenerateCellFormula,
        Column,
        ColumnData,
        Dimension_ColName,
        ReportTableColHeaderFormula,
        Table,
        TableControlFormula,
        DataTable,
        AggregateFormulaTree,
        EditFormat,
        LedgerCollect,
        TitleOrFoot,
        TitleOrFootAuxEdit,
        ChartCell,
        ChartValueSource,
        TaskItem_AbouAction,
        TaskItem_BeforeCompute,
        TaskItem_BeforeSave,
        Work_AfterCompute,
        Work_BeforeCompute,
        Work_Edit
    }
}
