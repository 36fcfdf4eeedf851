namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a table row, one row of `Row`, in the order of Idx.
    /// </summary>
    public class TableRowRecord
    {
        public Id64 Id { get; set; }
        public int Idx { get; set; }
        public int Role { get; set; }
        public int Height { get; set; }
        public Id64 Creator { get; set; }
        public bool IsLocked { get; set; }
        public string Permissions { get; set; }
    }
}
