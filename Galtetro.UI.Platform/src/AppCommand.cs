/*
 * Keeps Visible and Enabled in fields so they can be set before the ribbon item exists;
 * GenerateRibbonItem gets the item from the subclass's CreateRibbonItem and copies the text,
 * tooltip and both flags onto it.
 */
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Base of every ribbon command: what a group holds. A command makes its ribbon item once
    /// (GenerateRibbonItem) and keeps Visible and Enabled on it.
    /// </summary>
    public abstract class AppCommand
    {
        private bool _visible = true;
        private bool _enabled = true;

        public virtual string Text
        {
            get { return null; }
        }

        protected virtual string Tooltip
        {
            get { return null; }
        }

        public RibbonItem RibbonItem { get; protected set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                // Until GenerateRibbonItem runs there is no item, so the value is only stored and
                // is applied when the item is made.
                if (RibbonItem != null)
                    RibbonItem.Visible = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (RibbonItem != null)
                    RibbonItem.Enabled = value;
            }
        }

        protected abstract RibbonItem CreateRibbonItem();

        public virtual void GenerateRibbonItem()
        {
            RibbonItem = CreateRibbonItem();
            // A null Text keeps whatever text CreateRibbonItem gave the item, but the tooltip is
            // set even when it is null.
            if (Text != null)
                RibbonItem.Text = Text;
            RibbonItem.ToolTip = Tooltip;
            RibbonItem.Visible = _visible;
            RibbonItem.Enabled = _enabled;
        }

        public virtual void OnAppStateChanged(AppState state)
        {
        }
    }
}
