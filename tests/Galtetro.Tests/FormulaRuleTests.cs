/*
 * Drives the main window over the project held by the inherited _project and _main fields.
 * Formulas go in through the formula bar by setting its text and raising Enter. A polling timer
 * answers or closes modal message boxes, and results are read back from the model tables. Private
 * members are reached by reflection where no public route exists. Several tests rely on sample
 * data, such as the foot sum of 2756 that drops to 2456 when one cell becomes 200.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Formulas as the user writes them (the formula bar, VLookUp, formulas across tables) and
    /// the consolidation of a local table, from the main window's start on the sample project.
    /// </summary>
    public class FormulaRuleTests : SampleWindowTests
    {
        /// <summary>
        /// Takes the first table node of that name, so a duplicated name gives the first match.
        /// </summary>
        private Table TableNamed(string name)
        {
            return _project.GetAllTableNodes().First(n => n.Name == name).Table.LoadAndReturn();
        }

        /// <summary>
        /// Types the text into the formula bar and presses Enter.
        /// </summary>
        private void TypeFormula(string text)
        {
            _main.FormulaEditor.SetFocus();
            _main.FormulaEditor.View.Text = text;
            // OnKeyDown is protected, so Enter is raised by reflection on the bar's view rather
            // than by a real key press.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_main.FormulaEditor.View, new object[] { new KeyEventArgs(Keys.Enter) });
        }

        /// <summary>
        /// Runs the action, answering the first window that opens with answer (which closes it)
        /// and closing any later one, so a failure's message box ends the test; the first window
        /// is returned.
        /// </summary>
        private static Form Answer(Action action, Action<Form> answer)
        {
            // shown holds the first modal form seen. The WinForms timer ticks on the UI thread, so
            // it still runs while a modal loop started inside action pumps messages.
            Form shown = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only modal forms are considered, and only the first of them in
                // Application.OpenForms order.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                // A tick does nothing when no modal form is open, or when the already answered one
                // is still open.
                if (form == null || form == shown) return;
                // Any later modal form is closed without being answered, so an error box after the
                // first cannot hang the test.
                if (shown != null)
                {
                    form.Close();
                    return;
                }
                shown = form;
                answer(form);
            };
            timer.Start();
            // If action shows a modal form, this call returns only once that form is closed.
            action();
            timer.Dispose();
            // Null when no modal form appeared while action ran.
            return shown;
        }

        [Fact]
        public void ABrokenFormulaIsRefusedWithItsMessageAndTheBarStaysInItsEdit()
        {
            var editor = Open("销售明细");
            var amount = editor.Table.Columns[5];
            string formula = amount.Formula;
            // The cell at row 1, column 5 is selected so that the bar edits it; the column's
            // formula was recorded above to show that the refused input leaves it intact.
            editor.Select(1, 5);

            string message = null;
            var box = Answer(() => TypeFormula("[数量]*("), f =>
            {
                // The box's text is read from its private msgbox_text field. The null-conditional
                // leaves message null, rather than throwing, when the form has no such field.
                message = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                f.Close();
            });

            Assert.NotNull(box);
            Assert.StartsWith("公式不完整", message);
            Assert.Equal(formula, amount.Formula);
            // After the refusal the bar stays in edit mode and keeps the broken text.
            Assert.True(_main.FormulaEditor.IsEditing);
            Assert.Equal("[数量]*(", _main.FormulaEditor.View.Text);
            // Column and cell updates throw the syntax error directly, without the message box the
            // bar shows.
            Assert.Throws<FormulaSyntaxException>(() => amount.UpdateFormula("[数量]*("));
            Assert.Throws<FormulaSyntaxException>(() => editor.Table[1, 5].UpdateFormula("100+("));
            Assert.Equal(formula, amount.Formula);
        }

        [Fact]
        public void AFormulaSetOnAFootCellKeepsTheBarOnThatCell()
        {
            var editor = Open("销售明细");
            editor.FootEditor.EnterEdit();
            editor.FootEditor.Select(0, 1);

            // The second formula lands on the same foot cell as the first and replaces it, so
            // Enter left the bar on the foot cell.
            TypeFormula("1+2");
            TypeFormula("3+4");

            Assert.Equal("3+4", editor.Table.Foot.GetCell(0, 1).Formula);
            // Column 0 of the body has no formula, so the foot input did not leak into the grid.
            Assert.Null(editor.Table.Columns[0].Formula);
        }

        [Fact]
        public void AFootCellFormulaIsCalculatedWithTheTable()
        {
            var editor = Open("销售明细");
            editor.FootEditor.EnterEdit();
            editor.FootEditor.Select(0, 1);

            TypeFormula("Sum([金额])");
            // The sample foot sum of 金额 is 2756. Setting row 1, column 3 to 200 brings it to 2456,
            // 300 less, so the foot recalculates with the table.
            Assert.Equal(2756d, editor.Table.Foot.GetCell(0, 1).Value);
            editor.Table.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(editor.Table[1, 3], 200d));

            Assert.Equal(2456d, editor.Table.Foot.GetCell(0, 1).Value);
        }

        [Fact]
        public void ATitleCellFormulaTypedIntoTheBarGoesToTheTitleAndFollowsAnEdit()
        {
            var editor = Open("销售明细");
            editor.Select(2, 1);
            // A click on the title: the title grid is entered, then its cell is selected.
            typeof(Control).GetMethod("OnEnter", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(editor.TitleEditor.View, new object[] { EventArgs.Empty });
            // With the title grid entered, Select(0, 0) moves the bar to the title cell, away from
            // the body cell selected above.
            editor.TitleEditor.View.Select(0, 0);

            TypeFormula("\"合计\"&Sum([数量])");
            editor.Table.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(editor.Table[1, 3], 200d));

            // 324 is the 数量 sum after the edit. Row 2, column 1 keeps its value and has no
            // formula, so the typed formula went to the title only.
            Assert.Equal("合计324", editor.Table.Title.TitleCell.Value);
            Assert.Equal("华东商贸", editor.Table[2, 1].Value);
            Assert.Null(editor.Table[2, 1].Formula);
        }

        [Fact]
        public void ACaptionFormulaFollowsAnEditInTheHeaderAndIsReadBackFromTheSavedTable()
        {
            var editor = Open("销售明细");
            // Header editing is opened on column 1, so the typed formula becomes that column's
            // caption formula.
            editor.BeginEditColHeaders(1);
            TypeFormula("\"N\"&SUM([数量])");
            editor.EndEditColHeaders();

            editor.Table.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(editor.Table[1, 3], 200d));
            // Row 0 of the grid shows captions; Cols.Fixed is added to skip the fixed columns and
            // reach column 1.
            Assert.Equal("N324", editor._grid[0, 1 + editor._grid.Cols.Fixed]);
            // What closing the window does.
            _project.Save();

            // Project.Open reads the saved project afresh, so the caption formula must survive
            // saving. Setting the cell to 100 gives N224, 100 less than 324.
            var stored = Project.Open(_project.Id).GetAllTableNodes().First(n => n.Name == "销售明细").Table.LoadAndReturn();
            stored.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(stored[1, 3], 100d));
            Assert.Equal("N224", stored.Columns[1].Caption);
        }

        [Fact]
        public void AFootCellReadsAnotherWithFootAndACaptionReadsAColumnsWithColName()
        {
            var editor = Open("销售明细");
            editor.FootEditor.EnterEdit();
            editor.FootEditor.Select(0, 1);
            TypeFormula("Sum([金额])");
            editor.FootEditor.Select(0, 0);
            // This formula raises one modal window, which Answer closes. The assertion below shows
            // the foot cell still took the formula.
            Answer(() => TypeFormula("Foot({A-2 销售明细},1,2)"), f => f.Close());
            editor.BeginEditColHeaders(1);
            TypeFormula("ColName([产品])&\"名\"");

            editor.Table.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(editor.Table[1, 3], 200d));

            // Foot cell (0, 0) ends equal to the 金额 sum in foot cell (0, 1) after the edit: 2456.
            Assert.Equal(2456d, editor.Table.Foot.GetCell(0, 0).Value);
            Assert.Equal("产品名", editor.Table.Columns[1].Caption);
        }

        [Fact]
        public void PasteFilterAndDistinctUpFillAColumnWithTheDistinctValues()
        {
            var detail = TableNamed("销售明细");
            detail.FilterInfo = new FilterCollection().First(new GreaterThanFilter<double>(4, 100) { ColumnId = detail.Columns[3].Id.ToString() }).Serialize();
            var editor = Open("月度汇总");
            // Columns 3 and 4, used below, receive the pasted filter values and the DistinctUp
            // formula.
            editor.Table.Columns.Append(2);

            // The paste shows one modal window, which is closed unanswered.
            Answer(() => editor.PasteFilter(detail.Columns[1], editor.Table.Columns[3]), f => f.Close());
            editor.Table.Columns[4].UpdateFormula("DistinctUp([2:" + detail.Id + ":" + detail.Columns[3].Id + "])");
            editor.CalcCurrentTable();

            // Two rows result: the customers left by the filter, with the DistinctUp values 4 and
            // 120 beside them.
            Assert.Equal(new object[] { "北方文化", "华东商贸" }, Enumerable.Range(0, 2).Select(r => editor.Table[r, 3].Value));
            Assert.Equal(new object[] { 4d, 120d }, Enumerable.Range(0, 2).Select(r => editor.Table[r, 4].Value));
        }

        [Fact]
        public void AFormulaCallingAnUnknownFunctionIsRefusedWithTheEnginesMessage()
        {
            var amount = TableNamed("销售明细").Columns[5];
            string formula = amount.Formula;

            // For an unknown function, UpdateFormula throws FormulaNotApplicableException, and the
            // stored formula is kept.
            var refused = Assert.Throws<FormulaNotApplicableException>(() => amount.UpdateFormula("FOO(1)"));

            Assert.Equal("不支持的函数：FOO", refused.Message);
            Assert.Equal(formula, amount.Formula);
        }

        [Fact]
        public void AnUnknownFunctionIsRefusedOnAFootCellAndACaption()
        {
            var editor = Open("销售明细");
            editor.FootEditor.EnterEdit();
            editor.FootEditor.Select(0, 1);
            string formula = editor.Table.Foot.GetCell(0, 1).Formula;

            string message = null;
            Answer(() => TypeFormula("FOO(1)"), f =>
            {
                message = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                f.Close();
            });

            Assert.Equal("不支持的函数：FOO", message);
            Assert.Equal(formula, editor.Table.Foot.GetCell(0, 1).Formula);
            // A caption formula is refused the same way, by exception rather than a message box.
            Assert.Throws<FormulaNotApplicableException>(() => editor.Table.Columns[1].UpdateCaptionFormula("FOO(1)"));
        }

        [Fact]
        public void VLookUpTakesTheValueAtTheFirstRowWhoseConditionHoldsAndIsEmptyWhereNone()
        {
            var detail = TableNamed("销售明细");
            detail.Columns.Append(1);
            var category = detail.Columns[detail.Columns.Count - 1];
            // The display form, with table names in braces, is turned into the stored form with
            // ids before it is set.
            category.UpdateFormula(new FormulaEvaluator("VLookUp({A-1 产品目录}[产品]=[产品,*],{A-1 产品目录}[类别])")
                .ToStoredFormula(new FormulaReferenceModelResolver(_project), detail));
            // Row 3's product becomes 钢笔, which the catalogue lookup is expected to miss.
            detail[3, 2].UpdateValue("钢笔");

            detail.TryApplyFormula(true);

            // Rows 1 and 2 find their product and take 文具. Row 3 has no matching catalogue row and
            // gets null rather than an error.
            Assert.Equal(new object[] { "文具", "文具", null }, Enumerable.Range(1, 3).Select(r => detail[r, category.Index].Value));
        }

        [Fact]
        public void AFormulaTypedAcrossTablesNamesItsTablesAndTheBatchFormulaSpreadsIt()
        {
            var detail = TableNamed("销售明细");
            var catalogue = TableNamed("产品目录");
            var editor = Open("月度汇总");
            var share = editor.Table.Columns[2];
            editor.SelectColumn(2);

            TypeFormula("SumIf({A-2 销售明细}[产品]=\"台灯\",{A-2 销售明细}[单价])");
            // Although typed with a table name, the stored formula refers to the detail table
            // alone, by id.
            Assert.Equal(new[] { detail.Id }, new FormulaEvaluator(share.Formula).GetReferredTableIds());
            editor.CalcCurrentTable();
            // 89 is the SumIf over the sample rows whose product is 台灯.
            Assert.Equal(89d, editor.Table[0, 2].Value);

            bool referredTicked = false;
            // The dialog lists tables as second-level tree nodes, with the referred table ticked
            // already. Ticking 产品目录 as well spreads the formula to it, and the result doubles from
            // 89 to 178.
            Answer(_main.GenerateBatchFormula, f =>
            {
                var tree = f.Controls.OfType<TreeView>().Single();
                var nodes = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).ToList();
                referredTicked = nodes.Single(n => n.Text == "A-2 销售明细").Checked;
                nodes.Single(n => n.Text == "A-1 产品目录").Checked = true;
                f.DialogResult = DialogResult.OK;
            });
            editor.CalcCurrentTable();

            Assert.True(referredTicked);
            // The OrderBy puts the catalogue id last (false sorts before true), so the order in
            // which the evaluator returns ids does not matter.
            Assert.Equal(new[] { detail.Id, catalogue.Id }, new FormulaEvaluator(share.Formula).GetReferredTableIds().OrderBy(id => id == catalogue.Id));
            Assert.Equal(178d, editor.Table[0, 2].Value);
        }

        [Fact]
        public async Task ACheckReadingAnEmptyCellShowsItsRuleAndValuesInTheCellsTip()
        {
            var editor = Open("销售明细");
            // The rule compares [单价,5] with 0. The tip is expected to show the empty cell read as
            // 0, giving 0=0.
            editor.Table.ValidationRules.Add(new ValidationRule { Note = "单价合计", LeftExpr = "[单价,5]", Operator = new ValidationOperator("="), RightExpr = "0" });

            await AppCommands.ValidateCurrentTable.Click();
            editor.Select(4, 4);

            // The tip's lines are the texts of the controls inside its first child control.
            var lines = editor._ttpComment.Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToList();
            Assert.Contains("公式说明：单价合计", lines);
            Assert.Contains("校验正确：0=0", lines);
        }

        [Fact]
        public void AClickOnAColumnHeaderPutsTheColumnIntoTheCheckRuleBeingEdited()
        {
            var editor = Open("销售明细");
            var rules = Field<DataGridView>(editor.ValidationEditor, "_grid");
            // The LeftExpr cell of the first rule is made current and editing is begun by
            // reflection, as a click would do.
            rules.CurrentCell = rules.Rows[0].Cells["LeftExpr"];
            typeof(ValidationEditor).GetMethod("BeginEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor.ValidationEditor, null);
            var grid = Field<Control>(editor, "_grid");
            // GetCellRect is looked up on the grid's runtime type, and a point 5 pixels inside the
            // returned rect lands on that header cell.
            var header = (System.Drawing.Rectangle)grid.GetType().GetMethod("GetCellRect").Invoke(grid, new object[] { 0, 4 });

            typeof(TableEditor).GetMethod("_grid_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(editor, new object[] { grid, new MouseEventArgs(MouseButtons.Left, 1, header.X + 5, header.Y + 5, 0) });

            // The mouse-up appended the clicked column's reference, [数量], to the expression box.
            Assert.EndsWith("[数量]", Field<TextBox>(editor.ValidationEditor, "_expression").Text);
        }

        /// <summary>
        /// Reads a private instance field by name; a wrong name makes GetField return null, and the
        /// call then fails.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void ConsolidatingTheLocalSalesGivesTheSumsPerCustomer()
        {
            var detail = TableNamed("销售明细");
            // A new table 客户汇总 groups by customer. Its column 0 takes the group key from detail
            // column 1, and its column 1 the aggregate of detail column 3.
            var node = _project.Root.AddTable("客户汇总", "B-2");
            var summary = node.Table;
            summary.Columns.Append(2);
            summary.Columns[0].UpdateCaption("客户");
            summary.Columns[1].UpdateCaption("数量");
            summary.ConsolidateSettings.GroupDestId.Add(summary.Columns[0].Id);
            summary.ConsolidateSettings.AggregateDestId.Add(summary.Columns[1].Id);
            summary.ConsolidateSettings.Sources.Add(new ConsolidateSource
            {
                ProjectId = _project.Id,
                TableId = detail.Id,
                GroupSrcId = { detail.Columns[1].Id },
                DataSrcId = { detail.Columns[3].Id }
            });
            _project.Save();
            _main.ProjectHierarchy.ShowProject(_project);
            var editor = Open("客户汇总");

            // Past the licence check, as ExecuteConsolidate runs it; the result is written on the
            // window's thread, so messages are pumped meanwhile. A message box the consolidation
            // shows (on its worker thread) is closed there and fails the test.
            Assert.NotEqual(IntPtr.Zero, _main.View.Handle);
            var consolidation = editor.Consolidate(summary, true, new ProgressRuntimeData());
            // The wait is capped at 20 seconds; once it passes, the loop ends and the Wait(0)
            // below fails.
            var end = DateTime.Now.AddSeconds(20);
            while (!consolidation.IsCompleted && DateTime.Now < end)
            {
                Application.DoEvents();
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                // BeginInvoke closes the box on its own thread, then the assertion fails with the
                // box's text as its message.
                box?.BeginInvoke(new Action(box.Close));
                Assert.True(box == null, (string)box?.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box));
            }
            Assert.True(consolidation.Wait(0));

            // Sums are keyed by customer and read from the last column, whatever the final column
            // count is.
            var sums = summary.Rows.ToDictionary(r => (string)summary[r.Index, 0].Value, r => summary[r.Index, summary.Columns.Count - 1].Value);
            Assert.Equal(2, sums.Count);
            // 124 and 300 are the sample's 数量 totals for each customer.
            Assert.Equal(124d, sums["华东商贸"]);
            Assert.Equal(300d, sums["北方文化"]);
        }
    }
}
