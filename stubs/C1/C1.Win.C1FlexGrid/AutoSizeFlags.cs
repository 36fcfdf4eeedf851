// Stands in for ComponentOne's C1.Win.C1FlexGrid.AutoSizeFlags: options of AutoSizeRows/AutoSizeCols.
using System;

namespace C1.Win.C1FlexGrid
{
    [Flags]
    public enum AutoSizeFlags
    {
        None = 0
    }
}
