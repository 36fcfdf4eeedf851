using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A column of a ticket as it is filled in: the table column its data row's field shows, or
    /// null for a column without a field there.
    /// </summary>
    public class TicketInputColumnVM
    {
        public Column TableColumn { get; set; }
    }
}
