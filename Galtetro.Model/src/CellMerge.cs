namespace Galtetro.Model
{
    /// <summary>
    /// A merged range of a table, held by its corner cells: the range follows its cells when rows
    /// and columns are inserted, removed or moved. The top-left cell holds the value.
    /// </summary>
    public class CellMerge
    {
        public CellMerge(Cell topLeft, Cell bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public Cell TopLeft { get; internal set; }

        public Cell BottomRight { get; internal set; }

        public int Top { get { return TopLeft.Row.Index; } }
        public int Left { get { return TopLeft.Column.Index; } }
        public int Bottom { get { return BottomRight.Row.Index; } }
        public int Right { get { return BottomRight.Column.Index; } }

        public bool Contains(int row, int col)
        {
            return row >= Top && row <= Bottom && col >= Left && col <= Right;
        }

        public bool ContainsAndNotTopLeft(Cell cell)
        {
            return cell != TopLeft && Contains(cell.Row.Index, cell.Column.Index);
        }

        public bool Intersects(int top, int left, int bottom, int right)
        {
            return top <= Bottom && bottom >= Top && left <= Right && right >= Left;
        }
    }
}
