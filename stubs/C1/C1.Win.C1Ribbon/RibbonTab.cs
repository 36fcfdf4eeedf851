// Stands in for ComponentOne's C1.Win.C1Ribbon.RibbonTab: a ribbon page, its header and groups.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    public class RibbonTab
    {
        private bool _visible = true;

        public RibbonTab()
        {
            Groups = new RibbonGroupCollection();
            Header = new CheckBox { Appearance = Appearance.Button, AutoSize = true, AutoCheck = false, FlatStyle = FlatStyle.Flat };
        }

        public RibbonTab(string text) : this()
        {
            Text = text;
        }

        internal CheckBox Header { get; }

        internal C1Ribbon Ribbon { get; set; }

        public RibbonGroupCollection Groups { get; }

        public string Text
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Header.Visible = value;
                Ribbon?.TabVisibleChanged(this);
            }
        }
    }

    public class RibbonTabCollection : Collection<RibbonTab>
    {
        private readonly C1Ribbon _owner;

        internal RibbonTabCollection(C1Ribbon owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, RibbonTab item)
        {
            base.InsertItem(index, item);
            item.Ribbon = _owner;
            _owner.TabAdded(item);
        }
    }
}
