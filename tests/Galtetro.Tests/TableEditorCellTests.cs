/*
 * Each test drives the 销售明细 table editor that the SampleWindowTests base class opens in its
 * constructor, then checks the table model rather than the grid. Three paths are covered: the body
 * grid's own StartEditing/FinishEditing cycle, the column-header editing mode, and the
 * FootEditor's separate view. Grid coordinates add Rows.Fixed and Cols.Fixed to the model's
 * indexes, while Table[row, col] and Foot.GetCell take body indexes directly.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    /// <summary>
    /// Editing the cells of the sample's 销售明细 opened from the main window: column headers,
    /// number and list cells, the foot.
    /// </summary>
    public class TableEditorCellTests : SampleWindowTests
    {
        private readonly TableEditor _editor;

        public TableEditorCellTests()
        {
            _editor = Open("销售明细");
        }

        [Fact]
        public void EditingAColumnHeaderShowsItsCaptionStyleOnTheRibbon()
        {
            // Bold is cleared first, so the assertion can only pass if BeginEditColHeaders loads
            // the ribbon state from column 3's caption style.
            AppCommands.Bold.IsPressed = false;

            _editor.BeginEditColHeaders(3);

            Assert.True(AppCommands.Bold.IsPressed);
            // Header editing also points the formula editor's context at the column being edited.
            Assert.Same(Table.Columns[3], _editor.FormulaEditor.Context.Column);
        }

        [Fact]
        public void AnAlignmentGivenToOneColumnHeaderLeavesTheOthers()
        {
            _editor.BeginEditColHeaders(3);

            _editor.SetAlign(CellTextAlign.TopLeft);

            Assert.Equal(CellTextAlign.TopLeft, Table.Columns[3].CaptionStyle.Align);
            // Column 4 keeps MiddleCenter, so SetAlign in header mode reaches only the header that
            // is being edited.
            Assert.Equal(CellTextAlign.MiddleCenter, Table.Columns[4].CaptionStyle.Align);
        }

        [Fact]
        public void CuttingAQuantityRecalculatesItsAmountAndTheTotal()
        {
            _editor.Select(1, 3, 1, 3);

            // Cutting the single 数量 cell empties row 1's quantity, and the table recalculates on
            // its own, with no calculation call.
            _editor.Cut();

            Assert.Equal(0d, Convert.ToDouble(Table[1, 5].Value));
            // The total drops from 2756 to 1856: row 1's amount of 900 (300 × 3) falls out, and
            // the other two rows' amounts remain.
            Assert.Equal(1856d, Convert.ToDouble(Table[4, 5].Value));
        }

        [Fact]
        public void AWrongNumberIsRefusedAndARightOneStored()
        {
            var grid = _editor._grid;
            // The cells take their data type when the grid draws them.
            using (var bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
                grid.DrawToBitmap(bitmap, grid.ClientRectangle);
            // The fixed header rows and columns are added so that the grid cell is the model's
            // body cell (1, 3), which starts at 300.
            grid.StartEditing(1 + grid.Rows.Fixed, 3 + grid.Cols.Fixed);
            grid.Editor.Text = "xyz";
            // A false result means the grid rejected "xyz" and is still editing.
            // FinishEditing(true) then cancels, so the old 300 stays.
            Assert.False(grid.FinishEditing(false));
            grid.FinishEditing(true);
            Assert.Equal(300d, Table[1, 3].Value);

            grid.StartEditing(1 + grid.Rows.Fixed, 3 + grid.Cols.Fixed);
            grid.Editor.Text = "50";
            Assert.True(grid.FinishEditing(false));
            Assert.Equal(50d, Convert.ToDouble(Table[1, 3].Value));
        }

        [Fact]
        public void AValueOutsideTheProductListIsRefused()
        {
            var grid = _editor._grid;
            grid.StartEditing(1 + grid.Rows.Fixed, 2 + grid.Cols.Fixed);
            // The drop-down list offers the column's three products. Its item order is part of the
            // assertion.
            var list = (ListBox)_editor.ListDropDown.SimpleList.View;
            Assert.Equal(new[] { "笔记本", "签字笔", "台灯" }, list.Items.Cast<object>().Select(o => o.ToString()));

            // The text goes into the drop-down, not the grid editor, because the list cell edits
            // through ListDropDown.
            _editor.ListDropDown.DropDown.Text = "钢笔";
            grid.FinishEditing(false);

            // 钢笔 is not in the list, so the cell keeps 签字笔.
            Assert.Equal("签字笔", Table[1, 2].Value);
        }

        [Fact]
        public void ATimeTypedInTheFootIsStored()
        {
            var foot = _editor.FootEditor;
            foot.View.Select(0, 1);
            // The cell's format is set to Time before typing, so the typed text is parsed into a
            // TimeSpan instead of being stored as a string.
            foot.SetDataFormatTime(DataFormatType.Time);

            foot.View.StartEditing(0, 1);
            foot.View.Editor.Text = "10:20:30";
            foot.View.FinishEditing(false);

            Assert.Equal(new TimeSpan(10, 20, 30), Table.Foot.GetCell(0, 1).Value);
        }

        [Fact]
        public void TextPastedIntoTheFootIsStored()
        {
            var foot = _editor.FootEditor;
            foot.EnterEdit();
            foot.View.Select(0, 0);
            // The tab in the text splits it into two columns, so the paste fills foot cells (0, 0)
            // and (0, 1).
            Clipboard.SetText("制表人：王五\t审核人：李四");

            // OnPreviewKeyDown is protected, so reflection is used to feed Ctrl+V to the foot view
            // as a key press would.
            typeof(Control).GetMethod("OnPreviewKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(foot.View, new object[] { new PreviewKeyDownEventArgs(Keys.Control | Keys.V) });

            Assert.Equal("制表人：王五", Table.Foot.GetCell(0, 0).Value);
            Assert.Equal("审核人：李四", Table.Foot.GetCell(0, 1).Value);
        }

        [Fact]
        public void FootCellsMergedAreSavedAndAnUnindentStopsAtNoMargin()
        {
            var foot = _editor.FootEditor;
            foot.View.Select(0, 0, 0, 1);
            foot.MergeCells();
            // Saving and reopening by Id checks that the foot merge reaches the stored project,
            // not only the open model.
            _project.Save();
            var stored = Project.Open(_project.Id).GetAllTableNodes().First(n => n.Name == "销售明细").Table.LoadAndReturn();
            Assert.Contains(stored.Foot.Merges, m => m.TopRow == 0 && m.LeftColumn == 0 && m.BottomRow == 0 && m.RightColumn == 1);

            // Cell (0, 0) has no margin, so an unindent leaves the margin at 0 instead of going
            // below it.
            foot.Unindent();
            Assert.Equal(0, Table.Foot.GetCell(0, 0).Margin);
        }
    }
}
