// Stands in for ComponentOne's C1.Win.C1FlexGrid.DrawCellFlags: the parts OwnerDrawCellEventArgs.DrawCell draws.
using System;

namespace C1.Win.C1FlexGrid
{
    [Flags]
    public enum DrawCellFlags
    {
        Background = 1,
        Border = 2,
        Content = 4,
        All = Background | Border | Content
    }
}
