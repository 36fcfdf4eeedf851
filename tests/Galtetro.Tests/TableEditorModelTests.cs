/*
 * Tests the table model alone, with no window. NewTable creates a project holding one table, gives
 * it one column per caption, and appends the requested rows. The tests cover how underscored
 * captions become header rows and merges, and how header formulas cover blocks of rows. They also
 * cover undoing a batch of value changes as one step, and which cells stay editable under merges,
 * locks and column grants.
 */
using System.Linq;
using Galtetro.DTO;
using Galtetro.Model;
using Xunit;

namespace Galtetro.Tests
{
    public class TableEditorModelTests
    {
        private static Table NewTable(int rows, params string[] captions)
        {
            var table = Project.Create("p").Root.AddTable("t", "T-1").Table;
            table.Columns.Append(captions.Length);
            for (int c = 0; c < captions.Length; c++)
                table.Columns[c].UpdateCaption(captions[c]);
            table.Rows.Append(rows);
            return table;
        }

        [Fact]
        public void CaptionsSplitIntoHeaderRowsWithMergesAndHeights()
        {
            var table = NewTable(1, "收入_本期", "收入_上期", "备注");
            // "收入_本期" and "收入_上期" split at the underscore into two parts, so there are two header
            // rows; 备注 has no underscore.
            Assert.Equal(2, table.GetNumCaptionRows());
            var merges = table.GetMergeInfo(false).Select(m => new[] { m.r1, m.c1, m.r2, m.c2 }).ToList();
            // Each merge reads r1, c1, r2, c2. Row 0 over columns 0–1 joins the shared 收入, and
            // column 2 spans rows 0–1 because 备注 has only one part.
            Assert.Equal(new[] { new[] { 0, 0, 0, 1 }, new[] { 0, 2, 1, 2 } }, merges);

            table.UpdateHeaderRowHeight(1, 30);
            // Row 0 keeps the standard height, so the first two header rows sum to StandardHeight
            // + 30.
            Assert.Equal(RowCollection.StandardHeight + 30, table.SumHeaderHeight(2));
            Assert.Equal(30, table.GetHeaderHeight(1));
            // With two header rows, index 2 is past the end.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => table.GetHeaderHeight(2));
        }

        [Fact]
        public void HeaderFormulaCoversItsBlockInsteadOfTheColumnFormula()
        {
            var table = NewTable(6, "A", "B");
            table.Rows[0].UpdateRole(RowRole.Header);
            table.Rows[3].UpdateRole(RowRole.Header);
            table.Rows[5].UpdateRole(RowRole.Total);
            table[0, 1].UpdateHeaderFormula("[A]*2");

            // The header block from row 0 ends at row 2, just before the next header at row 3. The
            // block from row 3 runs to 5, the total row.
            Assert.Equal(2, table[0, 1].GetHeaderLastRow());
            Assert.Equal(5, table[3, 0].GetHeaderLastRow());
            Cell header;
            Assert.True(table[2, 1].TryGetHeaderCellFormulaCell(out header));
            Assert.Same(table[0, 1], header);
            // In column 1, rows under a header formula skip the column formula; column 0 has no
            // header formula, so it keeps its own.
            Assert.False(table[2, 1].ShouldApplyColumnFormula());
            Assert.True(table[2, 0].ShouldApplyColumnFormula());
            // Row 4 falls in row 3's block, which has no header formula in column 1.
            Assert.False(table[4, 1].TryGetHeaderCellFormulaCell(out header));
            // The total row doesn't take the column formula either.
            Assert.False(table[5, 0].ShouldApplyColumnFormula());
        }

        [Fact]
        public void ABatchOfValueChangesUndoesAsOneStep()
        {
            var table = NewTable(2, "A");
            table[0, 0].UpdateValue("x");
            table.BeginBatchUpdateValue();
            table[0, 0].UpdateValue("y");
            table[0, 0].UpdateValue("z");
            // The manual-input flag set inside the batch is restored by Redo along with the
            // values.
            table[1, 0].IsExistManualInputValue = true;
            table[1, 0].UpdateValue(5.0);
            table.EndBatchUpdateValue();

            // One Undo reverts the whole batch. Cell (0,0) goes back to "x", set before
            // BeginBatchUpdateValue, and (1,0) goes back to null.
            table.CommandsManager.Undo();
            Assert.Equal(new object[] { "x", null }, new[] { table[0, 0].Value, table[1, 0].Value });
            table.CommandsManager.Redo();
            Assert.Equal(new object[] { "z", 5.0 }, new[] { table[0, 0].Value, table[1, 0].Value });
            Assert.True(table[1, 0].IsExistManualInputValue);
        }

        [Fact]
        public void LocksAndMergesDecideWhetherACellIsEditableAndAColumnGrantCanLimitWriting()
        {
            var table = NewTable(2, "A", "B");
            Assert.True(table[0, 0].IsEditable);
            table.MergeCells(0, 0, 1, 0);
            // Cell (1,0) lies inside the merge and is not editable, unlike the top-left (0,0).
            Assert.False(table[1, 0].IsEditable);
            table.Columns[1].IsLocked = true;
            Assert.Equal(2, table[0, 1].DisplayLocked);
            // A locked column makes its cells not editable.
            Assert.False(table[0, 1].IsEditable);

            table.IsLocked = true;
            // The table lock also covers (0,0), which no merge or column lock touched.
            Assert.False(table[0, 0].IsEditable);

            Assert.True(table.Columns[0].Permissions.Write.GrantAll);
            table.Columns[0].Permissions.ByRole[UserRole.Reviewer] = PermissionKind.Read;
            // Limiting a single role to Read is enough to make the column's write grant no longer
            // GrantAll.
            Assert.False(table.Columns[0].Permissions.Write.GrantAll);
        }
    }
}
