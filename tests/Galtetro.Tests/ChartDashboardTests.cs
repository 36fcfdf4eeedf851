using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartDashboardTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-dashboard-" + Guid.NewGuid().ToString("N"));

        public ChartDashboardTests()
        {
            Project.DataFolder = _folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void OpeningTheDashboardFromTheTreeShowsACardPanelForEachCard()
        {
            var main = Program.MainForm = new MainForm();
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            var node = project.Root.GetDescendants().OfType<TreeChartNode>().Single();

            main.ProjectHierarchy.FindAndSelectNode(node);
            main.ProjectHierarchy.OpenSelected();

            Assert.Equal(MainFormView.ChartInput, main.State.ViewKind);
            Assert.Same(node.Chart, main.ChartEditor.Chart);
            var panels = Descendants(main.ChartEditor.View).OfType<ChartPanelBase>().ToList();
            Assert.Equal(new[] { "客户销量", "产品销量" }, panels.Select(p => p.ChartSetting.ChartTitle).OrderByDescending(t => t));
        }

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
