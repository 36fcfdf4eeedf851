namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a table's own settings: one row of the `Table` table that TableDAL reads
    /// and writes; title, foot, sort rule, page setup, border style, header row heights, consolidation and
    /// row sharing are kept as text.
    /// </summary>
    public class TableRecord
    {
        public Id64 Id { get; set; }
        public int FrozenCols { get; set; }
        public long DefaultStyleId { get; set; }
        public string BorderStyle { get; set; }
        public string Title { get; set; }
        public string Foot { get; set; }
        public string SortRule { get; set; }
        public string PageSetup { get; set; }
        public string FilterInfo { get; set; }
        public bool RowOwnerLoad { get; set; }
        public bool RowOwnerExclusive { get; set; }
        public bool IsLocked { get; set; }
        public string HeaderHeights { get; set; }
        public string ConsolidateSettings { get; set; }
        public string RowOwnerLoadShare { get; set; }
        public string ControlFormula { get; set; }
        public int HeaderMode { get; set; }
        public string Checks { get; set; }
        public string Ticket { get; set; }
    }
}
