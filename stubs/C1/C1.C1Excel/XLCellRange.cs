// Stands in for ComponentOne's C1.C1Excel.XLCellRange: a block of cells, rows and columns from 0.
namespace C1.C1Excel
{
    public class XLCellRange
    {
        public XLCellRange(int rowFrom, int rowTo, int colFrom, int colTo)
        {
            RowFrom = rowFrom;
            RowTo = rowTo;
            ColumnFrom = colFrom;
            ColumnTo = colTo;
        }

        public int RowFrom { get; }
        public int RowTo { get; }
        public int ColumnFrom { get; }
        public int ColumnTo { get; }

        internal bool Intersects(XLCellRange other)
        {
            return RowFrom <= other.RowTo && other.RowFrom <= RowTo && ColumnFrom <= other.ColumnTo && other.ColumnFrom <= ColumnTo;
        }
    }
}
