// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellStyleCollection: the grid's named styles
// (C1FlexGrid.Styles). Normal is the root; the built-in ones and those made with Add are based on it.
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public class CellStyleCollection
    {
        readonly C1FlexGridBase _grid;
        readonly Dictionary<string, CellStyle> _styles = new Dictionary<string, CellStyle>();

        internal CellStyleCollection(C1FlexGridBase grid)
        {
            _grid = grid;
            Normal = Add("Normal", null);
            Alternate = Add("Alternate");
            Fixed = Add("Fixed");
            Fixed.BackColor = SystemColors.Control;
            Fixed.ForeColor = SystemColors.ControlText;
            Fixed.TextAlign = TextAlignEnum.CenterCenter;
            Fixed.Border.Color = SystemColors.ControlDark;
            Highlight = Add("Highlight");
            Highlight.BackColor = SystemColors.Highlight;
            Highlight.ForeColor = SystemColors.HighlightText;
            EmptyArea = Add("EmptyArea");
            EmptyArea.BackColor = SystemColors.AppWorkspace;
            SelectedColumnHeader = Add("SelectedColumnHeader", Fixed);
            SelectedColumnHeader.BackColor = Color.FromArgb(0xC4, 0xD8, 0xF0);
            SelectedColumnHeader.ForeColor = SystemColors.ControlText;
        }

        public CellStyle Normal { get; }
        public CellStyle Alternate { get; }
        public CellStyle Fixed { get; }
        public CellStyle Highlight { get; }
        public CellStyle EmptyArea { get; }
        public CellStyle SelectedColumnHeader { get; }

        public CellStyle this[CellStyleEnum style] => _styles[style.ToString()];

        /// <summary>Adds a named style based on Normal, or returns the one of that name.</summary>
        public CellStyle Add(string name)
        {
            return Add(name, Normal);
        }

        public CellStyle Add(string name, CellStyle basedOn)
        {
            CellStyle style;
            if (!_styles.TryGetValue(name, out style))
            {
                style = new CellStyle(_grid, name, basedOn);
                _styles.Add(name, style);
            }
            return style;
        }

        /// <summary>A new unnamed style of a row, column or cell, based on Fixed or Normal.</summary>
        internal CellStyle CreateOwnStyle(bool isFixed)
        {
            return new CellStyle(_grid, string.Empty, isFixed ? Fixed : Normal);
        }
    }
}
