using System;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Traits of a theme: a background picture behind the window (DesktopLogin), a hatched
    /// background behind the grids (HatchBackground), charts and icons drawn white (WhiteChart), a
    /// white or a dark look (White, Dark), pictures recoloured by the theme (ColorMask__).
    /// </summary>
    [Flags]
    public enum ThemeEnum
    {
        None = 0,
        DesktopLogin = 1,
        HatchBackground = 2,
        WhiteChart = 4,
        White = 8,
        Dark = 16,
        ColorMask__ = 32
    }
}
