/*
 * Drives two table editor commands from the shared sample start. One reads the editor's private
 * related-tables context menu by reflection, checks that 月度汇总 lists only 销售明细, and runs that link
 * to switch to it. The other sets a control formula, clicks the ribbon's control formula button,
 * and expects the formula form to show that text.
 */
using System;
using System.Linq;
using System.Reflection;
using C1.Win.C1Command;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Commands of the table editor's tool bar and ribbon, from the main window's start with the
    /// sample project.
    /// </summary>
    public class TableEditorCommandTests : SampleWindowTests
    {
        [Fact]
        public void RelatedTablesListTheTablesAFormulaReadsAndOpenThem()
        {
            Open("月度汇总");

            var menu = (C1ContextMenu)typeof(TableEditor).GetField("ctxToolbarTables", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_main.TableEditor);
            var link = Assert.Single(menu.CommandLinks.Cast<C1CommandLink>());
            Assert.Equal("A-2 销售明细", link.Text);
            // Invoke is non-public on C1Command, so reflection runs the command as a click on the
            // link would.
            typeof(C1Command).GetMethod("Invoke", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link.Command, null);
            Assert.Same(_project.GetAllTableNodes().First(n => n.Name == "销售明细").Table, _main.CurrentTable);
        }

        [Fact]
        public void TheControlFormulaCommandOpensTheTablesControlFormula()
        {
            var table = Open("销售明细").Table;
            table.UpdateControlFormula("1>0");

            // Single requires the group to hold exactly one button. Wait blocks until the click's
            // task ends.
            AppCommandGroups.ControlFormula.Commands.OfType<AppCommandButton>().Single().Click().Wait();

            var form = _main.TableEditor.FormControlFormula;
            Assert.True(form.Visible);
            Assert.Equal("1>0", form.Result);
            form.Close();
        }
    }
}
