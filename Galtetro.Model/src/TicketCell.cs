using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A cell of a ticket's design grid at (Row, Column): a value or formula as a title cell has,
    /// or a field that shows the record's value of a table column. A formula refers to other
    /// cells of the grid as [A,3] (column letter, 1-based design row), to a range as [A,3:B,5],
    /// and to a column's data rows as [A].
    /// </summary>
    public class TicketCell : TableTitleCell
    {
        public int Row { get; set; }

        public int Column { get; set; }

        /// <summary>
        /// The id of the table column the cell shows; empty for a cell that is not a field.
        /// </summary>
        public Id64 Field { get; set; }

        /// <summary>
        /// In a 混合表, a field whose value groups the table rows into one ticket's detail range.
        /// </summary>
        public bool IsMixRangeTicketKey { get; set; }

        public TicketBorder Left { get; set; } = new TicketBorder();
        public TicketBorder Top { get; set; } = new TicketBorder();
        public TicketBorder Right { get; set; } = new TicketBorder();
        public TicketBorder Bottom { get; set; } = new TicketBorder();

        public bool HasField()
        {
            return Field.Value != 0;
        }
    }
}
