/*
 * Renders a model table onto print pages through one PrintDocument, used both by the preview
 * dialog and by direct printing. Show and Print set the table and start the document; BeginPrint
 * resets the paging state, and each PrintPage call runs DrawPage, which resumes at _nextRow and
 * reports whether another page follows. DrawPage lays out the title, column captions, body rows
 * with merged cells and the foot, scaling widths by HorizZoom, heights by VertZoom and font sizes
 * by the smaller of the two. All text goes through DrawText, which trims it to the box and draws
 * it at a computed point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The print preview of a table: the table drawn on its pages at the horizontal and vertical
    /// zoom set from the ribbon. A lock keeps its zoom from going past 100% (the ribbon's fit to
    /// page width or height).
    /// </summary>
    public class TablePreview
    {
        /// <summary>
        /// One document serves every Show and Print; its handlers are attached once, in the
        /// constructor.
        /// </summary>
        private readonly PrintDocument _document = new PrintDocument();
        private Table _table;
        /// <summary>
        /// Index of the first body row not yet drawn; it carries over from one page to the next.
        /// </summary>
        private int _nextRow;
        /// <summary>
        /// Rows drawn on the current page so far. At zero, a row is drawn even if it overflows, so
        /// a row taller than the page cannot stall paging, and a merge begun on an earlier page is
        /// drawn again.
        /// </summary>
        private int _rowsOnPage;
        /// <summary>
        /// Set when all rows are drawn but the foot did not fit under them; the next page then
        /// draws the foot alone.
        /// </summary>
        private bool _footOnly;
        private float _textScale = 1;

        public TablePreview()
        {
            // Without this reset a second Show or Print would start past the last row and draw
            // only the foot.
            _document.BeginPrint += (s, e) => { _nextRow = 0; _footOnly = false; };
            _document.PrintPage += (s, e) => DrawPage(e);
        }

        public double HorizZoom { get; private set; } = 1;

        /// <summary>
        /// Row heights are multiplied by this; font sizes use the smaller of this and HorizZoom.
        /// </summary>
        public double VertZoom { get; private set; } = 1;

        public bool WidthLock { get; set; }

        public bool HeightLock { get; set; }

        public void ChangeHorizZoom(double zoom)
        {
            HorizZoom = zoom;
        }

        public void ChangeVertZoom(double zoom)
        {
            VertZoom = zoom;
        }

        /// <summary>
        /// Shows the table's pages in a preview window until it is closed.
        /// </summary>
        public void Show(Table table, IWin32Window owner)
        {
            // The table must be set before the dialog opens, because the preview runs the document
            // while it is shown.
            _table = table;
            using (var dialog = new PrintPreviewDialog { Document = _document, Text = "打印预览 - " + table.GetCanonicalName(), Bounds = Screen.PrimaryScreen.WorkingArea })
                dialog.ShowDialog(owner);
        }

        public void Print(Table table)
        {
            _table = table;
            _document.DocumentName = table.GetCanonicalName();
            // Mono's preview leaves its own controller on the document, which prints to nothing.
            _document.PrintController = new StandardPrintController();
            _document.Print();
        }

        /// <summary>
        /// Draws the next page of the table at the zoom, as the editor shows it: the title and its
        /// rows on the first page, the column captions on every page, the rows that fit, and the
        /// foot after the last row (on a page of its own when it does not fit under it). Text is
        /// drawn at a point: Mono's print path leaves out text drawn into a rectangle.
        /// </summary>
        private void DrawPage(PrintPageEventArgs e)
        {
            // Mono's print path draws text at a hundredth of an inch a point (its preview and
            // shapes as they are).
            _textScale = _document.PrintController.IsPreview ? 1 : 0.72f;
            var bounds = e.MarginBounds;
            float y = bounds.Top;
            // For example, HorizZoom 0.8 and VertZoom 1.2 give fonts at 80% of their size.
            float zoom = (float)Math.Min(HorizZoom, VertZoom);
            var columns = _table.Columns.Where(c => c.Visible).ToList();
            // Width of the visible columns at the zoom; the title and the foot are stretched to
            // it.
            float width = columns.Sum(c => (float)(c.Width * HorizZoom));
            // The title goes only on the first page: no row drawn yet and not the foot-only page.
            if (_nextRow == 0 && !_footOnly)
                y = DrawTitle(e.Graphics, bounds.Left, y, width, zoom);
            if (!_footOnly)
                y = DrawCaptions(e.Graphics, columns, bounds.Left, y, zoom);
            while (!_footOnly && _nextRow < _table.Rows.Count)
            {
                var row = _table.Rows[_nextRow];
                float height = (float)(row.Height * VertZoom);
                // A row crossing the bottom margin waits for the next page unless it is the first
                // on this one. With bottom 1000, y 980 and height 30, it breaks only if a row is
                // already on the page.
                if (y + height > bounds.Bottom && _rowsOnPage > 0)
                    break;
                float x = bounds.Left;
                foreach (var column in columns)
                {
                    float cellWidth = (float)(column.Width * HorizZoom);
                    var merge = _table.MergedCells.FirstOrDefault(m => m.Top <= row.Index && row.Index <= m.Bottom && m.Left <= column.Index && column.Index <= m.Right);
                    if (merge == null)
                        DrawCell(e.Graphics, _table[row.Index, column.Index], new RectangleF(x, y, cellWidth, height), zoom);
                    else if (column == columns.First(c => c.Index >= merge.Left) && (row.Index == merge.Top || _rowsOnPage == 0))
                    {
                        float mergeWidth = columns.Where(c => c.Index >= merge.Left && c.Index <= merge.Right).Sum(c => (float)(c.Width * HorizZoom));
                        // Height from this row to the merge's bottom, e.g. row 5 of a merge over
                        // rows 3 to 7 sums rows 5 to 7; the draw below cuts it at the bottom
                        // margin.
                        float mergeHeight = Enumerable.Range(row.Index, merge.Bottom - row.Index + 1).Sum(r => (float)(_table.Rows[r].Height * VertZoom));
                        DrawCell(e.Graphics, merge.TopLeft, new RectangleF(x, y, mergeWidth, Math.Min(mergeHeight, bounds.Bottom - y)), zoom);
                    }
                    x += cellWidth;
                }
                y += height;
                _nextRow++;
                _rowsOnPage++;
            }
            // Resets the count so the next page again accepts its first row unconditionally.
            _rowsOnPage = 0;
            if (_nextRow < _table.Rows.Count)
            {
                e.HasMorePages = true;
                return;
            }
            float footHeight = _table.Foot.Rows.Sum(r => (float)(r.Height * VertZoom));
            // If the foot does not fit under the last row it gets a page of its own, where it
            // starts at the top margin and is drawn whether or not it fits.
            if (!_footOnly && y + footHeight > bounds.Bottom)
            {
                _footOnly = true;
                e.HasMorePages = true;
                return;
            }
            DrawFoot(e.Graphics, bounds.Left, y, width, zoom);
            e.HasMorePages = false;
        }

        // 标题格及其下的标题行：标题行的格平分表格的宽度，末格延伸到行尾。
        private float DrawTitle(Graphics graphics, float left, float y, float width, float zoom)
        {
            var titleCell = _table.Title.TitleCell;
            using (var sizing = CreateFont(titleCell, 1))
            using (var font = CreateFont(titleCell, zoom))
            {
                // Measured with the unzoomed font so that only VertZoom scales the title row: at
                // least the default row height, or the font height plus 16.
                float height = (float)(Math.Max(TableFoot.DefaultRowHeight, sizing.Height + 16) * VertZoom);
                DrawText(graphics, titleCell.GetDisplayValue(), font, titleCell.ForeColor, new RectangleF(left, y, width, height), titleCell.Align);
                y += height;
            }
            // The widest title row sets the grid, at least 1 even with no rows. With rows of 3 and
            // 2 cells, cols is 3: the second row's cells start at 0 and one third, and its last
            // cell runs to the right edge.
            int cols = Math.Max(1, _table.Title.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(0).Max());
            foreach (var row in _table.Title.Rows)
            {
                float height = (float)(row.Height * VertZoom);
                for (int col = 0; col < row.Cells.Count; col++)
                {
                    float x = left + width * col / cols;
                    float right = col == row.Cells.Count - 1 ? left + width : left + width * (col + 1) / cols;
                    DrawTitleCell(graphics, row.Cells[col], new RectangleF(x, y, right - x, height), zoom);
                }
                y += height;
            }
            return y;
        }

        // 列标题：以“_”分开的标题各占一行，相同的部分合并。
        private float DrawCaptions(Graphics graphics, List<Column> columns, float left, float y, float zoom)
        {
            int rows = _table.GetNumCaptionRows();
            var merges = _table.GetMergeInfo(false);
            // Each caption row's height is the difference of cumulative header heights, scaled by
            // VertZoom.
            var heights = Enumerable.Range(0, rows).Select(r => (float)(_table.SumHeaderHeight(r + 1) - _table.SumHeaderHeight(r)) * (float)VertZoom).ToList();
            for (int r = 0; r < rows; r++)
            {
                float x = left;
                foreach (var column in columns)
                {
                    var merge = merges.FirstOrDefault(m => m.r1 <= r && r <= m.r2 && m.c1 <= column.Index && column.Index <= m.c2);
                    // A merged caption is drawn only at its top row and first visible column.
                    if (merge == null || (merge.r1 == r && column == columns.First(c => c.Index >= merge.c1)))
                    {
                        int r2 = merge == null ? r : merge.r2;
                        float width = merge == null ? (float)(column.Width * HorizZoom) : columns.Where(c => c.Index >= merge.c1 && c.Index <= merge.c2).Sum(c => (float)(c.Width * HorizZoom));
                        // The box starts below the caption rows above r and spans rows r to r2.
                        var box = new RectangleF(x, y + heights.Take(r).Sum(), width, heights.Skip(r).Take(r2 - r + 1).Sum());
                        // The text comes from the merge's first column: for a caption "A_B", row 0
                        // shows "A" and row 1 "B", and rows past the parts stay blank.
                        var parts = _table.Columns[merge == null ? column.Index : merge.c1].CaptionDisplay.Split('_');
                        graphics.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
                        using (var font = column.GetCaptionFont())
                        using (var zoomed = new Font(font.FontFamily, font.Size * zoom, font.Style))
                            DrawText(graphics, r < parts.Length ? parts[r] : string.Empty, zoomed, column.CaptionStyle.ForeColor ?? Color.Black, box, column.CaptionStyle.Align ?? CellTextAlign.MiddleCenter);
                    }
                    // x moves by every visible column, drawn or covered, so the next column lines
                    // up.
                    x += (float)(column.Width * HorizZoom);
                }
            }
            return y + heights.Sum();
        }

        // 表底：各列按其宽度分摊表格的宽度，不画格线。
        private void DrawFoot(Graphics graphics, float left, float y, float width, float zoom)
        {
            var foot = _table.Foot;
            float total = foot.Columns.Sum(c => (float)c.Width);
            // Foot columns split the table width by their own widths: widths 1 and 3 over 400 give
            // edges at 0, 100 and 400 from left.
            var lefts = Enumerable.Range(0, foot.Columns.Count + 1).Select(c => left + width * foot.Columns.Take(c).Sum(col => (float)col.Width) / total).ToList();
            // Both lists hold one edge more than there are columns or rows, so lefts[c2 + 1] and
            // tops[r2 + 1] are the far edges of a cell or merge.
            var tops = Enumerable.Range(0, foot.Rows.Count + 1).Select(r => y + foot.Rows.Take(r).Sum(row => (float)(row.Height * VertZoom))).ToList();
            for (int r = 0; r < foot.Rows.Count; r++)
            {
                for (int c = 0; c < foot.Rows[r].Cells.Count && c < foot.Columns.Count; c++)
                {
                    var merge = foot.Merges.FirstOrDefault(m => m.TopRow <= r && r <= m.BottomRow && m.LeftColumn <= c && c <= m.RightColumn);
                    if (merge != null && (merge.TopRow != r || merge.LeftColumn != c))
                        continue;
                    // Merges are clamped to the foot's rows and columns so the edge lookups stay
                    // in range.
                    int r2 = merge == null ? r : Math.Min(merge.BottomRow, foot.Rows.Count - 1);
                    int c2 = merge == null ? c : Math.Min(merge.RightColumn, foot.Columns.Count - 1);
                    DrawTitleCell(graphics, foot.GetCell(r, c), RectangleF.FromLTRB(lefts[c], tops[r], lefts[c2 + 1], tops[r2 + 1]), zoom);
                }
            }
        }

        private void DrawCell(Graphics graphics, Cell cell, RectangleF box, float zoom)
        {
            // An empty back colour leaves the cell unfilled; the border is drawn in every case.
            if (!cell.DisplayBackColor.IsEmpty)
                using (var brush = new SolidBrush(cell.DisplayBackColor))
                    graphics.FillRectangle(brush, box);
            graphics.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
            // Unlike the title font, body cells take no strikeout.
            var style = (cell.DisplayBold ? FontStyle.Bold : FontStyle.Regular) | (cell.DisplayItalic ? FontStyle.Italic : FontStyle.Regular) | (cell.DisplayUnderline ? FontStyle.Underline : FontStyle.Regular);
            using (var font = new Font(cell.DisplayFontFamily, cell.DisplayFontSize * zoom, style))
                DrawText(graphics, cell.GetDisplayValue(true), font, cell.DisplayForeColor, box, cell.DisplayAlign);
        }

        private void DrawTitleCell(Graphics graphics, TableTitleCell cell, RectangleF box, float zoom)
        {
            if (!cell.BackColor.IsEmpty)
                using (var brush = new SolidBrush(cell.BackColor))
                    graphics.FillRectangle(brush, box);
            using (var font = CreateFont(cell, zoom))
                DrawText(graphics, cell.GetDisplayValue(), font, cell.ForeColor, box, cell.Align);
        }

        private static Font CreateFont(TableTitleCell cell, float zoom)
        {
            var style = (cell.Bold ? FontStyle.Bold : FontStyle.Regular) | (cell.Italic ? FontStyle.Italic : FontStyle.Regular)
                | (cell.Underline ? FontStyle.Underline : FontStyle.Regular) | (cell.Strikeout ? FontStyle.Strikeout : FontStyle.Regular);
            return new Font(cell.FontFamily, cell.FontSize * zoom, style);
        }

        /// <summary>
        /// Draws the text at the point its alignment gives in the box (the grid's mapping of the
        /// alignment), cut to the box's width: Mono's print path also leaves out text drawn
        /// under a clip.
        /// </summary>
        private void DrawText(Graphics graphics, string text, Font font, Color color, RectangleF box, CellTextAlign align)
        {
            // Null or empty text draws nothing, which also keeps the trimming below from working
            // on an empty string.
            if (string.IsNullOrEmpty(text))
                return;
            var size = graphics.MeasureString(text, font);
            // Drops one character at a time until the text fits within the box less 2 units; one
            // character is always kept, even if still too wide.
            while (size.Width > box.Width - 2 && text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
                size = graphics.MeasureString(text, font);
            }
            // The alignment's name gives its parts: horizontal from the start and vertical from
            // the end; anything other than Center or Right goes left, and anything other than Top
            // or Bottom goes to the middle.
            var place = C1FlexGridEx.ToTextAlign(align).ToString();
            // For a box at X 100 and width 80 with text 40 wide, centre gives 120 and right gives
            // 139.
            float x = place.StartsWith("Center") ? box.X + (box.Width - size.Width) / 2 : place.StartsWith("Right") ? box.Right - size.Width - 1 : box.X + 1;
            float y = place.EndsWith("Top") ? box.Y : place.EndsWith("Bottom") ? box.Bottom - size.Height : box.Y + (box.Height - size.Height) / 2;
            // The scale is set just for this string and cleared by ResetTransform afterwards.
            graphics.ScaleTransform(_textScale, _textScale);
            using (var brush = new SolidBrush(color.IsEmpty ? Color.Black : color))
                graphics.DrawString(text, font, brush, new PointF(x, y));
            graphics.ResetTransform();
        }
    }
}
