using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's ticket (票据) design: the form its rows are entered and printed through. A table
    /// has one, empty until a ticket is designed on it.
    /// </summary>
    public class TicketTable
    {
        public TicketTable(Table table)
        {
            Table = table;
        }

        [JsonIgnore]
        public Table Table { get; private set; }

        public TicketKind Kind { get; set; }

        /// <summary>
        /// The design grid: its columns, the heights of its rows, its cells and merged ranges.
        /// </summary>
        public List<TicketColumn> Columns { get; } = new List<TicketColumn>();

        public List<int> RowHeights { get; } = new List<int>();

        public List<TicketCell> Cells { get; } = new List<TicketCell>();

        public List<TicketMerge> Merges { get; } = new List<TicketMerge>();

        /// <summary>
        /// The design row the record's rows are shown in, repeated once a row (one row for an
        /// Input ticket).
        /// </summary>
        public int DataRowStart { get; set; }

        /// <summary>
        /// The ids of the columns the records' navigation tree is built from, top level first.
        /// </summary>
        public List<Id64> NavColumns { get; set; } = new List<Id64>();

        /// <summary>
        /// The number of fields the design binds to the table's columns.
        /// </summary>
        [JsonIgnore]
        public int FieldsCount
        {
            get { return Cells.Count(c => c.HasField()); }
        }

        /// <summary>
        /// The cell at a design row and column; null where the design has none.
        /// </summary>
        public TicketCell GetCell(int row, int column)
        {
            return Cells.FirstOrDefault(c => c.Row == row && c.Column == column);
        }

        /// <summary>
        /// Set when the table changed in a way the cached ticket records no longer match, so the
        /// next save writes them anew.
        /// </summary>
        [JsonIgnore]
        public bool IsCacheExpired { get; set; }

        public TicketLevel Level { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Id64JsonConverter.Settings);
        }

        /// <summary>
        /// Replaces this design with the text's; empty text gives an empty ticket.
        /// </summary>
        public void Deserialize(string text)
        {
            Columns.Clear();
            RowHeights.Clear();
            Cells.Clear();
            Merges.Clear();
            NavColumns = new List<Id64>();
            Kind = TicketKind.Input;
            DataRowStart = 0;
            Level = TicketLevel.General;
            if (!string.IsNullOrEmpty(text))
                JsonConvert.PopulateObject(text, this, Id64JsonConverter.Settings);
        }

        public bool IsEmpty()
        {
            return FieldsCount == 0;
        }

        /// <summary>
        /// Whether the current user's team level offers tickets (level 1 and above).
        /// </summary>
        public bool IsCurrentLevelSupported()
        {
            return UserTeam.Current.Level >= 1;
        }
    }
}
