using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's columns. Inserting, removing and moving columns carries each row's cells along
    /// and keeps the merges whole, as RowCollection does for rows.
    /// </summary>
    public class ColumnCollection : IEnumerable<Column>
    {
        private readonly Table _table;
        internal readonly List<Column> Items = new List<Column>();

        internal ColumnCollection(Table table)
        {
            _table = table;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public Column this[int index]
        {
            get { return Items[index]; }
        }

        public Column GetById(Id64 id)
        {
            return Items.FirstOrDefault(c => c.Id == id);
        }

        public Column GetByCaption(string caption)
        {
            return Items.FirstOrDefault(c => c.Caption == caption);
        }

        public IEnumerable<int> Append(int count)
        {
            return Insert(Count, count);
        }

        /// <summary>
        /// Inserts count empty columns before position; returns their indexes.
        /// </summary>
        public IEnumerable<int> Insert(int position, int count)
        {
            var columns = Enumerable.Range(0, count).Select(i => new Column(_table, IdGenerator.Next())).ToList();
            Items.InsertRange(position, columns);
            foreach (var row in _table.Rows)
                row.Cells.InsertRange(position, columns.Select(c => new Cell(row, c, IdGenerator.Next())));
            _table.Renumber();
            _table.TagStructureDirty();
            return Enumerable.Range(position, count).ToList();
        }

        public void Remove(int position, int count)
        {
            _table.AdjustMergesForRemove(false, position, count);
            foreach (var row in _table.Rows)
            {
                foreach (var cell in row.Cells.Skip(position).Take(count))
                    _table.CellPropManager.DicCellAttachments.Remove(cell);
                row.Cells.RemoveRange(position, count);
            }
            foreach (var column in Items.Skip(position).Take(count))
                column.Status = SyncStatus.Removed;
            Items.RemoveRange(position, count);
            _table.Renumber();
            _table.TagStructureDirty();
        }

        /// <summary>
        /// Moves count columns from position so that they come before the column that was at
        /// destination (indexes counted before the move); Count moves them to the end.
        /// </summary>
        public void Move(int position, int count, int destination)
        {
            if (destination >= position && destination <= position + count)
                return;
            _table.DropMergesBrokenByMove(false, position, count, destination);
            int target = destination > position ? destination - count : destination;
            var block = Items.GetRange(position, count);
            Items.RemoveRange(position, count);
            Items.InsertRange(target, block);
            foreach (var row in _table.Rows)
            {
                var cells = row.Cells.GetRange(position, count);
                row.Cells.RemoveRange(position, count);
                row.Cells.InsertRange(target, cells);
            }
            _table.Renumber();
            _table.TagStructureDirty();
        }

        /// <summary>
        /// Shares a total width among the visible columns in proportion to their widths.
        /// </summary>
        public void Resize(int width)
        {
            var visible = Items.Where(c => c.Visible).ToList();
            int sum = visible.Sum(c => System.Math.Max(1, c.Width));
            foreach (var c in visible)
                c.UpdateWidth(System.Math.Max(1, width * System.Math.Max(1, c.Width) / sum));
        }

        public IEnumerator<Column> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
