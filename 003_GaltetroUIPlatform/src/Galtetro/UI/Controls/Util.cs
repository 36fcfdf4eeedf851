using System;
using System.Drawing;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Small helpers for colours.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The colour made darker by the fraction given: 0.1 takes a tenth off each component.
        /// </summary>
        public static Color DarkenColor(Color color, double amount)
        {
            Func<int, int> darken = v => (int)Math.Round(v * (1 - amount));
            return Color.FromArgb(color.A, darken(color.R), darken(color.G), darken(color.B));
        }
    }
}
