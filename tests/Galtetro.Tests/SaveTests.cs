using System;
using System.Linq;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Edits are saved: the sample's 销售明细 edited in the table editor, the window closed, the
    /// project read back from disk.
    /// </summary>
    public class SaveTests : SampleWindowTests
    {
        public SaveTests()
            : base(false)
        {
        }

        [Fact]
        public void AValueTypedAndASortRuleSetInTheEditorAreReadBackAfterTheWindowCloses()
        {
            var main = Program.MainForm = new MainForm();
            main.View.Show();
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            main.ProjectHierarchy.FindAndSelectNode(project.GetAllTableNodes().First(n => n.Name == "销售明细"));
            main.OpenTable();
            var editor = main.TableEditor;
            var table = editor.Table;
            var grid = editor._grid;

            // 250 typed into 数量 of the first row (北方文化's 签字笔).
            editor.Select(1, 3);
            Assert.True(grid.StartEditing(grid.Row, grid.Col));
            grid.Editor.Text = "250";
            Assert.True(grid.FinishEditing(false));
            // The rule as the sort rule dialog's OK sets it: by 客户, descending.
            table.SortRule.Clear();
            table.SortRule.SortColumn.Add(new TableSortRule.ColumnSortSetting { ColumnId = table.Columns[1].Id, OrderType = TableSortRule.SortOrder.DESC });
            table.TagSortRuleDirty();
            editor.SortBySortingRule();
            main.View.Close();

            var stored = Project.Open(project.Id).GetAllTableNodes().First(n => n.Name == "销售明细").Table.LoadAndReturn();
            Assert.Equal(table.SortRule.Serialize(), stored.SortRule.Serialize());
            Assert.Equal(new[] { "华东商贸", "华东商贸", "北方文化" }, new[] { 1, 2, 3 }.Select(r => stored[r, 1].Value).ToArray());
            Assert.Equal(250d, stored[3, 3].Value);
            Assert.Equal(750d, Convert.ToDouble(stored[3, 5].Value));
        }
    }
}
