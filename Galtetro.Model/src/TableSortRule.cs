using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's saved sort: the columns to sort by, first to last, each ascending or descending.
    /// Columns are named by id, so the rule survives column moves; a removed column drops out.
    /// </summary>
    public class TableSortRule
    {
        public enum SortOrder
        {
            ASC,
            DESC
        }

        /// <summary>
        /// One column of a rule and its direction.
        /// </summary>
        public class ColumnSortSetting
        {
            public Id64 ColumnId { get; set; }

            public SortOrder OrderType { get; set; }

            /// <summary>
            /// The table's column of ColumnId, set by GetSortColumnList.
            /// </summary>
            [JsonIgnore]
            public Column Column { get; internal set; }
        }

        private class StoredSetting
        {
            public long ColumnId { get; set; }
            public SortOrder OrderType { get; set; }
        }

        private readonly Table _table;

        public TableSortRule(Table table)
        {
            _table = table;
        }

        public List<ColumnSortSetting> SortColumn { get; set; } = new List<ColumnSortSetting>();

        public bool IsEmpty
        {
            get { return SortColumn == null || SortColumn.Count == 0; }
        }

        public void Clear()
        {
            SortColumn = new List<ColumnSortSetting>();
        }

        /// <summary>
        /// The settings whose columns still exist, each with its Column set.
        /// </summary>
        public List<ColumnSortSetting> GetSortColumnList()
        {
            var list = new List<ColumnSortSetting>();
            if (SortColumn == null)
                return list;
            foreach (var s in SortColumn)
            {
                s.Column = _table.Columns.GetById(s.ColumnId);
                if (s.Column != null)
                    list.Add(s);
            }
            return list;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject((SortColumn ?? new List<ColumnSortSetting>())
                .Select(s => new StoredSetting { ColumnId = s.ColumnId.Value, OrderType = s.OrderType }).ToList());
        }

        public void Deserialize(string text)
        {
            Clear();
            if (string.IsNullOrEmpty(text))
                return;
            SortColumn = JsonConvert.DeserializeObject<List<StoredSetting>>(text)
                .Select(s => new ColumnSortSetting { ColumnId = new Id64(s.ColumnId), OrderType = s.OrderType }).ToList();
        }
    }
}
