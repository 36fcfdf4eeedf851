// Stands in for ComponentOne's C1.C1Excel.XLSheet: a named sheet of cells, with its rows,
// columns, merged ranges and print settings.
using System.Collections.Generic;

namespace C1.C1Excel
{
    public class XLSheet
    {
        internal readonly SortedDictionary<long, XLCell> Cells = new SortedDictionary<long, XLCell>();

        internal XLSheet(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public XLRowCollection Rows { get; } = new XLRowCollection();
        public XLColumnCollection Columns { get; } = new XLColumnCollection();
        public XLCellRangeCollection MergedCells { get; } = new XLCellRangeCollection();
        public XLPrintSettings PrintSettings { get; } = new XLPrintSettings();

        /// <summary>The cell at a row and column (from 0), made when first reached.</summary>
        public XLCell this[int row, int col]
        {
            get
            {
                long key = Key(row, col);
                XLCell cell;
                if (!Cells.TryGetValue(key, out cell))
                {
                    cell = new XLCell();
                    Cells.Add(key, cell);
                }
                return cell;
            }
        }

        /// <summary>Keys sort by row, then column.</summary>
        internal static long Key(int row, int col)
        {
            return ((long)row << 20) | (uint)col;
        }
    }
}
