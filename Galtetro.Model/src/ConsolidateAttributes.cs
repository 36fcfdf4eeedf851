using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// What a column is in a consolidation, and for a copied column where it comes from. Stored
    /// with the column.
    /// </summary>
    public class ConsolidateAttributes
    {
        public ConsolidateRole Role { get; set; }

        public Id64 ProjectId { get; set; }

        public Id64 ProjectTreeTableNodeId { get; set; }

        public Id64 TableId { get; set; }

        public Id64 ColumnId { get; set; }
    }
}
