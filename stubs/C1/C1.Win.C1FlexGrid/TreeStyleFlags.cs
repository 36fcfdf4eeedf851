// Stands in for ComponentOne's C1.Win.C1FlexGrid.TreeStyleFlags: how the outline tree is drawn; Symbols draws the expand/collapse boxes.
using System;

namespace C1.Win.C1FlexGrid
{
    [Flags]
    public enum TreeStyleFlags
    {
        None = 0,
        Symbols = 0x2
    }
}
