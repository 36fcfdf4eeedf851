// Stands in for ComponentOne's C1.Win.C1FlexGrid.StyleElementFlags: the elements a CellStyle defines itself (the rest come from its parent style).
using System;

namespace C1.Win.C1FlexGrid
{
    [Flags]
    public enum StyleElementFlags
    {
        None = 0,
        Font = 0x1,
        BackColor = 0x2,
        ForeColor = 0x4,
        Margins = 0x8,
        Border = 0x10,
        TextAlign = 0x20,
        ImageAlign = 0x40,
        WordWrap = 0x80,
        Display = 0x100,
        Format = 0x200,
        DataType = 0x400,
        DataMap = 0x800,
        Editor = 0x1000
    }
}
