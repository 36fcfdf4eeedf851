using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        [Fact]
        public void TheSampleDashboardOpensFromTheTreeWithItsCardsDrawnFromTheSalesTable()
        {
            var main = new MainForm();
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            var node = project.Root.GetDescendants().OfType<TreeChartNode>().Single();
            typeof(MainForm).GetMethod("OpenNode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { node });

            Assert.Equal(MainFormView.ChartInput, main.State.ViewKind);
            Assert.Same(main.ChartEditor.View, main.MainPanel.Controls[0]);
            var panels = Descendants(main.ChartEditor.View).OfType<ChartPanelBase>().ToList();
            Assert.Equal(new[] { typeof(ChartPanel_BingTu), typeof(ChartPanel_ZhuXingTu) }, panels.Select(p => p.GetType()).OrderBy(t => t.Name));
            // One series of the quantities, one column a customer row of the sales table.
            var columns = panels.OfType<ChartPanel_ZhuXingTu>().Single().ChartRender.Series.Single();
            Assert.Equal(3, ((System.Collections.IEnumerable)columns.Values).Cast<object>().Count());
        }
    }
}
