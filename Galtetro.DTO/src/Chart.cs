namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a chart dashboard: one row of the `Chart` table that ChartDAL reads and
    /// writes, its settings kept as text.
    /// </summary>
    public class Chart
    {
        public Id64 Id { get; set; }
        public string Setting { get; set; }
    }
}
