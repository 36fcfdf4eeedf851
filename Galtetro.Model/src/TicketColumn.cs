namespace Galtetro.Model
{
    /// <summary>
    /// A column of a ticket's design grid: its width in pixels, and whether it is hidden.
    /// </summary>
    public class TicketColumn
    {
        public int Width { get; set; } = 100;

        public bool IsHiddenColumn { get; set; }
    }
}
