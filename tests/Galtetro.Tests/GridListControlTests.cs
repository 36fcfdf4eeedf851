/*
 * Builds a navigation tree for GridListControl, shows it in the grid and checks both the flattened
 * rows and when the owner's change callback fires.
 */
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class GridListControlTests
    {
        /// <summary>
        /// Makes a node with a numeric value and its children in order.
        /// </summary>
        private static GridListControl.NavNode Node(string text, double value, params GridListControl.NavNode[] children)
        {
            var node = new GridListControl.NavNode { DisplayText = text, Value = new NumberOperand(value) };
            node.ChildNodes.AddRange(children);
            return node;
        }

        [Fact]
        public void ATreeIsShownAndSelectingARowOfAnotherValueTellsTheOwner()
        {
            var list = new GridListControl();
            int changes = 0;
            list.SelectedValueChangedHandle = () => changes++;
            // The root, with empty text, is not listed; its children appear at level 0 and 上海 at
            // level 1.
            list.ShowNodeTree(Node("", 0, Node("华东", 1, Node("上海", 2)), Node("华北", 3), Node("北方", 3)));
            list.PopuldateAllData();

            var grid = list.GridControl;
            Assert.Equal(GridListControl.ListControlRenderMode.NodeTree, list.RenderMode);
            Assert.Equal(new[] { "0华东", "1上海", "0华北", "0北方" },
                Enumerable.Range(0, grid.Rows.Count).Select(i => grid.Rows[i].Node.Level + (string)grid[i, 0]).ToArray());

            // Rows are matched by text and index. The first selection counts as one change.
            list.TrySelectRow(new ListRowKeyData { DisplayText = "华东", RowIndex = 0 });
            Assert.Equal(1, changes);
            list.TrySelectRow(new ListRowKeyData { DisplayText = "华北", RowIndex = 2 });
            // 华北 and 北方 share the value 3, so moving between them does not count, and the total
            // stays at 2.
            list.TrySelectRow(new ListRowKeyData { DisplayText = "北方", RowIndex = 3 });

            Assert.Equal(3, grid.Row);
            Assert.Equal("北方", list.SelectedRowKey.DisplayText);
            Assert.Equal(2, changes);
        }
    }
}
