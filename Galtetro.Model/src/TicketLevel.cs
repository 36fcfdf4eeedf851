namespace Galtetro.Model
{
    /// <summary>
    /// Whether a ticket is a general one or a report.
    /// </summary>
    public enum TicketLevel
    {
        General,
        Report
    }
}
