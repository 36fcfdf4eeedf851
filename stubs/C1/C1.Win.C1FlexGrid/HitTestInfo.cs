// Stands in for ComponentOne's C1.Win.C1FlexGrid.HitTestInfo: what C1FlexGrid.HitTest found at a
// point: the row, column and kind of grid part.

namespace C1.Win.C1FlexGrid
{
    public struct HitTestInfo
    {
        internal HitTestInfo(int x, int y, int row, int column, HitTestTypeEnum type)
        {
            X = x;
            Y = y;
            Row = row;
            Column = column;
            Type = type;
        }

        public int X { get; }
        public int Y { get; }
        public int Row { get; }
        public int Column { get; }
        public HitTestTypeEnum Type { get; }
    }
}
