/*
 * Opens the sample project in the main window and adds a list card to its chart, fed from a column
 * of the 销售明细 table. It then opens the chart and runs the card's trace command through reflection.
 * Finally it checks that the window switched to table view, with that table current and its tree
 * node selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartTraceTests : SampleWindowTests
    {
        public ChartTraceTests()
            : base(false)
        {
        }

        [Fact]
        public void TracingAListCardOpensItsSourceTable()
        {
            var main = Program.MainForm = new MainForm();
            // OpenOrSwitchToProject returns a task, and .Result blocks until the project is open.
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            var detail = project.GetAllTableNodes().Single(n => n.Name == "销售明细").Table.LoadAndReturn();
            var node = project.Root.GetDescendants().OfType<TreeChartNode>().Single();
            var chart = node.Chart.LoadAndReturn();
            // The data source names the detail table and its second column by id, in the form
            // Table([2:table:column]).
            chart.AddChartCard(chart.PageList[0], new ChartCard_LieBiaoKuang { ChartTitle = "客户", DataSourceFormula = string.Format("Table([2:{0}:{1}])", detail.Id, detail.Columns[1].Id), LocationY = 4, Width = 4, Height = 4 });
            main.ProjectHierarchy.FindAndSelectNode(node);
            main.ProjectHierarchy.OpenSelected();
            // Descendants walks the whole control tree, because the card panel may sit at any
            // depth under the editor view.
            var panel = Descendants(main.ChartEditor.View).OfType<ChartPanelBase>().Single(p => p.ChartSetting is ChartCard_LieBiaoKuang);

            // The card's menu entry 追踪数据源, as its right click leaves it (past the licence's edit check).
            typeof(ChartEditor).GetField("_willModifyChartPanel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main.ChartEditor, panel);
            // The handler is invoked only after _willModifyChartPanel has been set on the line
            // above.
            typeof(ChartEditor).GetMethod("CmdTraceDataSource_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main.ChartEditor, new object[] { null, null });

            Assert.Equal(MainFormView.Table, main.State.ViewKind);
            Assert.Same(detail, main.CurrentTable);
            Assert.Same(detail.TreeNode, main.ProjectHierarchy._currentGroup.SelectedNode);
        }

        /// <summary>
        /// Depth-first: each child is yielded before its own descendants.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                    yield return grandChild;
            }
        }
    }
}
