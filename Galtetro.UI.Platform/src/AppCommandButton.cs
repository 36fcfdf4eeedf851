using System;
using System.Drawing;
using System.Threading.Tasks;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ribbon button: a click runs ClickedTask when a command gives one, else Clicked.
    /// </summary>
    public class AppCommandButton : AppCommand
    {
        public virtual Image LargeIcon
        {
            get { return null; }
        }

        public virtual Image SmallIcon
        {
            get { return null; }
        }

        protected virtual Func<Task> ClickedTask
        {
            get { return null; }
        }

        protected virtual void Clicked()
        {
        }

        protected override RibbonItem CreateRibbonItem()
        {
            var button = new RibbonButton { LargeImage = LargeIcon, SmallImage = SmallIcon ?? LargeIcon };
            button.Click += async (s, e) => await Click();
            return button;
        }

        /// <summary>
        /// Runs the command as a click on its ribbon button does.
        /// </summary>
        public async Task Click()
        {
            var task = ClickedTask;
            if (task != null)
                await task();
            else
                Clicked();
        }
    }
}
