using System.Collections.Generic;
using C1.Win.C1Ribbon;
using Galtetro.UI.Platform;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A ribbon tab: its groups, shown or hidden by the tab as the main window's view changes.
    /// </summary>
    public class AppCommandTab
    {
        private readonly string _text;
        private bool _visible = true;

        public AppCommandTab()
        {
        }

        /// <summary>
        /// A tab that only holds groups, with its title.
        /// </summary>
        public AppCommandTab(string text)
        {
            _text = text;
        }

        public List<AppCommandGroup> Groups { get; } = new List<AppCommandGroup>();

        public virtual string Text
        {
            get { return _text; }
        }

        public RibbonTab RibbonTab { get; private set; }

        /// <summary>
        /// Whether the tab hides while nothing is open (MainFormView.None), its groups acting on
        /// an open table or document.
        /// </summary>
        public bool HiddenWithNothingOpen { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (RibbonTab != null)
                    RibbonTab.Visible = value;
            }
        }

        public RibbonTab GenerateRibbonTab()
        {
            RibbonTab = new RibbonTab(Text) { Visible = _visible };
            foreach (var group in Groups)
                RibbonTab.Groups.Add(group.GenerateRibbonGroup());
            return RibbonTab;
        }

        public virtual void OnAppStateChanged(AppState state)
        {
            foreach (var group in Groups)
                group.OnAppStateChanged(state);
            if (HiddenWithNothingOpen)
                Visible = state.ViewKind != MainFormView.None;
        }
    }
}
