// Stands in for ComponentOne's C1.Win.C1Command.ButtonLookFlags: what a toolbar button shows.
using System;

namespace C1.Win.C1Command
{
    [Flags]
    public enum ButtonLookFlags
    {
        Default = 0,
        Text = 1,
        Image = 2
    }
}
