using System;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.HierarchyTree
{
    /// <summary>
    /// The project tree on the left of the main window. A double click (or Enter) on a table
    /// node asks for it to be opened.
    /// </summary>
    public class ProjectHierarchy : Panel
    {
        public ProjectHierarchyGroup _currentGroup;

        public event EventHandler<TreeNodeBase> NodeOpening;

        /// <summary>
        /// Shows the tree of the project in place of the one shown before.
        /// </summary>
        public void ShowProject(Project project)
        {
            if (_currentGroup != null)
                Controls.Remove(_currentGroup.Grid);
            _currentGroup = new ProjectHierarchyGroup(project);
            _currentGroup.Grid.DoubleClick += (s, e) => OpenSelected();
            _currentGroup.Grid.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    OpenSelected();
            };
            Controls.Add(_currentGroup.Grid);
        }

        internal void OpenSelected()
        {
            var node = _currentGroup.SelectedNode;
            if (node != null)
                NodeOpening?.Invoke(this, node);
        }

        public void FindAndSelectNode(TreeNodeBase node)
        {
            if (_currentGroup != null && node != null)
                _currentGroup.Select(node);
        }
    }
}
