/*
 * Tests table storage, row and column edits, undo, tree permissions and file checks. Every project
 * is created under a temporary data folder. The constructor points Project.DataFolder at a new
 * folder and clears User.Current, and Dispose clears the user again and deletes the folder, so a
 * user set in one test cannot reach another. NewTable adds table "t" under the project root and
 * fills each cell with its "row,column" text, which Column reads back so that moves can be checked
 * by value. Saved tables are read back through Project.Open and GetTableById.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Galtetro.DTO;
using Galtetro.Model;
using Xunit;

namespace Galtetro.Tests
{
    public class TableModelTests : IDisposable
    {
        /// <summary>
        /// A GUID keeps each test instance's projects in a folder of their own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-model-" + Guid.NewGuid().ToString("N"));

        public TableModelTests()
        {
            Project.DataFolder = _folder;
            // Permission checks read User.Current, so each test starts with no current user.
            User.Current = null;
        }

        public void Dispose()
        {
            User.Current = null;
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static Table NewTable(Project project, int rows, int cols)
        {
            var table = project.Root.AddTable("t", "T-1").Table;
            table.Columns.Append(cols);
            table.Rows.Append(rows);
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    table[r, c].UpdateValue(r + "," + c);
            return table;
        }

        private static string[] Column(Table t, int c)
        {
            // A cell with a non-string value would throw on the cast; empty cells come back as
            // null.
            return Enumerable.Range(0, t.Rows.Count).Select(r => (string)t[r, c].Value).ToArray();
        }

        [Fact]
        public void ASavedTableIsReadBackWhole()
        {
            var project = Project.Create("p");
            var table = NewTable(project, 3, 3);
            table.Columns[1].UpdateCaption("金额");
            // MutateAndGet starts from no style. The format makes 1234.5 display as "1,234.50"
            // after loading.
            table.Columns[1].UpdateStyle(table.CellStyles.MutateAndGet(null, s => s.Format = new DataFormat(DataFormatType.Number_千分符)));
            table[1, 1].UpdateValue(1234.5);
            // DateYearMonth keeps only year and month, so 9 March reads back as 1 March.
            table[2, 1].UpdateValue(new DateYearMonth(new DateTime(2026, 3, 9)));
            // The two cells get the same properties set in a different order. After loading they
            // share one style object, as the Same assertion checks.
            table[0, 2].UpdateStyle(table.CellStyles.MutateAndGet(null, s => { s.BackColor = Color.Red; s.Bold = true; }));
            table[2, 2].UpdateStyle(table.CellStyles.MutateAndGet(null, s => { s.Bold = true; s.BackColor = Color.Red; }));
            // Rows 0–1 of column 0 are merged, and the merge must come back with the same bounds.
            table.MergeCells(0, 0, 1, 0);
            table.Foot.AppendRow();
            table.Foot.GetCell(0, 0).Value = "制表人";
            table.SortRule.SortColumn.Add(new TableSortRule.ColumnSortSetting { ColumnId = table.Columns[1].Id, OrderType = TableSortRule.SortOrder.DESC });
            // Column 0 groups subtotals, and column 2 gets consolidate attributes holding the
            // table id 77. Each must survive the save unchanged.
            table.Columns[0].UpdateSubtotalAttribs(ColumnSubtotal.GroupBy);
            table.Columns[2].UpdateConsolidateAttribs(new ConsolidateAttributes { Role = ConsolidateRole.SrcCol, TableId = new Id64(77) });
            table[0, 1].UpdateHeaderFormula("SUM([金额])");
            // Only header row 1 is set to 40; row 0 keeps the standard height, so the heights load
            // as [StandardHeight, 40].
            table.UpdateHeaderRowHeight(1, 40);
            table.ValidationRules.Add(new ValidationRule { LeftExpr = "[金额,2]", Operator = new ValidationOperator(">="), RightExpr = "0" });
            table.UpdateControlFormula("Lock([金额,2])");
            // The project is saved to disk here, then opened again from its Id to read the table
            // back.
            project.Save();

            var loaded = Project.Open(project.Id).GetTableById(table.Id);
            // The reloaded table file reads without error.
            Assert.False(loaded.IsCorrupted);
            Assert.Equal(3, loaded.Rows.Count);
            Assert.Equal("金额", loaded.Columns[1].Caption);
            Assert.Equal(1234.5, loaded[1, 1].Value);
            // GetDisplayValue(true) applies the column's number format to the stored 1234.5.
            Assert.Equal("1,234.50", loaded[1, 1].GetDisplayValue(true));
            Assert.Equal(new DateYearMonth(new DateTime(2026, 3, 1)), loaded[2, 1].Value);
            // Cell (2,2) keeps its NewTable text even though its style was changed.
            Assert.Equal("2,2", loaded[2, 2].Value);
            Assert.Same(loaded[0, 2].Style, loaded[2, 2].Style);
            Assert.Equal(Color.Red.ToArgb(), loaded[0, 2].DisplayBackColor.ToArgb());
            var merge = loaded.MergedCells.Single();
            Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { merge.Top, merge.Left, merge.Bottom, merge.Right });
            Assert.Equal("制表人", loaded.Foot.GetCell(0, 0).Value);
            var sort = loaded.SortRule.GetSortColumnList().Single();
            // The sort rule's column comes back as the loaded table's own column object, not a
            // copy.
            Assert.Same(loaded.Columns[1], sort.Column);
            Assert.Equal(TableSortRule.SortOrder.DESC, sort.OrderType);
            Assert.Equal(ColumnSubtotal.GroupBy, loaded.Columns[0].SubtotalAttributes);
            Assert.Equal(new Id64(77), loaded.Columns[2].ConsolidateAttributes.TableId);
            // Column 1 never had consolidate attributes, so they load as null.
            Assert.Null(loaded.Columns[1].ConsolidateAttributes);
            Assert.Equal("SUM([金额])", loaded[0, 1].HeaderFormula);
            Assert.Equal(new[] { RowCollection.StandardHeight, 40 }, loaded.HeaderHeights);
            Assert.Equal(new[] { "[金额,2]", ">=", "0" }, loaded.ValidationRules.Select(r => new[] { r.LeftExpr, r.Operator.Display, r.RightExpr }).Single());
            Assert.Equal("Lock([金额,2])", loaded.ControlFormula);
        }

        [Fact]
        public void RowInsertRemoveAndMoveKeepValuesAndMerges()
        {
            var table = NewTable(Project.Create("p"), 6, 2);
            // Merging rows 1–3 of column 1 clears the covered cell (2,1); only the top-left cell
            // keeps its value.
            table.MergeCells(1, 1, 3, 1);
            Assert.Null(table[2, 1].Value);
            // Inserting one row at 2, inside the merge, stretches it to rows 1–4 and leaves an
            // empty row in column 0.
            table.Rows.Insert(2, 1);
            Assert.Equal(new[] { 1, 4 }, new[] { table.MergedCells.Single().Top, table.MergedCells.Single().Bottom });
            Assert.Equal(new[] { "0,0", "1,0", null, "2,0", "3,0", "4,0", "5,0" }, Column(table, 0));

            // Removing rows 0 and 1 cuts the merge's first row and shifts the rest up two, so rows
            // 1–4 become 0–2.
            table.Rows.Remove(0, 2);
            Assert.Equal(new[] { 0, 2 }, new[] { table.MergedCells.Single().Top, table.MergedCells.Single().Bottom });
            Assert.Equal(new[] { null, "2,0", "3,0", "4,0", "5,0" }, Column(table, 0));

            // Rows 3 and 4 ("4,0" and "5,0") move to the top. Rows 0–2 shift down by two, and the
            // merge with them, to rows 2–4.
            table.Rows.Move(3, 2, 0);
            Assert.Equal(new[] { "4,0", "5,0", null, "2,0", "3,0" }, Column(table, 0));
            Assert.Equal(new[] { 2, 4 }, new[] { table.MergedCells.Single().Top, table.MergedCells.Single().Bottom });

            // "4,0" moves to just before old row 3 and ends at index 2 once it has been taken out.
            // That lands it between the merge's rows, so the merge is dropped entirely.
            table.Rows.Move(0, 1, 3);
            Assert.Empty(table.MergedCells);
            Assert.Equal(new[] { "5,0", null, "4,0", "2,0", "3,0" }, Column(table, 0));
        }

        [Fact]
        public void ColumnInsertRemoveAndMoveKeepValuesAndMerges()
        {
            var table = NewTable(Project.Create("p"), 2, 5);
            // Rows 0–1 over columns 1–2 are merged, which clears the covered cell (0,2).
            table.MergeCells(0, 1, 1, 2);
            // Inserting one column at 2, inside the merge, widens it to columns 1–3. Row 0 shows
            // two nulls: the new column and the covered cell.
            table.Columns.Insert(2, 1);
            Assert.Equal(new[] { 1, 3 }, new[] { table.MergedCells.Single().Left, table.MergedCells.Single().Right });
            Assert.Equal(new object[] { "0,0", "0,1", null, null, "0,3", "0,4" }, table.Rows[0].GetCells().Select(c => c.Value));

            // Column 4 ("0,3") moves to the front, shifting the merge right to columns 2–4.
            table.Columns.Move(4, 1, 0);
            Assert.Equal(new object[] { "0,3", "0,0", "0,1", null, null, "0,4" }, table.Rows[0].GetCells().Select(c => c.Value));
            Assert.Equal(new[] { 2, 4 }, new[] { table.MergedCells.Single().Left, table.MergedCells.Single().Right });

            // Removing columns 3 and 4 takes the merge's last two columns. Column 2 is left, and
            // it still holds "0,1" as the top-left cell.
            table.Columns.Remove(3, 2);
            Assert.Equal(new[] { 2, 2 }, new[] { table.MergedCells.Single().Left, table.MergedCells.Single().Right });
            Assert.Equal(new object[] { "0,3", "0,0", "0,1", "0,4" }, table.Rows[0].GetCells().Select(c => c.Value));
            Assert.Same(table[0, 2], table.MergedCells.Single().TopLeft);
        }

        [Fact]
        public void ValueUpdatesUndoAndRedo()
        {
            var table = NewTable(Project.Create("p"), 2, 2);
            // The number format makes the text "1,250.5" parse to 1250.5 when it is stored.
            table.Columns[1].UpdateStyle(table.CellStyles.MutateAndGet(null, s => s.Format = new DataFormat(DataFormatType.Number)));
            // The changes go through CommandsManager, so Undo and Redo can replay them.
            table.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(table[0, 1], "1,250.5"));
            Assert.Equal(1250.5, table[0, 1].Value);
            table.CommandsManager.ExecuteCommand(new BatchCellUpdateValueCommand(table, new List<Tuple<Cell, object>>
            {
                Tuple.Create(table[0, 0], (object)"a"),
                Tuple.Create(table[1, 1], (object)string.Empty),
            }) { IsExistManualInputValue = true });
            Assert.Null(table[1, 1].Value);
            Assert.True(table[0, 0].IsExistManualInputValue);

            // The first Undo reverts the whole batch, both its values and its flag.
            table.CommandsManager.Undo();
            Assert.Equal(new object[] { "0,0", "1,1" }, new[] { table[0, 0].Value, table[1, 1].Value });
            Assert.False(table[0, 0].IsExistManualInputValue);
            // The second Undo returns (0,1) to its NewTable text.
            table.CommandsManager.Undo();
            Assert.Equal("0,1", table[0, 1].Value);
            // The two Redos replay the value command and then the batch, in that order.
            table.CommandsManager.Redo();
            table.CommandsManager.Redo();
            Assert.Equal(new object[] { "a", 1250.5, null }, new[] { table[0, 0].Value, table[0, 1].Value, table[1, 1].Value });
        }

        [Fact]
        public void TreePermissionsFollowRolesAndParents()
        {
            var project = Project.Create("p");
            var assistant = new User { Id = new Id64(2), UserName = "a" };
            // Project.Users maps each member to a role; the assistant is a project member with the
            // Assistant role.
            project.Users[assistant] = UserRole.Assistant;
            var folder = project.Root.AddDirectory("d");
            var node = folder.AddTable("t", "1");
            // The folder grants Assistant only Read. The table node has no rule of its own yet and
            // follows its parent folder.
            folder.Permissions.ByRole[UserRole.Assistant] = PermissionKind.Read;

            // With no current user, the node has schema permission.
            Assert.True(node.HasSchemaPermission());
            User.Current = assistant;
            Assert.True(node.HasReadPermission());
            Assert.False(node.HasWritePermission());
            // The node's own rule adds Write for the assistant over the folder's Read.
            node.Permissions.ByRole[UserRole.Assistant] = PermissionKind.Read | PermissionKind.Write;
            Assert.True(node.HasWritePermission());
            // Write on the node gives the assistant no schema permission on the table.
            Assert.False(node.Table.HasSchemaPermission());
            Assert.NotEmpty(node.GetDontHavePermissionString());
            // A user who is not a member of the project can't even read the node.
            User.Current = new User { Id = new Id64(3) };
            Assert.False(node.HasReadPermission());
        }

        [Fact]
        public void AMissingOrUnreadableTableFileIsReported()
        {
            var project = Project.Create("p");
            var table = NewTable(project, 1, 1);
            // The table's file doesn't exist until the project is saved.
            Assert.False(table.LocalExists);
            project.Save();
            Assert.True(table.LocalExists);
            // Overwriting the saved file with plain text makes it unreadable. The reopened project
            // reports the table as corrupted rather than throwing.
            File.WriteAllText(table.FileName, "not a database at all, just some text to fill the header page");
            Assert.True(Project.Open(project.Id).GetTableById(table.Id).IsCorrupted);
        }
    }
}
