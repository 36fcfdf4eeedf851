namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of one of a table's interned cell styles, its settings kept as text.
    /// </summary>
    public class CellStyleRecord
    {
        public long Id { get; set; }
        public string Setting { get; set; }
    }
}
