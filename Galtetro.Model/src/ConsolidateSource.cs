using System.Collections.Generic;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A table consolidated into another: where it is, the columns its rows are grouped by and
    /// the columns whose values are added up. The ids are stored; the objects are found again
    /// before each consolidation.
    /// </summary>
    public class ConsolidateSource
    {
        public Id64 ProjectId { get; set; }

        public Id64 TableId { get; set; }

        public List<Id64> GroupSrcId { get; set; } = new List<Id64>();

        public List<Id64> DataSrcId { get; set; } = new List<Id64>();

        /// <summary>
        /// Whether the source takes part in the next consolidation.
        /// </summary>
        public bool Selected { get; set; } = true;

        [JsonIgnore]
        public Project Project { get; set; }

        [JsonIgnore]
        public Table Table { get; set; }

        [JsonIgnore]
        public List<Column> GroupSrc { get; set; }

        [JsonIgnore]
        public List<Column> DataSrc { get; set; }
    }
}
