namespace Galtetro.Model
{
    /// <summary>
    /// One record of a ticket: the table row the ticket is filled from.
    /// </summary>
    public class TicketRecord
    {
        public TicketRecord(Row row)
        {
            Row = row;
        }

        public Row Row { get; private set; }
    }
}
