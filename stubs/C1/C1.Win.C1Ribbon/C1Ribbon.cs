// Stands in for ComponentOne's C1.Win.C1Ribbon.C1Ribbon: the ribbon bar, here a WinForms control
// with a row of tab headers over the groups of the selected tab.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    public class C1Ribbon : Control
    {
        private readonly FlowLayoutPanel _headers = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 26, WrapContents = false };
        private readonly FlowLayoutPanel _body = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
        private RibbonTab _selectedTab;

        public C1Ribbon()
        {
            Tabs = new RibbonTabCollection(this);
            Dock = DockStyle.Top;
            Height = 164;
            Controls.Add(_body);
            Controls.Add(_headers);
        }

        public RibbonTabCollection Tabs { get; }

        public RibbonTab SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                foreach (var tab in Tabs)
                    tab.Header.Checked = tab == value;
                _body.SuspendLayout();
                _body.Controls.Clear();
                if (value != null)
                    foreach (var group in value.Groups)
                        _body.Controls.Add(group.Control);
                _body.ResumeLayout();
            }
        }

        internal void TabAdded(RibbonTab tab)
        {
            _headers.Controls.Add(tab.Header);
            tab.Header.Click += (s, e) => SelectedTab = tab;
            if (_selectedTab == null && tab.Visible)
                SelectedTab = tab;
        }

        /// <summary>
        /// Keeps a visible tab selected when the selected one is hidden.
        /// </summary>
        internal void TabVisibleChanged(RibbonTab tab)
        {
            if (_selectedTab == null || !_selectedTab.Visible)
                SelectedTab = Tabs.FirstOrDefault(t => t.Visible);
        }
    }
}
