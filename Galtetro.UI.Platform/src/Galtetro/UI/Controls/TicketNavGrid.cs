using System.Collections.Generic;
using System.Linq;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The navigation tree of a ticket's records: the table navigation tree over the ticket's
    /// table, by the chosen columns (Nav). It moves no table grid; the column picker shows it as
    /// a preview.
    /// </summary>
    public class TicketNavGrid : TableNavGrid
    {
        private TicketTable _ticket;

        public TicketNavGrid() : base(new C1FlexGridEx())
        {
        }

        /// <summary>
        /// Whether right-clicking the tree offers the order of its values; off in the preview.
        /// </summary>
        public bool ShowSortingOrderContextMenu { get; set; } = true;

        /// <summary>
        /// Whether the ticket's table has a column formula that fills its rows.
        /// </summary>
        public bool IsHasFillingFormula { get; set; }

        public TicketTable Ticket
        {
            get { return _ticket; }
            set
            {
                _ticket = value;
                Table = value?.Table;
            }
        }

        /// <summary>
        /// The navigation columns, top level first.
        /// </summary>
        public new List<Column> Nav
        {
            set { base.Nav = value?.Select(c => c.Id).ToList(); }
        }
    }
}
