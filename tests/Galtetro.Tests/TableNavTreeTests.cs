/*
 * Checks the navigation tree that groups a table's rows by its navigation columns. `RegionTable`
 * builds the table, and `TableNavGrid` builds the tree from it. One test checks the tree's shape
 * and that the tree cursor and the table cursor follow each other. The other test checks that
 * `TableNavTreeStatusDataCacher` gives collapsed nodes back after the tree is rebuilt over changed
 * data. xUnit builds a new instance for each test, so each test gets its own temporary data
 * folder, and `Dispose` deletes it.
 */
using System;
using System.IO;
using System.Linq;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class TableNavTreeTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-nav-" + Guid.NewGuid().ToString("N"));

        public TableNavTreeTests()
        {
            // The data folder is set before any `Project.Create`, so the test's projects are
            // written under `_folder`.
            Project.DataFolder = _folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static Table RegionTable()
        {
            var table = Project.Create("p").Root.AddTable("t", "T-1").Table;
            table.Columns.Append(3);
            // The first two columns become the navigation levels. Rows 0 and 3 share 华东/上海, so
            // they fall under one node. Row 4 is blank in both navigation columns.
            string[][] rows =
            {
                new[] { "华东", "上海", "1" },
                new[] { "华北", "北京", "2" },
                new[] { "华东", "杭州", "3" },
                new[] { "华东", "上海", "4" },
                new[] { "", "", "5" },
            };
            table.Rows.Append(rows.Length);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < 3; c++)
                    table[r, c].UpdateValue(rows[r][c]);
            table.Title.NavTreeCellIdList = new[] { table.Columns[0].Id, table.Columns[1].Id }.ToList();
            return table;
        }

        /// <summary>
        /// Lists each visible tree row as level:text, so one string shows both the tree's shape and
        /// which nodes are collapsed.
        /// </summary>
        private static string Shown(C1FlexGridEx view)
        {
            return string.Join(" ", Enumerable.Range(0, view.Rows.Count).Where(i => view.Rows[i].IsVisible)
                .Select(i => view.Rows[i].Node.Level + ":" + ((TableNavGrid.NavNode)view.Rows[i].Node.Key).Text));
        }

        [Fact]
        public void TheTreeGroupsRowsByTheNavigationColumnsAndFollowsTheTableCursor()
        {
            var table = RegionTable();
            // `BodyRowsCount` is set from the table so that `BodySelect` and `BodyRow` can address
            // its five body rows.
            var tableGrid = new C1FlexGridEx { Cols = { Count = 4 } };
            tableGrid.BodyRowsCount = table.Rows.Count;
            var nav = new TableNavGrid(tableGrid) { Table = table, Nav = table.Title.NavTreeCellIdList };
            nav.Populate();

            // Nodes follow first appearance: 华东 before 华北, and 上海 before 杭州. The duplicate 上海 row
            // adds no second node, and the blank row shows no node.
            Assert.Equal("0:华东 1:上海 1:杭州 0:华北 1:北京", Shown(nav.View));

            // Table body row 2 is 华东/杭州, so syncing from the table should land the tree cursor on
            // 杭州.
            tableGrid.BodySelect(2, 0, 2, 0);
            nav.SelectNavNodeByTableInputValue();
            Assert.Equal("杭州", ((TableNavGrid.NavNode)nav.View.Rows[nav.View.Row].Node.Key).Text);

            // Tree row 3 is 华北 (0 华东, 1 上海, 2 杭州, 3 华北), whose first table row is body row 1.
            nav.View.Select(3, 0);
            Assert.Equal(1, tableGrid.BodyRow);
        }

        [Fact]
        public void ARebuiltTreeGetsBackItsCollapsedNodes()
        {
            var table = RegionTable();
            var nav = new TableNavGrid(new C1FlexGridEx()) { Table = table, Nav = table.Title.NavTreeCellIdList };
            nav.Populate();
            // Collapsing 华东 and saving records that state under the table's id.
            nav.View.Rows[0].Node.Collapsed = true;
            TableNavTreeStatusDataCacher.SaveNavTreeStatusData(table.Id, nav);

            // After row 1 becomes 华东, no 华北 node remains. The restored collapse then hides every
            // child, which leaves only "0:华东".
            table[1, 0].UpdateValue("华东");
            nav.Populate();
            TableNavTreeStatusDataCacher.RestoreNavTreeStatusData(table.Id, nav);

            Assert.Equal("0:华东", Shown(nav.View));
            // Clears the cached tree state for the project.
            TableNavTreeStatusDataCacher.RemoveTable(table.Project);
        }
    }
}
