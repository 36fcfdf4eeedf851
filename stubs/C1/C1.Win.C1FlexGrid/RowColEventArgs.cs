// Stands in for ComponentOne's C1.Win.C1FlexGrid.RowColEventArgs: the cell of an edit, resize or
// mouse event, with Cancel for the Before* events.
using System;

namespace C1.Win.C1FlexGrid
{
    public class RowColEventArgs : EventArgs
    {
        public RowColEventArgs(int row, int col)
        {
            Row = row;
            Col = col;
        }

        public int Row { get; }
        public int Col { get; }
        public bool Cancel { get; set; }
    }
}
