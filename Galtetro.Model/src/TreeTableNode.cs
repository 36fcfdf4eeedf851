using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's node in a project's tree; the node and its table share the id. The table is
    /// read from its file on its first LoadAndReturn.
    /// </summary>
    public class TreeTableNode : TreeNodeBase
    {
        public TreeTableNode(Project project, Id64 id) : base(project, id)
        {
        }

        /// <summary>
        /// The table's number in the project (as users cite it, e.g. "A-1").
        /// </summary>
        public string Number { get; set; }

        public Table Table { get; internal set; }

        /// <summary>
        /// Whether the node is at the top of the project's tree.
        /// </summary>
        public bool IsRoot
        {
            get { return Parent == Project.Root; }
        }

        /// <summary>
        /// The top of the project's tree, where root tables are added.
        /// </summary>
        public TreeDirectoryNode Group
        {
            get { return Project.Root; }
        }
    }
}
