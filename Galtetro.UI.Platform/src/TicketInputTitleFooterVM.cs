using System.Collections.Generic;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The title or the foot of a ticket's table as the ticket shows it: rows of cells over its
    /// own columns, with its merged ranges.
    /// </summary>
    public class TicketInputTitleFooterVM
    {
        public TicketInputTitleFooterVM(List<TableFootRow> rows, List<TableFootColumn> columns, List<TicketMerge> merges)
        {
            Rows = rows;
            Columns = columns;
            Merges = merges;
        }

        public List<TableFootRow> Rows { get; private set; }
        public List<TableFootColumn> Columns { get; private set; }
        public List<TicketMerge> Merges { get; private set; }

        public int GetRowHeight(int row)
        {
            return Rows[row].Height;
        }

        /// <summary>
        /// The cell at a row and column; an empty one where the row has fewer cells.
        /// </summary>
        public TicketInputCellVM GetCellVM(int row, int col)
        {
            var cells = Rows[row].Cells;
            return new TicketInputCellVM(col < cells.Count ? cells[col] : new TableTitleCell());
        }
    }
}
