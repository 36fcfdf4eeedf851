using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A directory of a project's tree; the project's root is one, without a parent.
    /// </summary>
    public class TreeDirectoryNode : TreeNodeBase
    {
        public TreeDirectoryNode(Project project, Id64 id) : base(project, id)
        {
        }

        public List<TreeNodeBase> Children { get; } = new List<TreeNodeBase>();

        /// <summary>
        /// Every node under this one, depth first, parents before their children.
        /// </summary>
        public IEnumerable<TreeNodeBase> GetDescendants()
        {
            foreach (var child in Children)
            {
                yield return child;
                var directory = child as TreeDirectoryNode;
                if (directory != null)
                    foreach (var d in directory.GetDescendants())
                        yield return d;
            }
        }

        public TreeDirectoryNode AddDirectory(string name)
        {
            return Add(new TreeDirectoryNode(Project, IdGenerator.Next()) { Name = name });
        }

        /// <summary>
        /// Adds a node for a new chart dashboard without pages (loaded, not yet saved) at the end of
        /// the children.
        /// </summary>
        public TreeChartNode AddChart(string name)
        {
            var node = Add(new TreeChartNode(Project, IdGenerator.Next()) { Name = name });
            node.Chart._isLoaded = true;
            return node;
        }

        /// <summary>
        /// Adds a node for a new, empty table (loaded, not yet saved) at the end of the children.
        /// </summary>
        public TreeTableNode AddTable(string name, string number)
        {
            return InsertChildTable(Children.Count, name, number);
        }

        public TreeTableNode InsertChildTable(int index, string name, string number)
        {
            var node = new TreeTableNode(Project, IdGenerator.Next()) { Name = name, Number = number, Parent = this };
            node.Table = new Table(Project, node, node.Id) { IsLoaded = true };
            Children.Insert(index, node);
            return node;
        }

        /// <summary>
        /// Adds a node for a new table at the index, started as the mode says.
        /// </summary>
        public TreeTableNode InsertChildTable(int index, InitTableMode mode)
        {
            return InsertChildTable(index, "新建表格", null);
        }

        /// <summary>
        /// Adds a table at the top of the tree; on the root the same as InsertChildTable.
        /// </summary>
        public TreeTableNode InsertRootTable(int index, InitTableMode mode)
        {
            return Project.Root.InsertChildTable(index, mode);
        }

        internal T Add<T>(T node) where T : TreeNodeBase
        {
            node.Parent = this;
            Children.Add(node);
            return node;
        }
    }
}
