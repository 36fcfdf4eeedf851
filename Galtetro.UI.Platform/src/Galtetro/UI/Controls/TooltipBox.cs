using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A tip window beside a grid cell: a bold title over a body that is plain text or a small
    /// piece of markup (&lt;b&gt;, &lt;p style="color:…"&gt;, &lt;a href&gt;, &lt;hr&gt;). A click on a link
    /// raises LinkClicked with the href as sender and the object the tag dictionary holds for it.
    /// </summary>
    public class TooltipBox : Form
    {
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            Padding = new Padding(6),
            Location = Point.Empty
        };
        private Dictionary<string, object> _tags = new Dictionary<string, object>();
        private bool _showing;

        public TooltipBox()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = SystemColors.Info;
            Controls.Add(_panel);
        }

        /// <summary>
        /// A balloon stands above the point it tips; otherwise the box hangs below it.
        /// </summary>
        public bool IsBalloon { get; set; }

        public event Action<object, object> LinkClicked;

        protected override bool ShowWithoutActivation => true;

        public void SetText(string title, string body, bool isMarkup)
        {
            _panel.Controls.Clear();
            _panel.Controls.Add(new Label { Text = title, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            if (!isMarkup)
            {
                _panel.Controls.Add(new Label { Text = body, AutoSize = true, MaximumSize = new Size(400, 0) });
                return;
            }
            foreach (var e in XElement.Parse(body).Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "b":
                        _panel.Controls.Add(new Label { Text = e.Value, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
                        break;
                    case "hr":
                        _panel.Controls.Add(new Label { AutoSize = false, Height = 1, Width = 300, BackColor = SystemColors.ControlDark });
                        break;
                    default:
                        _panel.Controls.Add(Paragraph(e));
                        break;
                }
            }
        }

        /// <summary>
        /// One paragraph as a link label: the text of its nodes in order, each &lt;a&gt; a link
        /// carrying its href.
        /// </summary>
        private LinkLabel Paragraph(XElement p)
        {
            var label = new LinkLabel { AutoSize = true, MaximumSize = new Size(400, 0) };
            var text = "";
            var links = new List<Tuple<int, int, string>>();
            foreach (var node in p.Nodes())
            {
                var a = node as XElement;
                var s = a != null ? a.Value : (node as XText)?.Value ?? "";
                if (a != null && a.Name.LocalName == "a")
                    links.Add(Tuple.Create(text.Length, s.Length, (string)a.Attribute("href")));
                text += s;
            }
            label.Text = text;
            label.Links.Clear();
            foreach (var l in links.Where(l => l.Item2 > 0))
                label.Links.Add(l.Item1, l.Item2, l.Item3);
            var style = (string)p.Attribute("style");
            if (style != null && style.StartsWith("color:"))
                label.ForeColor = Color.FromName(style.Substring("color:".Length).Trim());
            label.LinkClicked += (s, e) =>
            {
                var href = (string)e.Link.LinkData;
                object tag;
                _tags.TryGetValue(href, out tag);
                LinkClicked?.Invoke(href, tag);
            };
            return label;
        }

        public void SetTagDic(Dictionary<string, object> tags)
        {
            _tags = tags ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Shows the box at <paramref name="point"/>, in the client coordinates of <paramref name="control"/>.
        /// </summary>
        public void Show(Control control, Point point)
        {
            ClientSize = _panel.GetPreferredSize(Size.Empty);
            var p = control.PointToScreen(point);
            // Hanging, the box also clears the pointer: under it, the control would lose the
            // mouse to the box and hide it, then show it again, over and over.
            Location = IsBalloon ? new Point(p.X, p.Y - Height) : new Point(p.X, Math.Max(p.Y, MousePosition.Y + SystemInformation.CursorSize.Height));
            if (!Visible)
            {
                // Mono gives the focus to a form it shows: it goes back to the form's active
                // control, and a Hide that the control's losing it asks for meanwhile is not done.
                var form = control.FindForm();
                var active = form?.ActiveControl;
                _showing = true;
                try
                {
                    Show(form);
                    active?.Focus();
                }
                finally
                {
                    _showing = false;
                }
            }
        }

        protected override void SetVisibleCore(bool value)
        {
            if (value || !_showing)
                base.SetVisibleCore(value);
        }
    }
}
