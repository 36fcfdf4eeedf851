namespace Galtetro.Model
{
    /// <summary>
    /// One side of a ticket cell's border; Width 0 draws no line.
    /// </summary>
    public class TicketBorder
    {
        public int Width { get; set; }
    }
}
