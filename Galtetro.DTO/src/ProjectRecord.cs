namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a project: one row of the `Project` table that ProjectDAL reads and
    /// writes.
    /// </summary>
    public class ProjectRecord
    {
        public Id64 Id { get; set; }
        public string Name { get; set; }
        public Id64 CreatorId { get; set; }
        public string CreatorName { get; set; }
    }
}
