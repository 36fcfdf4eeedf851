/*
 * Opens the sort rule dialog on a new three-column table whose rule sorts column 1 ascending. A
 * timer then acts as the user: it clicks the direction area of the rule row and presses OK. Field
 * reads the dialog's private fields by reflection, to reach its grid, its OK button and its form.
 * After ShowDialog returns, the test checks the dialog result, the result passed to OnFormClosed,
 * the serialised rule and the table's dirty flag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class SortRuleEditorTests : IDisposable
    {
        /// <summary>
        /// A folder of its own for each test instance; the constructor points Project.DataFolder at
        /// it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-sort-" + Guid.NewGuid().ToString("N"));

        public SortRuleEditorTests()
        {
            Project.DataFolder = _folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        /// <summary>
        /// For a name that doesn't match, GetField returns null and GetValue then throws a
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void ClickingTheDirectionOfARuleColumnAndOkSavesTheRuleDescending()
        {
            var table = Project.Create("p").Root.AddTable("t", "T-1").Table;
            table.Columns.Append(3);
            table.SortRule.SortColumn.Add(new TableSortRule.ColumnSortSetting { ColumnId = table.Columns[1].Id, OrderType = TableSortRule.SortOrder.ASC });
            var editor = new FormSortRuleEditor { Table = table };
            DialogResult closedWith = DialogResult.None;
            editor.OnFormClosed = (e, result) => closedWith = result;

            // The 200 ms delay lets ShowDialog put the form up before the tick runs. Stopping the
            // timer first means the clicks happen only once.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                try
                {
                    var grid = Field<C1FlexGridEx>(editor, "_gridDst");
                    // Row 1 of the rule grid is the rule set up for column 1. The click point is
                    // 20 pixels in from the cell's right edge, at its vertical middle.
                    Rectangle cell = grid.GetCellRectCliped(1, 0, true, true);
                    var point = new Point(cell.Right - 20, cell.Top + cell.Height / 2);
                    Cursor.Position = grid.PointToScreen(point);
                    // OnMouseClick is protected on Control, so reflection raises the click on the
                    // grid without real mouse input.
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
                    Field<Button>(editor, "_btnOk").PerformClick();
                }
                catch (Exception)
                {
                    // A failure closes the dialog as cancelled, so the test fails instead of waiting.
                    Field<Form>(editor, "_form").Close();
                }
            };
            timer.Start();

            Assert.Equal(DialogResult.OK, editor.ShowDialog());
            Assert.Equal(DialogResult.OK, closedWith);
            // The rule serialises as a JSON array of column id and order. After the click, the
            // order of column 1 is stored as OrderType 1.
            Assert.Equal("[{\"ColumnId\":" + table.Columns[1].Id.Value + ",\"OrderType\":1}]", table.SortRule.Serialize());
            // OK also flags the sort rule as changed on the table.
            Assert.True(table.Dirty.HasFlag(TableDirty.SortRule));
        }
    }
}
