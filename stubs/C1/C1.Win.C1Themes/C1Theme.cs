// Stands in for ComponentOne's C1.Win.C1Themes.C1Theme: a named set of colours, each found by the
// path of the control part it paints, e.g. @"C1FlexGrid\Styles\Normal\Border\Color".
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.C1Themes
{
    public class C1Theme
    {
        readonly Dictionary<string, Color> _colors;

        public C1Theme(IDictionary<string, Color> colors)
        {
            _colors = new Dictionary<string, Color>(colors);
        }

        /// <summary>The colour at the path, or Color.Empty when the theme sets none there.</summary>
        public Color GetColor(string path)
        {
            Color color;
            return _colors.TryGetValue(path, out color) ? color : Color.Empty;
        }
    }
}
