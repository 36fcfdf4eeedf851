namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a table column, one row of `Column`, in the order of Idx.
    /// </summary>
    public class TableColumnRecord
    {
        public Id64 Id { get; set; }
        public int Idx { get; set; }
        public string Caption { get; set; }
        public string Formula { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
        public bool IsLocked { get; set; }
        public long StyleId { get; set; }
        public long CaptionStyleId { get; set; }
        public string Permissions { get; set; }
        public int Subtotal { get; set; }
        public string Consolidate { get; set; }
        public string CaptionFormula { get; set; }
    }
}
