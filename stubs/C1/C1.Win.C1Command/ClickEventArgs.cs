// Stands in for ComponentOne's C1.Win.C1Command.ClickEventArgs: the arguments of C1Command.Click.
using System;

namespace C1.Win.C1Command
{
    public class ClickEventArgs : EventArgs
    {
    }
}
