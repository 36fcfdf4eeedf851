using System.Collections.Generic;
using System.Drawing;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A titled group of ribbon commands; a state change reaches each of its commands.
    /// </summary>
    public class AppCommandGroup
    {
        private bool _visible = true;
        private bool _enabled = true;

        public List<AppCommand> Commands { get; } = new List<AppCommand>();

        public virtual string Text
        {
            get { return null; }
        }

        public virtual Image Image
        {
            get { return null; }
        }

        public RibbonGroup RibbonGroup { get; private set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (RibbonGroup != null)
                    RibbonGroup.Visible = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (RibbonGroup != null)
                    RibbonGroup.Enabled = value;
            }
        }

        /// <summary>
        /// Makes the ribbon group once, with an item for each command; a group shared by two tabs
        /// keeps its one ribbon group.
        /// </summary>
        public RibbonGroup GenerateRibbonGroup()
        {
            if (RibbonGroup != null)
                return RibbonGroup;
            RibbonGroup = new RibbonGroup(Text) { Image = Image, Visible = _visible, Enabled = _enabled };
            foreach (var command in Commands)
            {
                if (command.RibbonItem == null)
                    command.GenerateRibbonItem();
                RibbonGroup.Items.Add(command.RibbonItem);
            }
            return RibbonGroup;
        }

        public virtual void OnAppStateChanged(AppState state)
        {
            foreach (var command in Commands)
                command.OnAppStateChanged(state);
        }
    }
}
