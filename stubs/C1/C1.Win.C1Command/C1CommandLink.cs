// Stands in for ComponentOne's C1.Win.C1Command.C1CommandLink: places a command in a menu or a
// toolbar, with a separator before it when Delimiter is set.
using System.Drawing;

namespace C1.Win.C1Command
{
    public class C1CommandLink
    {
        public C1CommandLink()
        {
        }

        public C1CommandLink(C1Command command)
        {
            Command = command;
        }

        public C1Command Command { get; set; }
        public bool Delimiter { get; set; }
        public ButtonLookFlags ButtonLook { get; set; }

        /// <summary>The command's text.</summary>
        public string Text => Command?.Text;

        /// <summary>A link shows while its command is visible.</summary>
        public bool Visible => Command != null && Command.Visible;

        /// <summary>Where the toolbar holding the link has placed it; empty elsewhere.</summary>
        public Rectangle Bounds { get; internal set; }

        public ItemStateEnum State { get; internal set; }
    }
}
