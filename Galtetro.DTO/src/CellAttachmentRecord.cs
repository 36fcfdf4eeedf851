namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a file attached to a cell: its place in the cell's list, its file id and
    /// its name.
    /// </summary>
    public class CellAttachmentRecord
    {
        public Id64 CellId { get; set; }
        public int Idx { get; set; }
        public string FileId { get; set; }
        public string Name { get; set; }
    }
}
