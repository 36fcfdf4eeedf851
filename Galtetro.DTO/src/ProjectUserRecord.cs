namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a member of a project with the role the member has there.
    /// </summary>
    public class ProjectUserRecord
    {
        public Id64 Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public int Role { get; set; }
    }
}
