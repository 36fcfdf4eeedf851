using C1.Win.C1FlexGrid;
using Galtetro.Model;

namespace Galtetro.UI.HierarchyTree
{
    /// <summary>
    /// One project in the hierarchy: its tree in a grid, one node row a tree node (the row's
    /// node key is the TreeNodeBase).
    /// </summary>
    public class ProjectHierarchyGroup
    {
        public ProjectHierarchyGroup(Project project)
        {
            Grid = new C1FlexGrid
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                AllowEditing = false,
                ExtendLastCol = true,
                SelectionMode = SelectionModeEnum.Row
            };
            Grid.Rows.Fixed = 0;
            Grid.Rows.Count = 0;
            Grid.Cols.Fixed = 0;
            Grid.Cols.Count = 1;
            Grid.Tree.Column = 0;
            foreach (var child in project.Root.Children)
                AddNode(child, 0);
        }

        public C1FlexGrid Grid { get; }

        private void AddNode(TreeNodeBase node, int level)
        {
            var gridNode = Grid.Rows.AddNode(level);
            gridNode.Key = node;
            var table = node as TreeTableNode;
            Grid[gridNode.Row.Index, 0] = table == null ? node.Name : table.Number + " " + node.Name;
            Grid.SetCellImage(gridNode.Row.Index, 0, table != null ? Galtetro.UI.Platform.Properties.Resources.TreeTable : node is TreeChartNode ? Galtetro.UI.Platform.Properties.Resources.TreeChart : Galtetro.UI.Platform.Properties.Resources.TreeDir);
            var directory = node as TreeDirectoryNode;
            if (directory != null)
                foreach (var child in directory.Children)
                    AddNode(child, level + 1);
        }

        /// <summary>
        /// The tree node of the selected row, or null.
        /// </summary>
        public TreeNodeBase SelectedNode
        {
            get { return Grid.Row < 0 || Grid.Row >= Grid.Rows.Count ? null : Grid.Rows[Grid.Row].Node.Key as TreeNodeBase; }
        }

        /// <summary>
        /// Selects the row of the node; false when the node is not in the tree.
        /// </summary>
        public bool Select(TreeNodeBase node)
        {
            for (int i = 0; i < Grid.Rows.Count; i++)
            {
                var key = Grid.Rows[i].Node.Key as TreeNodeBase;
                if (key != null && key.Id == node.Id)
                {
                    Grid.Select(i, 0);
                    Grid.ShowCell(i, 0);
                    return true;
                }
            }
            return false;
        }
    }
}
