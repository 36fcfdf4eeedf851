using System.Collections.Generic;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A row of commands inside a group, shown side by side; a state change reaches each of them.
    /// </summary>
    public class AppCommandToolbar : AppCommand
    {
        public AppCommandToolbar(params AppCommand[] commands)
        {
            Commands = new List<AppCommand>(commands);
        }

        public List<AppCommand> Commands { get; }

        protected override RibbonItem CreateRibbonItem()
        {
            var toolBar = new RibbonToolBar();
            foreach (var command in Commands)
            {
                if (command.RibbonItem == null)
                    command.GenerateRibbonItem();
                toolBar.Items.Add(command.RibbonItem);
            }
            return toolBar;
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            foreach (var command in Commands)
                command.OnAppStateChanged(state);
        }
    }
}
