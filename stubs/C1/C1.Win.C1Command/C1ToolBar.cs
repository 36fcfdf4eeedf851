// Stands in for ComponentOne's C1.Win.C1Command.C1ToolBar: a control that lays out its command
// links as buttons in a row (or a column), paints them and runs their commands when clicked.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public class C1ToolBar : Control
    {
        private const int Pad = 4;
        private const int DelimiterSize = 7;
        private C1CommandLink _current;
        private bool _pressed;
        private readonly ToolTip _toolTip = new ToolTip();
        private C1ContextMenu _dropDown;

        public C1ToolBar()
        {
            CommandLinks = new C1CommandLinks(() => { WatchCommands(); PerformLayout(); Invalidate(); });
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            AutoSize = true;
        }

        public C1CommandLinks CommandLinks { get; }

        /// <summary>
        /// A command shown or hidden from code shows or hides its button at once.
        /// </summary>
        private void WatchCommands()
        {
            foreach (C1CommandLink link in CommandLinks)
            {
                if (link.Command == null)
                    continue;
                link.Command.VisibleChanged -= Command_VisibleChanged;
                link.Command.VisibleChanged += Command_VisibleChanged;
            }
        }

        private void Command_VisibleChanged(object sender, EventArgs e)
        {
            PerformLayout();
            Invalidate();
        }

        /// <summary>Buttons run left to right when true, top to bottom when false.</summary>
        public bool Horizontal { get; set; } = true;

        /// <summary>The least width (or height, across a vertical bar) of a button.</summary>
        public int MinButtonSize { get; set; }

        /// <summary>What the buttons of a vertical toolbar show where the link says nothing.</summary>
        public ButtonLookFlags ButtonLookVert { get; set; } = ButtonLookFlags.Image;

        /// <summary>No separator is drawn before the first button shown.</summary>
        public bool HideFirstDelimiter { get; set; }

        public bool ShowToolTips { get; set; } = true;

        /// <summary>Raised when the link under the mouse changes; the link is null off the buttons.</summary>
        public event EventHandler<CommandLinkEventArgs> CurrentLinkChanged;

        private ButtonLookFlags LookOf(C1CommandLink link)
        {
            if (link.ButtonLook != ButtonLookFlags.Default)
                return link.ButtonLook;
            if (!Horizontal)
                return ButtonLookVert;
            return link.Command.Image != null ? ButtonLookFlags.Image : ButtonLookFlags.Text;
        }

        private Size MeasureLink(C1CommandLink link)
        {
            ButtonLookFlags look = LookOf(link);
            Image image = (look & ButtonLookFlags.Image) != 0 ? link.Command.Image : null;
            string text = (look & ButtonLookFlags.Text) != 0 ? link.Command.Text : null;
            Size textSize = string.IsNullOrEmpty(text) ? Size.Empty : TextRenderer.MeasureText(text, Font);
            Size imageSize = image == null ? Size.Empty : image.Size;
            int w, h;
            if (!Horizontal)
            {
                // Image above text in a vertical toolbar.
                w = Math.Max(textSize.Width, imageSize.Width);
                h = textSize.Height + imageSize.Height + (image != null && textSize.Height > 0 ? Pad : 0);
            }
            else
            {
                w = textSize.Width + imageSize.Width + (image != null && textSize.Width > 0 ? Pad : 0);
                h = Math.Max(textSize.Height, imageSize.Height);
            }
            return new Size(w + 2 * Pad, h + 2 * Pad);
        }

        /// <summary>
        /// Places the visible links, each command's state asked first, and returns the size they
        /// take; hidden links get empty bounds.
        /// </summary>
        private Size LayoutLinks()
        {
            int pos = 0, across = 0;
            bool first = true;
            foreach (C1CommandLink link in CommandLinks)
            {
                link.Bounds = Rectangle.Empty;
                if (link.Command == null)
                    continue;
                link.Command.QueryState();
                if (!link.Command.Visible)
                    continue;
                if (link.Delimiter && !(first && HideFirstDelimiter))
                    pos += DelimiterSize;
                first = false;
                Size size = MeasureLink(link);
                if (Horizontal)
                {
                    size.Width = Math.Max(size.Width, MinButtonSize);
                    link.Bounds = new Rectangle(pos, 0, size.Width, Math.Max(size.Height, ClientSize.Height));
                    pos += size.Width;
                    across = Math.Max(across, size.Height);
                }
                else
                {
                    size.Height = Math.Max(size.Height, MinButtonSize);
                    link.Bounds = new Rectangle(0, pos, Math.Max(size.Width, ClientSize.Width), size.Height);
                    pos += size.Height;
                    across = Math.Max(across, size.Width);
                }
            }
            // Buttons are laid out in one row or column with no wrapping and no overflow
            // drop-down, so buttons past the control's edge are just clipped; the real C1ToolBar
            // offers buttons that do not fit through an overflow drop-down.
            return Horizontal ? new Size(pos, across) : new Size(across, pos);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return LayoutLinks();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Size size = LayoutLinks();
            if (!AutoSize || Dock == DockStyle.Fill)
                return;
            // A docked toolbar keeps the length its dock gives it.
            if (Dock == DockStyle.Top || Dock == DockStyle.Bottom)
                size.Width = Width;
            else if (Dock == DockStyle.Left || Dock == DockStyle.Right)
                size.Height = Height;
            Size = size;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            LayoutLinks();
            bool first = true;
            foreach (C1CommandLink link in CommandLinks)
            {
                Rectangle r = link.Bounds;
                if (r.IsEmpty)
                    continue;
                if (link.Delimiter && !(first && HideFirstDelimiter))
                {
                    if (Horizontal)
                        e.Graphics.DrawLine(SystemPens.ControlDark, r.Left - DelimiterSize / 2, r.Top + Pad, r.Left - DelimiterSize / 2, r.Bottom - Pad);
                    else
                        e.Graphics.DrawLine(SystemPens.ControlDark, r.Left + Pad, r.Top - DelimiterSize / 2, r.Right - Pad, r.Top - DelimiterSize / 2);
                }
                first = false;
                DrawLink(e.Graphics, link);
            }
        }

        private void DrawLink(Graphics g, C1CommandLink link)
        {
            Rectangle r = link.Bounds;
            C1Command cmd = link.Command;
            bool enabled = Enabled && cmd.Enabled;
            if (enabled && (link.State != ItemStateEnum.Normal || cmd.Checked))
            {
                Color back = link.State == ItemStateEnum.Pressed || cmd.Checked ? SystemColors.ControlDark : SystemColors.ControlLight;
                using (var brush = new SolidBrush(back))
                    g.FillRectangle(brush, r);
                g.DrawRectangle(SystemPens.Highlight, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
            ButtonLookFlags look = LookOf(link);
            Image image = (look & ButtonLookFlags.Image) != 0 ? cmd.Image : null;
            string text = (look & ButtonLookFlags.Text) != 0 ? cmd.Text : null;
            Rectangle content = Rectangle.Inflate(r, -Pad, -Pad);
            if (image != null)
            {
                Point at = Horizontal && !string.IsNullOrEmpty(text)
                    ? new Point(content.Left, content.Top + (content.Height - image.Height) / 2)
                    : new Point(content.Left + (content.Width - image.Width) / 2, content.Top);
                if (enabled)
                    g.DrawImage(image, new Rectangle(at, image.Size));
                else
                    ControlPaint.DrawImageDisabled(g, image, at.X, at.Y, BackColor);
                if (Horizontal)
                    content = Rectangle.FromLTRB(at.X + image.Width + Pad, content.Top, content.Right, content.Bottom);
                else
                    content = Rectangle.FromLTRB(content.Left, at.Y + image.Height + Pad, content.Right, content.Bottom);
            }
            if (!string.IsNullOrEmpty(text))
            {
                TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                TextRenderer.DrawText(g, text, Font, content, enabled ? ForeColor : SystemColors.GrayText, flags);
            }
        }

        private C1CommandLink LinkAt(Point p)
        {
            foreach (C1CommandLink link in CommandLinks)
                if (!link.Bounds.IsEmpty && link.Bounds.Contains(p))
                    return link;
            return null;
        }

        private void SetCurrent(C1CommandLink link)
        {
            if (link == _current)
                return;
            if (_current != null)
                _current.State = ItemStateEnum.Normal;
            _current = link;
            if (link != null)
                link.State = _pressed ? ItemStateEnum.Pressed : ItemStateEnum.Hot;
            if (ShowToolTips)
                _toolTip.SetToolTip(this, link?.Text);
            Invalidate();
            CurrentLinkChanged?.Invoke(this, new CommandLinkEventArgs(link));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetCurrent(LinkAt(e.Location));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _pressed = false;
            SetCurrent(null);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || _current == null)
                return;
            _pressed = true;
            _current.State = ItemStateEnum.Pressed;
            Invalidate();
        }

        /// <summary>
        /// A click on a button runs its command; a menu command drops its links down under the
        /// button.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_pressed)
                return;
            _pressed = false;
            C1CommandLink link = LinkAt(e.Location);
            if (_current != null)
                _current.State = link == _current ? ItemStateEnum.Hot : ItemStateEnum.Normal;
            Invalidate();
            if (link == null || link != _current || !link.Command.Enabled)
                return;
            var menu = link.Command as C1CommandMenu;
            if (menu == null)
            {
                link.Command.Invoke();
                Invalidate();
                return;
            }
            if (_dropDown == null)
                _dropDown = new C1ContextMenu();
            _dropDown.CommandLinks.Clear();
            _dropDown.CommandLinks.AddRange(menu.CommandLinks);
            menu.OnPopup();
            _dropDown.ShowContextMenu(this, Horizontal ? new Point(link.Bounds.Left, link.Bounds.Bottom) : new Point(link.Bounds.Right, link.Bounds.Top));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
                _dropDown?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
