// Stands in for ComponentOne's C1.Win.C1Command.CommandLinkEventArgs: names the link of an event,
// such as the toolbar link under the mouse.
using System;

namespace C1.Win.C1Command
{
    public class CommandLinkEventArgs : EventArgs
    {
        internal CommandLinkEventArgs(C1CommandLink commandLink)
        {
            CommandLink = commandLink;
        }

        public C1CommandLink CommandLink { get; }
    }
}
