/*
 * Drives the main window's ticket input view over the sample's 销售明细 table. It covers opening,
 * moving between records, typing, formula edits, deleting, and level gating. Each test gets
 * `_project` and `_main` from `SampleWindowTests`. The constructor lays out and saves the ticket
 * before any window action. Each test that expects the ticket view sets `UserTeam.Current.Level`
 * to 1 before `Open`. `Dispose` puts the level back to 0 because `UserTeam.Current` is shared
 * beyond the test instance.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// The ticket input view, past its checks as the program joins them: no ticket designer comes
    /// with the program, so each test lays out a ticket on the sample's 销售明细 (日期, 数量 and
    /// 金额, a label and a field a row) and, where it says so, sets the organisation's level.
    /// </summary>
    public class TicketInputTests : SampleWindowTests
    {
        private readonly TreeTableNode _node;

        public TicketInputTests()
        {
            // `First` and `Single` throw when the sample lacks the node or a caption. A changed
            // sample therefore fails the constructor, not an assertion.
            _node = _project.GetAllTableNodes().First(n => n.Name == "销售明细");
            var table = _node.Table.LoadAndReturn();
            var ticket = table.Ticket;
            // Two columns 80 and 160 wide and three rows 24 high: column 0 holds label text, and
            // column 1 is bound to the table column whose caption matches the label.
            ticket.Columns.AddRange(new[] { new TicketColumn { Width = 80 }, new TicketColumn { Width = 160 } });
            ticket.RowHeights.AddRange(new[] { 24, 24, 24 });
            string[] fields = { "日期", "数量", "金额" };
            for (int r = 0; r < fields.Length; r++)
            {
                ticket.Cells.Add(new TicketCell { Row = r, Column = 0, Value = fields[r] });
                ticket.Cells.Add(new TicketCell { Row = r, Column = 1, Field = table.Columns.Single(c => c.Caption == fields[r]).Id });
            }
            // Marking the cache expired before `Save` makes the layout set here part of what is
            // saved.
            ticket.IsCacheExpired = true;
            table.Save();
        }

        public override void Dispose()
        {
            UserTeam.Current.Level = 0;
            base.Dispose();
        }

        private TicketInputEditor Editor
        {
            get { return _main.TicketInputEditor; }
        }

        private void Open()
        {
            // `OpenTable` acts on the node selected in the hierarchy, so the node is selected
            // first.
            _main.ProjectHierarchy.FindAndSelectNode(_node);
            _main.OpenTable();
        }

        /// <summary>
        /// Both steps are asserted, so a cell that refuses editing or a value that fails its check
        /// stops the test here.
        /// </summary>
        private void Type(int row, int col, string text)
        {
            Assert.True(Editor.View.StartEditing(row, col));
            Editor.View.Editor.Text = text;
            Assert.True(Editor.View.FinishEditing(false));
        }

        /// <summary>
        /// Deletes the record shown by 删除表单, answering OK.
        /// </summary>
        private void DeleteShownRecord()
        {
            // The timer starts before the delete command so it is already ticking while the
            // confirmation box waits. Every 50 ms it looks for the form titled 删除表单, then stops
            // itself and presses the box's accept button.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "删除表单");
                if (box == null) return;
                timer.Stop();
                box.AcceptButton.PerformClick();
            };
            timer.Start();
            AppCommands.TicketDelete.Click().Wait();
            timer.Dispose();
        }

        [Fact]
        public void ATicketIsSavedWithItsTableAndReadBack()
        {
            // Navigation columns chosen later are saved once the ticket's cache expires.
            _node.Table.Ticket.NavColumns.Add(_node.Table.Columns[1].Id);
            _node.Table.Ticket.IsCacheExpired = true;
            _node.Table.Save();

            // `Project.Open` reads the project back by id, so the assertions see what was written,
            // not the objects in memory.
            var loaded = Project.Open(_node.Project.Id).GetTableById(_node.Table.Id).Ticket;

            Assert.Equal(new[] { 80, 160 }, loaded.Columns.Select(c => c.Width).ToArray());
            // `FieldsCount` counts the three bound cells; the three labels are not fields.
            Assert.Equal(3, loaded.FieldsCount);
            // Cell (1,1) is bound to 数量, which is the table's column 3.
            Assert.Equal(_node.Table.Columns[3].Id, loaded.GetCell(1, 1).Field);
            Assert.Equal("金额", loaded.GetCell(2, 0).Value);
            Assert.Equal(new[] { _node.Table.Columns[1].Id }, loaded.NavColumns);
        }

        [Fact]
        public void OpeningTheTableShowsRecordOneInTheTicketViewWithTheRecordCommands()
        {
            UserTeam.Current.Level = 1;
            Open();

            // At level 1 the table opens in the ticket view, hosted in the main panel, with record
            // one's 日期 value beside its label.
            Assert.Equal(MainFormView.TicketInput, _main.State.ViewKind);
            Assert.Same(_main.MainPanel, Editor.View.Parent);
            Assert.Equal(new object[] { "日期", "2026年3月销售" }, new[] { Editor.View[0, 0], Editor.View[0, 1] });
            Assert.True(AppCommandGroups.TicketManage.Visible && AppCommandGroups.TicketRow.Visible);
            Assert.True(_main.CurrentEdition.Tabs.OfType<AppTabTicketDesign>().Single().RibbonTab.Visible);
            // The design view stays behind the licence, which refuses.
            Assert.False(AppCommands.TicketDesign.Visible || AppCommandGroups.TicketFont.Visible || AppCommandGroups.TicketMode.Visible);
        }

        [Fact]
        public void NextAndPreviousMoveTheShownRecord()
        {
            UserTeam.Current.Level = 1;
            Open();

            // Record two's 数量 is 300; going back shows record one's 日期 value again.
            AppCommands.TicketNext.Click().Wait();
            Assert.Equal("300", Editor.View[1, 1]);
            AppCommands.TicketPrevious.Click().Wait();
            Assert.Equal("2026年3月销售", Editor.View[0, 1]);
        }

        [Fact]
        public void TypingIntoTheQuantityFieldPutsItInTheRowAndRecalculatesTheAmount()
        {
            UserTeam.Current.Level = 1;
            Open();
            // Record two is table row 1, the row typed into below.
            Editor.NextRecord();

            Type(1, 1, "7");

            var table = _main.CurrentTable;
            // 7 lands in table column 3. Column 5 is recalculated from it: before, 300 gave 900,
            // and now 7 gives 21. The view's 金额 field shows the same value.
            Assert.Equal(7d, table[1, 3].Value);
            Assert.Equal(21d, Convert.ToDouble(table[1, 5].Value));
            Assert.Equal("21", Editor.View[2, 1]);
            // A label is no field, so it is not typed into.
            Assert.False(Editor.View.StartEditing(1, 0));
            // Undone from the window, the record shows the value again.
            _main.Undo();
            Assert.Equal("300", Editor.View[1, 1]);
        }

        [Fact]
        public void AFormulaSetInTheFormulaBarIsFollowedByTheRecordShown()
        {
            UserTeam.Current.Level = 1;
            Open();
            Editor.NextRecord();
            // Selects table row 1, column 4, the cell the formula bar writes to.
            _main.TableEditor.Select(1, 4);

            _main.FormulaEditor.SetFocus();
            _main.FormulaEditor.View.Text = "10";
            // `OnKeyDown` is protected on `Control`, so reflection calls it to send Enter without
            // a real key message. With 10 in column 4 and 300 in column 3, column 5 becomes 3000.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_main.FormulaEditor.View, new object[] { new KeyEventArgs(Keys.Enter) });

            Assert.Equal(3000d, Convert.ToDouble(_main.CurrentTable[1, 5].Value));
            Assert.Equal("3000", Editor.View[2, 1]);
        }

        [Fact]
        public void EndingAFormulaEditGoesBackToTheTicketView()
        {
            UserTeam.Current.Level = 1;
            Open();

            // Beginning and ending a formula edit on the table editor must not leave the window in
            // the table view.
            _main.TableEditor.BeginFormula();
            _main.TableEditor.EndFormula();

            Assert.Equal(MainFormView.TicketInput, _main.State.ViewKind);
        }

        [Fact]
        public void DeletingARecordRemovesItsRowAndTheTableGridShowsIt()
        {
            UserTeam.Current.Level = 1;
            Open();
            Editor.NextRecord();
            // Deleting record two leaves 4 rows in the table and 4 body rows in the table grid
            // (rows minus fixed rows). The view moves on to the next record, dated 2026-03-02.
            DeleteShownRecord();

            var grid = _main.TableEditor._grid;
            Assert.Equal(4, _main.CurrentTable.Rows.Count);
            Assert.Equal(4, grid.Rows.Count - grid.Rows.Fixed);
            Assert.Equal("2026-03-02", Editor.View[0, 1]);
        }

        [Fact]
        public void DeletingTheRecordBeforeTheTotalShowsTheTotalOfTheRowsLeft()
        {
            UserTeam.Current.Level = 1;
            Open();
            // Three moves reach record four, the last one before the sample's total row.
            Editor.NextRecord();
            Editor.NextRecord();
            Editor.NextRecord();

            DeleteShownRecord();

            // After the delete, the total row is shown, and its sums cover only the rows that
            // remain.
            Assert.Equal("合计", Editor.View[0, 1]);
            Assert.Equal("420", Editor.View[1, 1]);
            Assert.Equal("2400", Editor.View[2, 1]);
        }

        [Fact]
        public void AWrongNumberTypedIntoTheQuantityFieldIsRefused()
        {
            UserTeam.Current.Level = 1;
            Open();
            Editor.NextRecord();

            Assert.True(Editor.View.StartEditing(1, 1));
            Editor.View.Editor.Text = "abc";
            // A non-number is refused, so `FinishEditing(false)` returns false.
            // `FinishEditing(true)` then leaves the editor, and the row keeps 300 and 900.
            Assert.False(Editor.View.FinishEditing(false));
            Editor.View.FinishEditing(true);

            Assert.Equal(300d, _main.CurrentTable[1, 3].Value);
            Assert.Equal(900d, Convert.ToDouble(_main.CurrentTable[1, 5].Value));
        }

        [Fact]
        public void ATableWithoutATicketOpensInTheTicketViewOnlyWhenItsNodeIsInTicketMode()
        {
            UserTeam.Current.Level = 1;
            // 产品目录 has no ticket, so it opens as a table until its node is switched to ticket
            // mode.
            var products = _node.Project.GetAllTableNodes().First(n => n.Name == "产品目录");
            _main.ProjectHierarchy.FindAndSelectNode(products);
            _main.OpenTable();
            Assert.Equal(MainFormView.Table, _main.State.ViewKind);

            _main.SetOpenModeToTicketMode(products);
            _main.OpenTable();
            Assert.Equal(MainFormView.TicketInput, _main.State.ViewKind);
        }

        [Fact]
        public void AtLevelZeroTheTableOpensAsATableAndNoTicketCommandShows()
        {
            // The level is still 0, so even a node in ticket mode opens as a table: the ticket
            // editor is detached and holds no table, and the ticket design tab and mode group stay
            // hidden.
            _main.SetOpenModeToTicketMode(_node);
            Open();

            Assert.Equal(MainFormView.Table, _main.State.ViewKind);
            Assert.Null(Editor.View.Parent);
            Assert.Null(Editor.Table);
            Assert.False(_main.CurrentEdition.Tabs.OfType<AppTabTicketDesign>().Single().RibbonTab.Visible);
            Assert.False(AppCommandGroups.TicketMode.Visible);
        }
    }
}
