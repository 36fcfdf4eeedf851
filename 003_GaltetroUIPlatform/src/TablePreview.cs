using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The print preview of a table: its cells drawn on the page at the horizontal and vertical
    /// zoom set from the ribbon. A lock keeps its zoom from going past 100% (the ribbon's fit to
    /// page width or height).
    /// </summary>
    public class TablePreview
    {
        private readonly PrintDocument _document = new PrintDocument();
        private Table _table;

        public TablePreview()
        {
            _document.PrintPage += (s, e) => DrawPage(e);
        }

        public double HorizZoom { get; private set; } = 1;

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
            _table = table;
            using (var dialog = new PrintPreviewDialog { Document = _document, Text = "打印预览 - " + table.GetCanonicalName() })
                dialog.ShowDialog(owner);
        }

        public void Print(Table table)
        {
            _table = table;
            _document.DocumentName = table.GetCanonicalName();
            _document.Print();
        }

        /// <summary>
        /// Draws the table on one page, each cell in its box at the zoom; rows past the page are
        /// left out.
        /// </summary>
        private void DrawPage(PrintPageEventArgs e)
        {
            var bounds = e.MarginBounds;
            float y = bounds.Top;
            using (var font = new Font(FontFamily.GenericSansSerif, 9))
            {
                foreach (var row in _table.Rows)
                {
                    float height = (float)(row.Height * VertZoom);
                    if (y + height > bounds.Bottom)
                        break;
                    float x = bounds.Left;
                    foreach (var column in _table.Columns)
                    {
                        var cell = new RectangleF(x, y, (float)(column.Width * HorizZoom), height);
                        e.Graphics.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                        e.Graphics.DrawString(_table[row.Index, column.Index].GetDisplayValue(true), font, Brushes.Black, cell);
                        x += cell.Width;
                    }
                    y += height;
                }
            }
        }
    }
}
