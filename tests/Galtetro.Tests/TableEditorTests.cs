/*
 * Each test acts on the 销售明细 editor that the constructor opens through the base class, then reads
 * the results back from the Table model. Formula and total values are traced from the sample's
 * data: quantities 300, 120 and 4, with amounts 900, 1500 and 356, for a total of 2756. Some tests
 * go through the main window (AppCommands, NextError, the validation results, CalculateAllTables)
 * to show that the editor and the window share one current table.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// The table editor's jobs, from the main window's start: the sample's 销售明细 (a title row,
    /// three sales rows, a total row; 金额 = 数量 × 单价) opened from the project tree.
    /// </summary>
    public class TableEditorTests : SampleWindowTests
    {
        private readonly TableEditor _editor;

        public TableEditorTests()
        {
            _editor = Open("销售明细");
        }

        [Fact]
        public void OpeningATableShowsItsCellsInTheGrid()
        {
            Assert.Same(_main.CurrentTable, Table);
            Assert.Equal(MainFormView.Table, _main.State.ViewKind);
            // The grid has one row and one column for each model row and column, plus its fixed
            // header rows and columns.
            Assert.Equal(Table.Rows.Count, _editor._grid.Rows.Count - _editor._grid.Rows.Fixed);
            Assert.Equal(Table.Columns.Count, _editor._grid.Cols.Count - _editor._grid.Cols.Fixed);
        }

        [Fact]
        public void AfterASortANavigationNodeSelectsItsRow()
        {
            // 单价 descending puts 台灯 (89.00) before 笔记本 and 签字笔.
            _editor.Select(1, 4);
            _editor.SortDescending();

            var view = _editor.TableNavGrid.View;
            // The navigation tree is searched by node text rather than by position, since the sort
            // reorders it.
            view.Select(Enumerable.Range(0, view.Rows.Count).First(i => ((TableNavGrid.NavNode)view.Rows[i].Node.Key).Text == "台灯"), 0);

            // The selected navigation node moves the grid's body row to 台灯's new row.
            Assert.Equal("台灯", Table[_editor._grid.BodyRow, 2].Value);
        }

        [Fact]
        public void CalculatingTheTableFillsTheFormulaColumnAndTheTotal()
        {
            _editor.CalcCurrentTable();

            Assert.Equal(900d, Convert.ToDouble(Table[1, 5].Value));
            // Row 4 is the total row: 900 + 1500 + 356 = 2756.
            Assert.Equal(2756d, Convert.ToDouble(Table[4, 5].Value));
        }

        [Fact]
        public void DeletingARowRecalculatesTheTotal()
        {
            // Removing sales row 2 (quantity 120, amount 1500) moves the total row from index 4 to
            // 3.
            _editor.Select(2, 0, 2, 0);
            _editor.RemoveRows();

            // The quantity total is 424 − 120 = 304, and the amount total is 2756 − 1500 = 1256.
            Assert.Equal(304d, Convert.ToDouble(Table[3, 3].Value));
            Assert.Equal(1256d, Convert.ToDouble(Table[3, 5].Value));
        }

        [Fact]
        public void TheRibbonsBoldButtonBoldsOnlyTheSelectedCells()
        {
            _editor.Select(1, 1, 2, 2);
            AppCommands.Bold.Toggle(true);

            Assert.True(Table[1, 1].DisplayBold && Table[2, 2].DisplayBold);
            // The cells outside the 1..2 × 1..2 selection, (3, 1) and (1, 3), stay unbolded.
            Assert.False(Table[3, 1].DisplayBold || Table[1, 3].DisplayBold);
        }

        [Fact]
        public void AppendingARowIsRefusedWithoutALicence()
        {
            int count = Table.Rows.Count;
            string shown = null;
            // The licence box blocks AppendRow until it is closed. This timer ticks on the same
            // thread while the box's message loop runs, records the box's title and closes it, so
            // the call can return.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "软件许可");
                if (box == null) return;
                timer.Stop();
                shown = box.Text;
                box.Close();
            };
            timer.Start();
            _editor.AppendRow();
            timer.Dispose();

            Assert.Equal("软件许可", shown);

            // The refused append leaves the model and the grid at the same row count.
            Assert.Equal(count, Table.Rows.Count);
            Assert.Equal(count, _editor._grid.Rows.Count - _editor._grid.Rows.Fixed);
        }

        [Fact]
        public void MergingEmptyCellsKeepsTheMergeInTheModel()
        {
            _editor.Select(4, 1, 4, 2);
            _editor.MergeCells();
            Assert.Contains(Table.MergedCells, m => m.Top == 4 && m.Left == 1 && m.Right == 2);

            // Selecting only the merge's top-left cell is enough for UnmergeCells to remove the
            // whole merge.
            _editor.Select(4, 1, 4, 1);
            _editor.UnmergeCells();
            Assert.DoesNotContain(Table.MergedCells, m => m.Top == 4 && m.Left == 1);
        }

        [Fact]
        public void SortingAscendingOrdersTheDataRowsByTheCurrentColumn()
        {
            _editor.Select(1, 3, 1, 3);
            _editor.SortAscending();

            // Only Normal rows are compared. The title and total rows are not sorted among the
            // data rows.
            var amounts = Table.Rows.Where(r => r.Role == RowRole.Normal).Select(r => Convert.ToDouble(Table[r.Index, 3].Value)).ToList();
            Assert.Equal(new[] { 4d, 120d, 300d }, amounts);
            // The user's total row stays last after the sort.
            Assert.Equal(RowRole.USER_TOTAL, Table.Rows[Table.Rows.Count - 1].Role);
        }

        [Fact]
        public void FillingCopiesTheFirstValueDownRecalculatesAndOneUndoTakesItBack()
        {
            // CopyFill copies the first selected value, 300, into rows 2 and 3.
            _editor.Select(1, 3, 3, 3);
            _editor.CopyFill();
            Assert.Equal(new object[] { 300d, 300d, 300d }, new[] { Table[1, 3].Value, Table[2, 3].Value, Table[3, 3].Value });
            // 金额 = 数量 × 单价 and the total follow the filled quantities.
            Assert.Equal(26700d, Convert.ToDouble(Table[3, 5].Value));
            // Row 3's price is 89, so 300 × 89 = 26700. Row 2's price is 1500 / 120 = 12.5, giving
            // 3750, and the total is 900 + 3750 + 26700 = 31350.
            Assert.Equal(31350d, Convert.ToDouble(Table[4, 5].Value));

            // One undo restores the whole fill, including the recalculated amount 1500. Redo then
            // brings the 300 back.
            _editor.Undo();
            Assert.Equal(120d, Table[2, 3].Value);
            Assert.Equal(1500d, Convert.ToDouble(Table[2, 5].Value));
            _editor.Redo();
            Assert.Equal(300d, Table[3, 3].Value);
        }

        [Fact]
        public async Task ValidatingMarksTheCheckedCellsAndNextErrorGoesToTheFailedOne()
        {
            _editor.CalcCurrentTable();
            // The first rule holds after the calculation, since the total equals the sum. The
            // second fails, because no quantity exceeds 1000.
            Table.ValidationRules.Add(new ValidationRule { LeftExpr = "[金额,5]", Operator = new ValidationOperator("="), RightExpr = "SUM([金额])" });
            Table.ValidationRules.Add(new ValidationRule { LeftExpr = "[数量,2]", Operator = new ValidationOperator(">"), RightExpr = "1000" });

            // The validation runs through the ribbon command, and its results are stored on the
            // main window per tree node.
            await AppCommands.ValidateCurrentTable.Click();
            var info = _main.TableValidationResults[Table.TreeNode];
            Assert.True(info.Cells.Single(t => t.Item1 == Table[4, 5]).Item2.Passed);
            Assert.False(info.Cells.Single(t => t.Item1 == Table[1, 3]).Item2.Passed);

            _editor.Select(0, 0);
            _main.NextError();
            // Starting from (0, 0), NextError moves to the first failed cell, body cell (1, 3).
            Assert.Equal(new[] { 1, 3 }, new[] { _editor._grid.BodyRow, _editor._grid.BodyCol });
        }

        [Fact]
        public void CalculatingAllTablesFillsTheFormulasThatReadOtherTables()
        {
            var summary = Table.Project.GetAllTableNodes().First(n => n.Name == "月度汇总").Table.LoadAndReturn();

            // The calculation hands the grid's rebuild to the window's thread, so the window has its
            // handle and messages are pumped while it runs, as in the running program.
            Assert.NotEqual(IntPtr.Zero, _main.View.Handle);
            var calculation = _editor.CalculateAllTables();
            while (!calculation.IsCompleted)
                Application.DoEvents();
            calculation.Wait();

            // 月度汇总 reads 销售明细's total, so its cell gets 2756 only when the other table is
            // calculated in the same run.
            Assert.Equal(2756d, Convert.ToDouble(summary[1, 1].Value));
            Assert.False(_main.IsInCalculatingAllTable);
        }
    }
}
