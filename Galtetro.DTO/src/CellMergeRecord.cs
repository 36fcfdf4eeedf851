namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a merged cell range, named by the ids of its edge rows and columns so
    /// that it survives row and column moves.
    /// </summary>
    public class CellMergeRecord
    {
        public Id64 TopRowId { get; set; }
        public Id64 LeftColumnId { get; set; }
        public Id64 BottomRowId { get; set; }
        public Id64 RightColumnId { get; set; }
    }
}
