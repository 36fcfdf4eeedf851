using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's rows. Inserting, removing and moving rows carries the cells along, so values stay
    /// with their rows, and keeps the merges whole: a merge grows over rows inserted inside it,
    /// shrinks when some of its rows go, and is undone when a move would tear it apart.
    /// </summary>
    public class RowCollection : IEnumerable<Row>
    {
        public const int StandardHeight = 24;

        private static readonly RowRole[] SortableRoles = { RowRole.Normal, RowRole.Data, RowRole.Detail, RowRole.ListDetail };

        private readonly Table _table;
        internal readonly List<Row> Items = new List<Row>();

        internal RowCollection(Table table)
        {
            _table = table;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public Row this[int index]
        {
            get { return Items[index]; }
        }

        /// <summary>
        /// The height new rows take.
        /// </summary>
        public int DefaultHeight { get; set; } = StandardHeight;

        public IEnumerable<int> Append(int count)
        {
            return Insert(Count, count);
        }

        /// <summary>
        /// Inserts count empty rows before position; returns their indexes.
        /// </summary>
        public IEnumerable<int> Insert(int position, int count)
        {
            var rows = new List<Row>();
            for (int i = 0; i < count; i++)
            {
                var row = new Row(_table, IdGenerator.Next());
                foreach (var column in _table.Columns)
                    row.Cells.Add(new Cell(row, column, IdGenerator.Next()));
                rows.Add(row);
            }
            Items.InsertRange(position, rows);
            _table.Renumber();
            _table.TagStructureDirty();
            return Enumerable.Range(position, count).ToList();
        }

        public void Remove(int position, int count)
        {
            _table.AdjustMergesForRemove(true, position, count);
            foreach (var row in Items.Skip(position).Take(count))
                foreach (var cell in row.Cells)
                    _table.CellPropManager.DicCellAttachments.Remove(cell);
            Items.RemoveRange(position, count);
            _table.Renumber();
            _table.TagStructureDirty();
        }

        /// <summary>
        /// Moves count rows from position so that they come before the row that was at
        /// destination (indexes counted before the move); Count moves them to the end.
        /// </summary>
        public void Move(int position, int count, int destination)
        {
            if (destination >= position && destination <= position + count)
                return;
            _table.DropMergesBrokenByMove(true, position, count, destination);
            var block = Items.GetRange(position, count);
            Items.RemoveRange(position, count);
            Items.InsertRange(destination > position ? destination - count : destination, block);
            _table.Renumber();
            _table.TagStructureDirty();
        }

        public void SortBySortingRule()
        {
            SortBy(_table.SortRule.GetSortColumnList());
        }

        /// <summary>
        /// Sorts the data rows (normal, data and detail rows) by the columns of the settings,
        /// stably; header, total and other rows keep their places, and empty values go last.
        /// Merges spanning several data rows are undone first.
        /// </summary>
        internal void SortBy(IEnumerable<TableSortRule.ColumnSortSetting> settings)
        {
            var keys = settings.Select(s => Tuple.Create(_table.Columns.GetById(s.ColumnId), s.OrderType == TableSortRule.SortOrder.DESC))
                .Where(k => k.Item1 != null).ToList();
            var slots = Items.Where(r => SortableRoles.Contains(r.Role)).Select(r => r.Index).ToList();
            if (keys.Count == 0 || slots.Count < 2)
                return;
            _table.RemoveMerges(m => m.Top != m.Bottom && slots.Any(i => i >= m.Top && i <= m.Bottom));
            var sorted = slots.Select(i => Items[i]).OrderBy(r => r, Comparer<Row>.Create((a, b) =>
            {
                foreach (var key in keys)
                {
                    int c = CompareValues(a.Cells[key.Item1.Index].Value, b.Cells[key.Item1.Index].Value, key.Item2);
                    if (c != 0)
                        return c;
                }
                return 0;
            })).ToList();
            for (int i = 0; i < slots.Count; i++)
                Items[slots[i]] = sorted[i];
            _table.Renumber();
            _table.TagStructureDirty();
        }

        internal static int CompareValues(object a, object b, bool descending)
        {
            bool aEmpty = a == null || (a is string && ((string)a).Length == 0);
            bool bEmpty = b == null || (b is string && ((string)b).Length == 0);
            if (aEmpty || bEmpty)
                return aEmpty == bEmpty ? 0 : (aEmpty ? 1 : -1);
            int c;
            if (a.GetType() == b.GetType() && a is IComparable)
                c = ((IComparable)a).CompareTo(b);
            else if (a is double != b is double)
                c = a is double ? -1 : 1;
            else
                c = string.Compare(Cell.GetDisplayValueImpl(a, null, false), Cell.GetDisplayValueImpl(b, null, false), CultureInfo.CurrentCulture, CompareOptions.None);
            return descending ? -c : c;
        }

        public IEnumerator<Row> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
