/*
 * Uses the shared start with openSample false, so each test makes its own MainForm and opens the
 * sample project itself, on a data folder of its own. One test checks that the project tree grid
 * lists the root's descendants and labels the 销售明细 row "A-2 销售明细". The other opens every table in
 * turn and then walks back and forward through the history.
 */
using System;
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class MainWindowTests : SampleWindowTests
    {
        public MainWindowTests()
            : base(false)
        {
        }

        [Fact]
        public void TheStartOpensTheSampleProjectAndShowsItsTree()
        {
            var main = new MainForm();
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;

            Assert.Same(project, main.CurrentProject);
            var grid = main.ProjectHierarchy._currentGroup.Grid;
            var shown = Enumerable.Range(0, grid.Rows.Count).Select(i => (TreeNodeBase)grid.Rows[i].Node.Key).ToList();
            // The grid rows must list every descendant of the root, in the same order, compared by
            // Id.
            Assert.Equal(project.Root.GetDescendants().Select(n => n.Id), shown.Select(n => n.Id));
            Assert.Equal("A-2 销售明细", grid[shown.FindIndex(n => n.Name == "销售明细"), 0]);
        }

        [Fact]
        public void OpenedTablesCanBeRevisitedBackAndForward()
        {
            var main = new MainForm();
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            var tables = project.GetAllTableNodes().ToList();

            foreach (var node in tables)
            {
                main.ProjectHierarchy.FindAndSelectNode(node);
                main.OpenTable();
            }
            // The last table opened is tables[2], so the sample has exactly three tables for this
            // to hold.
            Assert.Same(tables[2].Table, main.CurrentTable);

            main.Back();
            main.Back();
            Assert.Same(tables[0].Table, main.CurrentTable);
            Assert.Same(tables[0], main.ProjectHierarchy._currentGroup.SelectedNode);
            // Back at the oldest entry leaves the current table where it is.
            main.Back();
            Assert.Same(tables[0].Table, main.CurrentTable);

            main.Forward();
            Assert.Same(tables[1].Table, main.CurrentTable);
            // The revisited table still has its rows.
            Assert.True(main.CurrentTable.Rows.Count > 0);
        }
    }
}
