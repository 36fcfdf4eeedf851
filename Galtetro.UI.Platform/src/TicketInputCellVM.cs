using System.Drawing;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A cell of a ticket as it is shown for a record: its value (the record's value of the
    /// field's column, or the cell's own value or formula result), format, look and borders.
    /// </summary>
    public class TicketInputCellVM
    {
        private TicketBorder _top = new TicketBorder();
        private TicketBorder _bottom = new TicketBorder();
        private TicketBorder _inner = new TicketBorder();

        /// <summary>
        /// The cell showing a title, foot or design cell; the field's value is set by the caller.
        /// </summary>
        public TicketInputCellVM(TableTitleCell cell)
        {
            Value = cell.Value;
            Formula = cell.Formula;
            IsFormulaFromTicket = !string.IsNullOrEmpty(cell.Formula);
            DataFormat = cell.DataFormat;
            var style = (cell.Bold ? FontStyle.Bold : 0) | (cell.Italic ? FontStyle.Italic : 0) | (cell.Underline ? FontStyle.Underline : 0) | (cell.Strikeout ? FontStyle.Strikeout : 0);
            Font = new Font(cell.FontFamily, cell.FontSize, style);
            BackColor = cell.BackColor;
            ForeColor = cell.ForeColor;
            Align = cell.Align;
            Indent = cell.Margin;
            var ticketCell = cell as TicketCell;
            if (ticketCell != null)
            {
                Left = ticketCell.Left;
                Right = ticketCell.Right;
                _top = ticketCell.Top;
                _bottom = ticketCell.Bottom;
                _inner = _top.Width < _bottom.Width ? _top : _bottom;
            }
        }

        public object Value { get; set; }
        public string Formula { get; set; }

        public bool IsFormula
        {
            get { return !string.IsNullOrEmpty(Formula); }
        }

        /// <summary>
        /// Whether the formula is the ticket cell's own rather than the table's.
        /// </summary>
        public bool IsFormulaFromTicket { get; set; }

        /// <summary>
        /// Whether the table cell a field shows holds a value typed over its formula.
        /// </summary>
        public bool IsExistManualInputValue { get; set; }

        public bool IsField { get; set; }

        /// <summary>
        /// The table column a field shows; null for a field whose column is gone, or no field.
        /// </summary>
        public Column Column { get; set; }

        public DataFormat? DataFormat { get; set; }
        public Font Font { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public CellTextAlign Align { get; set; }

        /// <summary>
        /// The indent in pixels.
        /// </summary>
        public int Indent { get; set; }

        public TicketBorder Left { get; set; } = new TicketBorder();
        public TicketBorder Right { get; set; } = new TicketBorder();

        /// <summary>
        /// The top line: the design's on the first of repeated data rows (isFirst), else the
        /// thinner of the design's top and bottom lines, which parts the repeated rows.
        /// </summary>
        public TicketBorder GetTop(bool isFirst)
        {
            return isFirst ? _top : _inner;
        }

        /// <summary>
        /// The bottom line: the design's on the last of repeated data rows (isLast), else the
        /// line that parts them.
        /// </summary>
        public TicketBorder GetBottom(bool isLast)
        {
            return isLast ? _bottom : _inner;
        }

        public object GetDisplayValue()
        {
            return Cell.GetDisplayValueImpl(Value, DataFormat, true);
        }
    }
}
