using System.Collections.Generic;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Keeps the parts of the window that follow the theme.
    /// </summary>
    public class ThemeManager
    {
        static readonly ThemeManager _instance = new ThemeManager();
        readonly List<ISetTheme> _targets = new List<ISetTheme>();

        public static ThemeManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Adds a part that follows the theme; the theme is chosen once at start, so the parts
        /// are only kept.
        /// </summary>
        public void Register(ISetTheme target)
        {
            if (!_targets.Contains(target))
                _targets.Add(target);
        }
    }
}
