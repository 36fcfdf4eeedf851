/*
 * Exercises a ticket over a four-row sales table in two ways. One test drives the
 * navigation-column picker dialog, and the other exports a record to an xlsx file. The constructor
 * builds the table, its title and a three-row ticket in a fresh temporary data folder, and
 * `Dispose` deletes that folder. The picker test runs the modal dialog and acts on it from a
 * timer, reaching its private grids, handler and button through reflection. The export test
 * reopens the written file with the Open XML SDK and reads back its cells, formula, merges and
 * borders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;
using Column = Galtetro.Model.Column;
using Table = Galtetro.Model.Table;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using Tuple = System.Tuple;

namespace Galtetro.Tests
{
    /// <summary>
    /// A ticket over a sales table (区域, 城市, 金额): a header row, the data row (区域 the key
    /// field, 金额) repeated for the record's rows, and a total row of SUM([B]).
    /// </summary>
    public class TicketTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galtetro-ticket-" + Guid.NewGuid().ToString("N"));
        private readonly Table _table;
        private readonly TicketTable _ticket;

        public TicketTests()
        {
            Project.DataFolder = _folder;
            _table = Project.Create("p").Root.AddTable("t", "T-1").Table;
            _table.Columns.Append(3);
            _table.Columns[0].UpdateCaption("区域");
            _table.Columns[1].UpdateCaption("城市");
            _table.Columns[2].UpdateCaption("金额");
            object[][] rows = { new object[] { "华东", "上海", 1d }, new object[] { "华北", "北京", 2d }, new object[] { "华东", "杭州", 3d }, new object[] { "华东", "上海", 4d } };
            _table.Rows.Append(rows.Length);
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < 3; c++)
                    _table[r, c].UpdateValue(rows[r][c]);
            _table.Title.TitleCell.Value = "销售单";

            _ticket = _table.Ticket;
            // `DataRowStart` 1 makes ticket row 1 the data row that repeats for each table row in
            // the record, between the header row 0 and the total row 2.
            _ticket.Kind = TicketKind.OperationRecord;
            _ticket.Columns.AddRange(new[] { new TicketColumn(), new TicketColumn() });
            _ticket.RowHeights.AddRange(new[] { 24, 24, 24 });
            _ticket.DataRowStart = 1;
            _ticket.Cells.Add(new TicketCell { Row = 0, Column = 0, Value = "区域" });
            _ticket.Cells.Add(new TicketCell { Row = 0, Column = 1, Value = "金额" });
            // The 区域 cell is the key field that gathers a record's rows. The 金额 cell carries a
            // bottom border of width 2.
            _ticket.Cells.Add(new TicketCell { Row = 1, Column = 0, Field = _table.Columns[0].Id, IsMixRangeTicketKey = true });
            _ticket.Cells.Add(new TicketCell { Row = 1, Column = 1, Field = _table.Columns[2].Id, Bottom = new TicketBorder { Width = 2 } });
            _ticket.Cells.Add(new TicketCell { Row = 2, Column = 0, Value = "合计" });
            // `[B]` names the ticket's second column, the repeated 金额 field.
            _ticket.Cells.Add(new TicketCell { Row = 2, Column = 1, Formula = "SUM([B])" });
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Reads a non-public instance field by name. A missing name leaves `GetField` returning
        /// null and the call throws.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void DraggingAColumnIntoTheTreeAndOkGivesItAsTheNavigationColumns()
        {
            // The view model shows the record of table row 0.
            var picker = new FormTicketNav { Ticket = _ticket, InputVM = new TicketInputTableVM(_ticket, new TicketRecord(_table.Rows[0])) };
            // The tick fires after `ShowDialog` has started its loop. Stopping first makes the
            // actions run once.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                try
                {
                    // 金额, a field that is no key, is not offered; the first offered (区域) is
                    // dropped below the empty tree.
                    var dst = Field<C1FlexGridEx>(picker, "_gridDst");
                    // The drop handler gets no event arguments, so the cursor is placed inside the
                    // destination grid, 10 pixels in and 5 above its bottom edge.
                    Cursor.Position = dst.PointToScreen(new Point(10, dst.ClientSize.Height - 5));
                    // Setting `_beginDrag` to the source grid marks where the drag came from
                    // before the drop handler runs.
                    typeof(FormTicketNav).GetField("_beginDrag", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(picker, Field<C1FlexGridEx>(picker, "_gridSrc"));
                    typeof(FormTicketNav).GetMethod("_gridDst_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(picker, new object[] { dst, null });
                    Field<Button>(picker, "_btnOk").PerformClick();
                }
                catch (Exception)
                {
                    // Closing the form on any failure lets `ShowDialog` return, so the test fails
                    // at its assertion instead of hanging.
                    Field<Form>(picker, "_form").Close();
                }
            };
            timer.Start();

            Assert.Equal(DialogResult.OK, picker.ShowDialog());
            Assert.Equal(new List<Column> { _table.Columns[0] }, picker.Result);
            var preview = Field<TicketNavGrid>(picker, "_ticketNavGrid").View;
            // The preview lists each 区域 value once, in first-appearance order.
            Assert.Equal(new[] { "华东", "华北" }, Enumerable.Range(0, preview.Rows.Count).Select(i => preview[i, 0]).ToArray());
        }

        [Fact]
        public void ExportingARecordWritesTheTitleItsRowsAndTheTotalFormula()
        {
            string path = Path.Combine(_folder, "tickets.xlsx");
            Directory.CreateDirectory(_folder);
            // One record of table row 0 is exported under the name 华东/1.
            new TicketExportXlsx().BatchExportToFile(path, new List<Tuple<TicketTable, TicketRecord, string>> { Tuple.Create(_ticket, new TicketRecord(_table.Rows[0]), "华东/1") });

            using (var doc = SpreadsheetDocument.Open(path, false))
            {
                var book = doc.WorkbookPart;
                var sheet = book.Workbook.Descendants<Sheet>().Single();
                // The sheet is named 华东1, without the '/', which Excel sheet names cannot hold.
                Assert.Equal("华东1", sheet.Name.Value);
                var ws = ((WorksheetPart)book.GetPartById(sheet.Id)).Worksheet;
                var cells = ws.Descendants<Cell>().ToDictionary(c => c.CellReference.Value);
                // A cell's text may be an inline string or a plain value, so both are tried.
                Func<string, string> text = r => cells[r].InlineString?.Text?.Text ?? cells[r].CellValue?.Text;
                Assert.Equal("销售单", text("A1"));
                // The title takes row 1, so the ticket starts at row 2. The record's key 华东
                // gathers table rows 0, 2 and 3, with 金额 1, 3 and 4, into rows 3 to 5. The 华北 row
                // is left out, and the total follows in row 6.
                Assert.Equal(new[] { "区域", "金额", "华东", "1", "华东", "3", "华东", "4", "合计" }, new[] { "A2", "B2", "A3", "B3", "A4", "B4", "A5", "B5", "A6" }.Select(text).ToArray());
                // `SUM([B])` is widened to the rows the data row was repeated over: B3:B5.
                Assert.Equal("SUM(B3:B5)", cells["B6"].CellFormula.Text);
                // The title is merged across the ticket's two columns.
                Assert.Equal(new[] { "A1:B1" }, ws.Descendants<MergeCell>().Select(m => m.Reference.Value).ToArray());
                // The data row's bottom line is drawn under its last repeat only.
                var borders = book.WorkbookStylesPart.Stylesheet.Borders.Elements<Border>().ToList();
                // Follows the cell's style index to its cell format, then to its border entry, and
                // reports whether that bottom border is Medium, which is what width 2 is written
                // as.
                Func<string, bool> medium = r => borders[(int)book.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().ElementAt((int)cells[r].StyleIndex.Value).BorderId.Value].BottomBorder.Style?.Value == BorderStyleValues.Medium;
                Assert.Equal(new[] { false, false, true }, new[] { "B3", "B4", "B5" }.Select(medium).ToArray());
            }
        }
    }
}
