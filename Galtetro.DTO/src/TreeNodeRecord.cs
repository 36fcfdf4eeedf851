namespace Galtetro.DTO
{
    /// <summary>
    /// The stored form of a node of a project's tree: Kind is "Directory", "Table" or "Chart",
    /// ParentId is empty for the children of the root, Idx orders siblings.
    /// </summary>
    public class TreeNodeRecord
    {
        public Id64 Id { get; set; }
        public Id64 ParentId { get; set; }
        public int Idx { get; set; }
        public string Kind { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Permissions { get; set; }
        public bool RowRead { get; set; }
        public bool RowWrite { get; set; }
    }
}
