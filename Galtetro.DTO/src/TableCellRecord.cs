namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a cell that holds something (a value, a formula, a style or a flag), one
    /// row of `Cell`. Value is invariant text and ValueType names its type.
    /// </summary>
    public class TableCellRecord
    {
        public Id64 Id { get; set; }
        public Id64 RowId { get; set; }
        public Id64 ColumnId { get; set; }
        public string Value { get; set; }
        public string ValueType { get; set; }
        public string Formula { get; set; }
        public long StyleId { get; set; }
        public bool IsExistManualInputValue { get; set; }
        public string HeaderFormula { get; set; }
        public string CollectSource { get; set; }
        public bool IsLocked { get; set; }
    }
}
