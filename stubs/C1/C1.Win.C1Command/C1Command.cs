// Stands in for ComponentOne's C1.Win.C1Command.C1Command: a command with a text, an image and a
// state, shown through links in menus and toolbars, which ask its state before showing it.
using System;
using System.ComponentModel;
using System.Drawing;

namespace C1.Win.C1Command
{
    public class C1Command : Component
    {
        public string Text { get; set; }
        public Image Image { get; set; }
        private bool _visible = true;

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Raised when Visible changes, so that the toolbars showing the command lay out again.</summary>
        internal event EventHandler VisibleChanged;
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }

        /// <summary>Each click flips Checked before the Click handlers run.</summary>
        public bool CheckAutoToggle { get; set; }

        public object UserData { get; set; }

        public event ClickEventHandler Click;
        public event CommandStateQueryEventHandler CommandStateQuery;

        /// <summary>
        /// Asks the CommandStateQuery handlers for the state; they start from the current state
        /// and what they change on the event is kept. A handler may set the command itself
        /// instead, so a value the event leaves as it started does not overwrite the command's.
        /// </summary>
        internal void QueryState()
        {
            var handler = CommandStateQuery;
            if (handler == null)
                return;
            var e = new CommandStateQueryEventArgs(Visible, Enabled, Checked);
            bool visible = e.Visible, enabled = e.Enabled, isChecked = e.Checked;
            handler(this, e);
            if (e.Visible != visible)
                Visible = e.Visible;
            if (e.Enabled != enabled)
                Enabled = e.Enabled;
            if (e.Checked != isChecked)
                Checked = e.Checked;
        }

        /// <summary>Runs the command as a click on one of its links does.</summary>
        internal void Invoke()
        {
            if (!Enabled)
                return;
            if (CheckAutoToggle)
                Checked = !Checked;
            Click?.Invoke(this, new ClickEventArgs());
        }
    }
}
