using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A line between two commands of a group.
    /// </summary>
    public class AppCommandSeparator : AppCommand
    {
        protected override RibbonItem CreateRibbonItem()
        {
            return new RibbonSeparator();
        }
    }
}
