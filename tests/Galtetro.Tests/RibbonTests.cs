/*
 * Checks how ribbon groups and tabs follow the main window's view. The first test drives the table
 * validation group directly through OnAppStateChanged, with the document, table preview and table
 * views. The second switches a new MainForm through its views and reads the visibility of each
 * tab. The third clicks the user info command, finds the dialog it opens with a timer, and closes
 * it so that the awaited click can finish.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void PreviousErrorHidesTheSeparatorBeforeItOutsideTheTableView()
        {
            var group = new AppGroupValidateTable();
            var ribbonGroup = group.GenerateRibbonGroup();
            // The separator is the ribbon item just before PreviousError's item, so this depends
            // on the order GenerateRibbonGroup puts them in.
            var separator = ribbonGroup.Items[ribbonGroup.Items.IndexOf(AppCommands.PreviousError.RibbonItem) - 1];

            group.OnAppStateChanged(new AppState(MainFormView.Document));
            Assert.True(group.Visible);
            // In the document view the group stays visible, but PreviousError and its separator
            // are hidden.
            Assert.False(AppCommands.PreviousError.Visible);
            Assert.False(separator.Visible);

            group.OnAppStateChanged(new AppState(MainFormView.TablePreview));
            // The table preview hides the whole group.
            Assert.False(group.Visible);

            group.OnAppStateChanged(new AppState(MainFormView.Table));
            Assert.True(separator.Visible);
            Assert.True(AppCommands.ValidateAllTables.RibbonItem.Visible);
        }

        [Fact]
        public void AViewChangeShowsTheTabsThatServeTheView()
        {
            var main = Program.MainForm = new MainForm();
            var tabs = main.CurrentEdition.Tabs;
            // Each tab is found by its type, and Single requires exactly one tab of that type in
            // the edition.
            Func<AppCommandTab> calculation = () => tabs.OfType<AppTabCalculation>().Single();
            Func<AppCommandTab> document = () => tabs.OfType<AppTabDocument>().Single();
            Func<AppCommandTab> formula = () => tabs.OfType<AppTabFormula>().Single();
            Func<AppCommandTab> advanced = () => tabs.OfType<AppTabAdvanced>().Single();
            Func<AppCommandTab> ticketDesign = () => tabs.OfType<AppTabTicketDesign>().Single();

            main.SwitchStateTo(MainFormView.Table);
            Assert.True(calculation().RibbonTab.Visible);
            Assert.False(document().Visible || formula().Visible || ticketDesign().Visible);
            // The licence refuses changes to a table's structure, so the advanced tab stays hidden.
            Assert.False(advanced().RibbonTab.Visible);

            main.SwitchStateTo(MainFormView.Document);
            Assert.True(document().RibbonTab.Visible && calculation().Visible);

            main.SwitchStateTo(MainFormView.EditingFormula);
            Assert.True(formula().RibbonTab.Visible);
            Assert.False(calculation().Visible || document().Visible);

            main.SwitchStateTo(MainFormView.TicketDesign);
            Assert.True(ticketDesign().RibbonTab.Visible);
            Assert.False(formula().Visible);
        }

        [Fact]
        public async Task AUserCommandClickOpensItsDialogFromTheMainForm()
        {
            Program.MainForm = new MainForm();
            Form shown = null;
            // A Windows Forms timer ticks through the message loop that runs while the dialog is
            // up, so the tick can find the open dialog.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Polls every 50 ms. The timer is stopped before Close, so the dialog is closed
                // only once.
                shown = Application.OpenForms.OfType<UserInfoForm>().FirstOrDefault();
                if (shown != null)
                {
                    timer.Stop();
                    shown.Close();
                }
            };
            timer.Start();
            await AppCommands.UserInfo.Click();
            timer.Dispose();
            // shown keeps the form that was found, so its title can still be checked after the
            // click returns.
            Assert.NotNull(shown);
            Assert.Equal("用户资料", shown.Text);
        }
    }
}
