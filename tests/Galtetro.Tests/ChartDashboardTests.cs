/*
 * Drives the WinForms dashboard in two ways. Opening the sample project's chart node from the
 * project tree must switch the main form to chart input and show one card panel per card. A
 * ChartLayoutDesignPanel must report a mouse release during a card drag through DragEndHandle,
 * with the release point. Each test instance points Project.DataFolder at a fresh temporary
 * folder, and Dispose removes that folder with everything in it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
            // .Result blocks until the project is open; Single then requires exactly one chart
            // node in the sample project's tree.
            var project = main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            var node = project.Root.GetDescendants().OfType<TreeChartNode>().Single();

            main.ProjectHierarchy.FindAndSelectNode(node);
            main.ProjectHierarchy.OpenSelected();

            Assert.Equal(MainFormView.ChartInput, main.State.ViewKind);
            Assert.Same(node.Chart, main.ChartEditor.Chart);
            var panels = Descendants(main.ChartEditor.View).OfType<ChartPanelBase>().ToList();
            // The titles are sorted so the check does not depend on the order of the panels among
            // the controls; exactly these two panels must exist.
            Assert.Equal(new[] { "客户销量", "产品销量" }, panels.Select(p => p.ChartSetting.ChartTitle).OrderByDescending(t => t));
        }

        [Fact]
        public void ReleasingTheMouseEndsACardDragAsADrop()
        {
            var layout = new ChartLayoutDesignPanel { Size = new Size(400, 300) };
            var card = new Panel();
            layout.Controls.Add(card);
            var form = new Form();
            form.Controls.Add(layout);
            form.Show();
            var ends = new List<MouseEventArgs>();
            layout.DragEndHandle += (sender, target, args) => ends.Add(args);

            // StartDragControl puts the layout into a drag of the card; the release below must end
            // it.
            layout.StartDragControl(card);
            // OnMouseUp is protected, so reflection raises a release at (30, 40) without a real
            // mouse.
            typeof(ChartLayoutDesignPanel).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(layout, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 30, 40, 0) });
            form.Close();

            // A null event argument maps to Point.Empty, so it fails the comparison instead of
            // throwing; exactly one drag end must arrive, at the release point.
            Assert.Equal(new[] { new Point(30, 40) }, ends.Select(a => a?.Location ?? Point.Empty));
        }

        /// <summary>
        /// Depth-first, yielding each control before its own children, down through all nested
        /// levels.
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
