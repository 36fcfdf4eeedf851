/*
 * Holds a PDF record's identifier, file Guid and version number.
 */
namespace Galtetro.DTO
{
    public class Pdf
    {
        public Id64 Id { get; set; }
        public System.Guid FileId { get; set; }
        public int Version { get; set; }
    }
}
