// Stands in for ComponentOne's C1.Win.C1Ribbon.RibbonGroup: a titled box of ribbon items.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    public class RibbonGroup
    {
        private readonly FlowLayoutPanel _items = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = true, FlowDirection = FlowDirection.LeftToRight };
        private bool _visible = true;
        private readonly Label _caption = new Label { Dock = DockStyle.Bottom, Height = 16, TextAlign = ContentAlignment.MiddleCenter };

        public RibbonGroup()
        {
            Items = new RibbonItemCollection(this, _items);
            Control = new Panel { Height = 130, Width = 120, Margin = new Padding(2), BorderStyle = BorderStyle.FixedSingle };
            Control.Controls.Add(_items);
            Control.Controls.Add(_caption);
        }

        public RibbonGroup(string text) : this()
        {
            Text = text;
        }

        internal Panel Control { get; }

        public RibbonItemCollection Items { get; }

        public string Text
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }

        public Image Image { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Control.Visible = value;
            }
        }

        public bool Enabled
        {
            get { return Control.Enabled; }
            set { Control.Enabled = value; }
        }

        /// <summary>
        /// Widens the box to the items it holds.
        /// </summary>
        internal void Relayout()
        {
            int width = 8;
            foreach (var item in Items)
                width += item.Control.Width + item.Control.Margin.Horizontal;
            Control.Width = System.Math.Max(60, System.Math.Min(width / 2 + 40, width));
        }
    }

    public class RibbonGroupCollection : Collection<RibbonGroup>
    {
    }

    /// <summary>
    /// The items of a group or tool bar; adding one places its control in the owner's panel.
    /// </summary>
    public class RibbonItemCollection : Collection<RibbonItem>
    {
        private readonly RibbonGroup _group;
        private readonly Control _panel;

        internal RibbonItemCollection(RibbonGroup group, Control panel)
        {
            _group = group;
            _panel = panel;
        }

        protected override void InsertItem(int index, RibbonItem item)
        {
            base.InsertItem(index, item);
            item.Group = _group;
            _panel.Controls.Add(item.Control);
            _panel.Controls.SetChildIndex(item.Control, index);
            _group?.Relayout();
        }
    }
}
