using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// The foot under a table body (maker, checker, notes): a small grid of title cells with its
    /// own columns, rows and merges, stored as text with the table. Callers mark the table
    /// dirty (TagFootDirty) after a change.
    /// </summary>
    public class TableFoot
    {
        public const int DefaultRowHeight = 24;

        /// <summary>
        /// The most rows a foot may have.
        /// </summary>
        public const int MaxRows = 20;

        public TableFoot()
        {
        }

        public TableFoot(Table table)
        {
            Table = table;
        }

        [JsonIgnore]
        public Table Table { get; internal set; }

        public List<TableFootRow> Rows { get; set; } = new List<TableFootRow>();

        public List<TableFootColumn> Columns { get; set; } = new List<TableFootColumn>();

        public List<TicketMerge> Merges { get; set; } = new List<TicketMerge>();

        [JsonIgnore]
        public bool CanAddRow
        {
            get { return Rows.Count < MaxRows; }
        }

        public TableTitleCell GetCell(int row, int col)
        {
            return Rows[row].Cells[col];
        }

        /// <summary>
        /// The index of the last row with a value or formula in some cell; -1 when all are empty.
        /// </summary>
        public int GetLastNonEmptyRow()
        {
            for (int r = Rows.Count - 1; r >= 0; r--)
            {
                if (Rows[r].Cells.Any(c => !string.IsNullOrEmpty(c.Value?.ToString()) || !string.IsNullOrEmpty(c.Formula)))
                    return r;
            }
            return -1;
        }

        public void AppendRow(bool? copyStyle = null)
        {
            InsertRow(Rows.Count, copyStyle ?? false);
        }

        /// <summary>
        /// Inserts an empty row before index; with copyStyle the cells take the look of the row
        /// above (or below at the top). Throws InvalidOperationException when the foot is full.
        /// </summary>
        public void InsertRow(int index, bool copyStyle)
        {
            if (!CanAddRow)
                throw new InvalidOperationException($"表底最多{MaxRows}行");
            if (Columns.Count == 0)
                Columns.Add(new TableFootColumn());
            index = Math.Max(0, Math.Min(index, Rows.Count));
            var row = new TableFootRow();
            var model = Rows.Count == 0 ? null : Rows[index > 0 ? index - 1 : 0];
            for (int c = 0; c < Columns.Count; c++)
            {
                var cell = copyStyle && model != null ? model.Cells[c].Clone() : new TableTitleCell();
                cell.Value = string.Empty;
                cell.Formula = null;
                cell.Comment = null;
                row.Cells.Add(cell);
            }
            if (model != null)
                row.Height = model.Height;
            Rows.Insert(index, row);
            foreach (var m in Merges)
            {
                if (m.TopRow >= index) m.TopRow++;
                if (m.BottomRow >= index) m.BottomRow++;
            }
        }

        public void RemoveRow(int index, int count)
        {
            count = Math.Min(count, Rows.Count - index);
            Rows.RemoveRange(index, count);
            int last = index + count - 1;
            Merges.RemoveAll(m => m.TopRow >= index && m.BottomRow <= last);
            foreach (var m in Merges)
            {
                m.TopRow = Shift(m.TopRow, index, count);
                m.BottomRow = Shift(m.BottomRow, index, count) - (m.BottomRow >= index && m.BottomRow <= last ? 1 : 0);
            }
            Merges.RemoveAll(m => m.BottomRow < m.TopRow || (m.TopRow == m.BottomRow && m.LeftColumn == m.RightColumn));
        }

        /// <summary>
        /// Inserts a column before index with the average width of the others, then fits the
        /// columns to the panel less the table's first column.
        /// </summary>
        public void InsertColumn(int index, int panelWidth, int firstColumnWidth)
        {
            index = Math.Max(0, Math.Min(index, Columns.Count));
            int width = Columns.Count == 0 ? 100 : (int)Columns.Average(c => c.Width);
            Columns.Insert(index, new TableFootColumn { Width = width });
            foreach (var row in Rows)
                row.Cells.Insert(index, new TableTitleCell());
            foreach (var m in Merges)
            {
                if (m.LeftColumn >= index) m.LeftColumn++;
                if (m.RightColumn >= index) m.RightColumn++;
            }
            Resize(panelWidth - firstColumnWidth);
        }

        /// <summary>
        /// Removes count columns from index; the last column always stays.
        /// </summary>
        public void RemoveColumn(int index, int count, int panelWidth, int firstColumnWidth)
        {
            count = Math.Min(count, Math.Min(Columns.Count - index, Columns.Count - 1));
            if (count <= 0)
                return;
            Columns.RemoveRange(index, count);
            foreach (var row in Rows)
                row.Cells.RemoveRange(index, count);
            int last = index + count - 1;
            Merges.RemoveAll(m => m.LeftColumn >= index && m.RightColumn <= last);
            foreach (var m in Merges)
            {
                m.LeftColumn = Shift(m.LeftColumn, index, count);
                m.RightColumn = Shift(m.RightColumn, index, count) - (m.RightColumn >= index && m.RightColumn <= last ? 1 : 0);
            }
            Merges.RemoveAll(m => m.RightColumn < m.LeftColumn || (m.TopRow == m.BottomRow && m.LeftColumn == m.RightColumn));
            Resize(panelWidth - firstColumnWidth);
        }

        /// <summary>
        /// Gives count columns from col the width newWidth, as their share and as their display
        /// width; the other columns keep theirs. Returns whether any width changed.
        /// </summary>
        public bool ResizeColumn(int col, int count, int newWidth, int panelWidth, int firstColumnWidth)
        {
            bool changed = false;
            for (int c = col; c < Math.Min(col + count, Columns.Count); c++)
            {
                if (Columns[c].WidthDisplay != newWidth)
                    changed = true;
                Columns[c].Width = Math.Max(1, newWidth);
                Columns[c].WidthDisplay = Columns[c].Width;
            }
            return changed;
        }

        public void IncreaseColumnWidth(int col, int count, int delta, int panelWidth, int firstColumnWidth)
        {
            for (int c = col; c < Math.Min(col + count, Columns.Count); c++)
                ResizeColumn(c, 1, Columns[c].WidthDisplay + delta, panelWidth, firstColumnWidth);
        }

        public void DecreaseColumnWidth(int col, int count, int delta, int panelWidth, int firstColumnWidth)
        {
            IncreaseColumnWidth(col, count, -delta, panelWidth, firstColumnWidth);
        }

        /// <summary>
        /// Gives count columns from col the same width, their average.
        /// </summary>
        public void UnifyColumnWidth(int col, int count)
        {
            var range = Columns.Skip(col).Take(count).ToList();
            if (range.Count == 0)
                return;
            int width = (int)range.Average(c => c.Width);
            foreach (var c in range)
                c.Width = width;
        }

        /// <summary>
        /// Shares the total width among the columns in proportion to their widths.
        /// </summary>
        public void Resize(int totalWidth)
        {
            int sum = Columns.Sum(c => Math.Max(1, c.Width));
            int used = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                int w = i == Columns.Count - 1 ? totalWidth - used : totalWidth * Math.Max(1, Columns[i].Width) / sum;
                Columns[i].WidthDisplay = Math.Max(1, w);
                used += w;
            }
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Replaces this foot's rows, columns and merges with those of the text; empty text
        /// empties the foot.
        /// </summary>
        public void Deserialize(string text)
        {
            var other = string.IsNullOrEmpty(text) ? new TableFoot() : JsonConvert.DeserializeObject<TableFoot>(text);
            Rows = other.Rows;
            Columns = other.Columns;
            Merges = other.Merges;
        }

        private static int Shift(int index, int removedAt, int removedCount)
        {
            if (index < removedAt)
                return index;
            return index >= removedAt + removedCount ? index - removedCount : removedAt;
        }
    }
}
