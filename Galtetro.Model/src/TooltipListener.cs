using System.Collections.Generic;
using System.Text;

namespace Galtetro.Model
{
    /// <summary>
    /// Collects a formula's display text cut at its references while it is written out, for a
    /// tooltip that links each reference to what it points at.
    /// </summary>
    public class TooltipListener
    {
        /// <summary>
        /// One reference: the text before it (since the previous one), its display text, its
        /// number in the formula and the cell or column it points at (null when it no longer
        /// resolves).
        /// </summary>
        public class FormulaTooltipSegment
        {
            public string PreText { get; set; }

            public string Display { get; set; }

            public int AnchorNumber { get; set; }

            public object Ref { get; set; }
        }

        private int _end;

        public List<FormulaTooltipSegment> Segments { get; } = new List<FormulaTooltipSegment>();

        internal void OnReference(StringBuilder text, string display, object target)
        {
            Segments.Add(new FormulaTooltipSegment { PreText = text.ToString(_end, text.Length - _end), Display = display, AnchorNumber = Segments.Count, Ref = target });
            text.Append(display);
            _end = text.Length;
        }

        /// <summary>
        /// The text after the last reference.
        /// </summary>
        internal string GetTail(string text)
        {
            return text.Substring(_end);
        }
    }
}
