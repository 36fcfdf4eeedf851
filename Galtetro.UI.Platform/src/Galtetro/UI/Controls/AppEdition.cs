using System.Collections.Generic;
using C1.Win.C1Ribbon;
using Galtetro.UI.Platform;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// An edition of the program: the ribbon it shows and the tabs on it. A view change reaches
    /// every tab, and through them every group and command.
    /// </summary>
    public abstract class AppEdition
    {
        public C1Ribbon Ribbon { get; } = new C1Ribbon();

        public List<AppCommandTab> Tabs { get; } = new List<AppCommandTab>();

        protected void AddTab(AppCommandTab tab)
        {
            Tabs.Add(tab);
            Ribbon.Tabs.Add(tab.GenerateRibbonTab());
        }

        public void OnAppStateChanged(AppState state)
        {
            foreach (var tab in Tabs)
                tab.OnAppStateChanged(state);
        }
    }
}
