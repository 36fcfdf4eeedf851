// Stands in for ComponentOne's C1.Win.C1Command.CommandStateQueryEventArgs: the state a
// CommandStateQuery handler gives its command before the command is shown.
using System;

namespace C1.Win.C1Command
{
    public class CommandStateQueryEventArgs : EventArgs
    {
        internal CommandStateQueryEventArgs(bool visible, bool enabled, bool isChecked)
        {
            Visible = visible;
            Enabled = enabled;
            Checked = isChecked;
        }

        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool Checked { get; set; }
    }
}
