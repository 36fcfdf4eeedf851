using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// The title over a table body: the title cell, the rows of title cells under it, and the
    /// cells whose values build the navigation tree. Stored as text with the table.
    /// </summary>
    public class TableTitle
    {
        public TableTitleCell TitleCell { get; set; } = new TableTitleCell { Align = CellTextAlign.MiddleCenter, FontSize = 16, Bold = true };

        public List<TableFootRow> Rows { get; set; } = new List<TableFootRow>();

        /// <summary>
        /// The ids of the cells (or columns) the navigation tree is built from, in level order.
        /// </summary>
        [JsonIgnore]
        public List<Id64> NavTreeCellIdList { get; set; } = new List<Id64>();

        [JsonProperty("NavTree", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private List<long> NavTreeIds
        {
            get { return NavTreeCellIdList.Select(id => id.Value).ToList(); }
            set { NavTreeCellIdList = value.Select(v => new Id64(v)).ToList(); }
        }

        /// <summary>
        /// The table the title is over.
        /// </summary>
        [JsonIgnore]
        public Table Table { get; internal set; }

        /// <summary>
        /// The table cell a navigation tree level is built from, by its id; null when the table
        /// has no such cell any more.
        /// </summary>
        public Cell GetUIRenderCellByCellId(Id64 cellId)
        {
            return Table?.GetCellById(cellId);
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Replaces this title with the text's; empty text gives an empty title.
        /// </summary>
        public void Deserialize(string text)
        {
            var other = string.IsNullOrEmpty(text) ? new TableTitle() : JsonConvert.DeserializeObject<TableTitle>(text);
            TitleCell = other.TitleCell;
            Rows = other.Rows;
            NavTreeCellIdList = other.NavTreeCellIdList;
        }
    }
}
