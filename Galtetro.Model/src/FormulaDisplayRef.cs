using System;
using System.Collections.Generic;
using System.Drawing;

namespace Galtetro.Model
{
    /// <summary>
    /// A reference in the formula being edited: its kind and the table, cell (Cell2 the other
    /// corner of a Set), column or title/foot cell (1-based) it points at, and the colour it is
    /// outlined with.
    /// </summary>
    public class FormulaDisplayRef
    {
        public FormulaDisplayRefKind Kind { get; set; }

        public Table Table { get; set; }

        public Cell Cell { get; set; }

        public Cell Cell2 { get; set; }

        public Column Column { get; set; }

        public int TitleOrFootRow { get; set; }

        public int TitleOrFootCol { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// Start and length of each place the reference stands in the formula text.
        /// </summary>
        public List<Tuple<int, int>> Intervals { get; set; }
    }
}
