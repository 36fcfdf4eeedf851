/*
 * Each test instance gets a temporary data folder of its own and a new MainForm, which is also
 * stored in Program.MainForm. OpenSalesDetail opens the sample project, selects the 销售明细 node in
 * the project tree and opens it, then returns the editor that the commands act on. The tests check
 * which ribbon tabs show before and after a table is open, and the lines the table style commands
 * set. They also check that a command disabled by its own handler stays disabled when the tool bar
 * reads its state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using C1.Win.C1Command;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// The main window's start state and the commands it hands on to the table editor, with the
    /// sample's 销售明细 opened from the project tree.
    /// </summary>
    public class MainWindowCommandTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps the projects of each test instance apart from every
        /// other run.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-commands-" + Guid.NewGuid().ToString("N"));
        private readonly MainForm _main;

        public MainWindowCommandTests()
        {
            // Set before the window opens anything, so the sample project that EnsureCreated makes
            // is written under the temporary folder.
            Project.DataFolder = _folder;
            _main = Program.MainForm = new MainForm();
        }

        public void Dispose()
        {
            // The recursive delete removes everything the sample project wrote. The check covers a
            // test that never created the folder.
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private TableEditor OpenSalesDetail()
        {
            // Result blocks until the asynchronous open finishes, so the project tree is filled
            // before the node is looked up in it.
            var project = _main.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id).Result;
            _main.ProjectHierarchy.FindAndSelectNode(project.GetAllTableNodes().First(n => n.Name == "销售明细"));
            _main.OpenTable();
            return _main.TableEditor;
        }

        [Fact]
        public void TheWindowStartsWithNothingOpenAndShowsTheFormatTabsOnceATableIs()
        {
            // Single throws if no tab, or more than one tab, has that text, so a missing or
            // duplicated tab fails the test.
            Func<string, AppCommandTab> tab = text => _main.CurrentEdition.Tabs.Single(t => t.Text == text);

            Assert.Equal(MainFormView.None, _main.State.ViewKind);
            Assert.False(tab("格式").RibbonTab.Visible || tab("文字").RibbonTab.Visible);
            Assert.True(tab("文件").RibbonTab.Visible && tab("运算校验").RibbonTab.Visible);

            OpenSalesDetail();
            Assert.Equal(MainFormView.Table, _main.State.ViewKind);
            Assert.True(tab("格式").RibbonTab.Visible && tab("文字").RibbonTab.Visible);
        }

        [Fact]
        public void TheTableStyleButtonsGiveTheTableTheirLines()
        {
            var table = OpenSalesDetail().Table;
            _main.TableEditor.Select(1, 1);

            AppCommands.TableStyleNoLine.Toggle(true);
            // With no lines the style's number is 4 and all four line kinds are None. Style 1
            // below has thin body lines and thick LeftRight and UpDown lines.
            Assert.Equal(4, table.BorderStyle.InternalNumber);
            Assert.True(new[] { table.BorderStyle.BodyLine, table.BorderStyle.LeftRightLine, table.BorderStyle.UpDownLine, table.BorderStyle.SecondLine }.All(l => l == LineStyle.None));

            AppCommands.TableStyle1.Toggle(true);
            Assert.Equal(1, table.BorderStyle.InternalNumber);
            Assert.Equal(LineStyle.Thin, table.BorderStyle.BodyLine);
            Assert.Equal(LineStyle.Thick, table.BorderStyle.LeftRightLine);
            Assert.Equal(LineStyle.Thick, table.BorderStyle.UpDownLine);
        }

        [Fact]
        public void ACommandStateAHandlerSetsOnTheCommandIsKept()
        {
            var editor = OpenSalesDetail();
            editor.LockTable();

            // The tool bar asks each command's state as it lays out its buttons; the collect
            // fill's handler disables the command itself while the table is locked.
            editor.ToolBar.GetPreferredSize(Size.Empty);
            // The link is found by its text among the tool bar's links, and Single requires
            // exactly one match.
            Assert.False(editor.ToolBar.CommandLinks.Cast<C1CommandLink>().Single(l => l.Text == "采账填充").Command.Enabled);
        }
    }
}
