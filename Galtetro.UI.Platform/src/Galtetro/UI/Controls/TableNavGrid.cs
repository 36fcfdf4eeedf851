using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Galtetro.DTO;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The navigation tree beside a table: the values of the table's navigation columns (Nav), the
    /// first column's values at the top and each next column's values under the value before, in
    /// the order the rows hold them. Selecting a node moves the table grid's cursor to the node's
    /// first row; SelectNavNodeByTableInputValue selects the node of the row the cursor is on.
    /// </summary>
    public class TableNavGrid
    {
        /// <summary>
        /// One value of a navigation column and the table rows under it.
        /// </summary>
        public class NavNode
        {
            public string Text { get; set; }

            public List<int> Rows { get; } = new List<int>();

            public List<NavNode> Children { get; } = new List<NavNode>();
        }

        private readonly C1FlexGridEx _tableGrid;
        private List<Id64> _nav = new List<Id64>();
        private bool _isSelectingFromTable;

        /// <param name="tableGrid">The grid that shows the table's rows.</param>
        public TableNavGrid(C1FlexGridEx tableGrid)
        {
            _tableGrid = tableGrid;
            View = new C1FlexGridEx
            {
                Dock = DockStyle.Fill,
                AllowEditing = false,
                AllowResizing = AllowResizingEnum.None,
                AllowSorting = AllowSortingEnum.None,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
                ExtendLastCol = true,
                FocusRect = FocusRectEnum.None,
            };
            View.Rows.Count = 0;
            View.Rows.Fixed = 0;
            View.Cols.Count = 1;
            View.Cols.Fixed = 0;
            View.Tree.Column = 0;
            View.BodySelectionChanged += View_BodySelectionChanged;
        }

        public C1FlexGridEx View { get; }

        public Table Table { get; set; }

        /// <summary>
        /// The ids of the navigation columns, top level first.
        /// </summary>
        public List<Id64> Nav
        {
            set { _nav = value ?? new List<Id64>(); }
        }

        /// <summary>
        /// Builds the tree from the table's rows. A row ends at its first navigation column with
        /// no value, and ids of columns the table no longer has are passed over.
        /// </summary>
        public void Populate()
        {
            var root = new NavNode();
            if (Table != null)
            {
                var columns = _nav.Select(id => Table.Columns.GetById(id)).Where(c => c != null).ToList();
                for (int r = 0; r < Table.Rows.Count; r++)
                {
                    NavNode parent = root;
                    foreach (var column in columns)
                    {
                        string text = Table[r, column.Index].GetDisplayValue();
                        if (string.IsNullOrEmpty(text))
                        {
                            break;
                        }
                        NavNode node = parent.Children.FirstOrDefault(n => n.Text == text);
                        if (node == null)
                        {
                            node = new NavNode { Text = text };
                            parent.Children.Add(node);
                        }
                        node.Rows.Add(r);
                        parent = node;
                    }
                }
            }

            View.BeginUpdate();
            try
            {
                View.Rows.Count = 0;
                foreach (var node in root.Children)
                {
                    AddNode(node, 0);
                }
            }
            finally
            {
                View.EndUpdate();
            }
        }

        private void AddNode(NavNode navNode, int level)
        {
            Node node = View.Rows.AddNode(level);
            node.Key = navNode;
            View[node.Row.Index, 0] = navNode.Text;
            foreach (var child in navNode.Children)
            {
                AddNode(child, level + 1);
            }
        }

        /// <summary>
        /// Selects the deepest shown node that holds the table grid's cursor row, or nothing.
        /// </summary>
        public void SelectNavNodeByTableInputValue()
        {
            int tableRow = _tableGrid.BodyRow;
            int found = -1;
            for (int i = 0; i < View.Rows.Count; i++)
            {
                var navNode = View.Rows[i].UserData as NavNode;
                if (navNode != null && View.Rows[i].IsVisible && navNode.Rows.Contains(tableRow))
                {
                    found = i;
                }
            }
            _isSelectingFromTable = true;
            try
            {
                View.Select(found, 0, found, 0, true);
            }
            finally
            {
                _isSelectingFromTable = false;
            }
        }

        private void View_BodySelectionChanged(object sender, EventArgs e)
        {
            if (_isSelectingFromTable || View.Row < 0)
            {
                return;
            }
            var navNode = View.Rows[View.Row].UserData as NavNode;
            if (navNode != null && navNode.Rows.Count > 0 && navNode.Rows[0] < _tableGrid.BodyRowsCount)
            {
                int lastCol = _tableGrid.Cols.Count - _tableGrid.Cols.Fixed - 1;
                _tableGrid.BodySelect(navNode.Rows[0], 0, navNode.Rows[0], lastCol);
            }
        }
    }
}
