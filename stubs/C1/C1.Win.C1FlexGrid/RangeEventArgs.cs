// Stands in for ComponentOne's C1.Win.C1FlexGrid.RangeEventArgs: the old and new range of a
// selection change or scroll, with Cancel for BeforeSelChange.
using System;

namespace C1.Win.C1FlexGrid
{
    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(CellRange oldRange, CellRange newRange)
        {
            OldRange = oldRange;
            NewRange = newRange;
        }

        public CellRange OldRange { get; }
        public CellRange NewRange { get; }
        public bool Cancel { get; set; }
    }
}
