using System;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// What the font size box holds: sizes in steps of half a point.
    /// </summary>
    public static class FontSizeComboHost
    {
        public static float ToNearestHalf(float size)
        {
            return (float)(Math.Round(size * 2, MidpointRounding.AwayFromZero) / 2);
        }
    }
}
