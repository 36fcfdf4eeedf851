using System.Collections.Generic;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// How other tables are consolidated into a table: the sources, and this table's columns the
    /// groups go in (GroupDest) and the sums go in (AggregateDest), by id. Stored with the table.
    /// </summary>
    public class ConsolidateSettings
    {
        public List<ConsolidateSource> Sources { get; set; } = new List<ConsolidateSource>();

        public List<Id64> GroupDestId { get; set; } = new List<Id64>();

        public List<Id64> AggregateDestId { get; set; } = new List<Id64>();

        [JsonIgnore]
        public List<Column> GroupDest { get; set; } = new List<Column>();

        [JsonIgnore]
        public List<Column> AggregateDest { get; set; } = new List<Column>();

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Id64JsonConverter.Settings);
        }

        public static ConsolidateSettings Deserialize(string text)
        {
            return string.IsNullOrEmpty(text) ? new ConsolidateSettings() : JsonConvert.DeserializeObject<ConsolidateSettings>(text, Id64JsonConverter.Settings);
        }
    }
}
