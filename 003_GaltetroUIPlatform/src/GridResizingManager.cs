using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Takes row and column resizing over from a grid: the grid keeps its sizes while a border is
    /// dragged, a line shows where it will go, and on release ResizeRow or ResizeColumn tells the
    /// new size, so the owner can store it in its model and repopulate.
    /// </summary>
    public class GridResizingManager
    {
        private readonly C1FlexGridEx _grid;

        // 正在调整的是行（true）还是列（false）。
        private bool _isRow;
        private int _index;
        private int _start;
        private int _size;
        private int _newSize;

        public GridResizingManager(C1FlexGridEx grid)
        {
            _grid = grid;
            _grid.BeforeResizeRow += (s, e) => Begin(e, true, e.Row, _grid.Rows[e.Row].HeightDisplay);
            _grid.BeforeResizeColumn += (s, e) => Begin(e, false, e.Col, _grid.Cols[e.Col].WidthDisplay);
            _grid.MouseMove += _grid_MouseMove;
            _grid.MouseUp += _grid_MouseUp;
            _grid.Paint += _grid_Paint;
        }

        // 行高被拖动调整后。
        public event EventHandler<ResizeEventArgs> ResizeRow;

        // 列宽被拖动调整后。
        public event EventHandler<ResizeEventArgs> ResizeColumn;

        // 指示是否正在拖动行或列的边界。
        public bool IsResizing { get; private set; }

        private void Begin(RowColEventArgs e, bool isRow, int index, int size)
        {
            // The grid's own drag is cancelled; this manager follows the mouse instead.
            e.Cancel = true;
            var p = _grid.PointToClient(Control.MousePosition);
            _isRow = isRow;
            _index = index;
            _start = isRow ? p.Y : p.X;
            _size = _newSize = size;
            IsResizing = true;
        }

        private void _grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsResizing) return;
            // A row or column keeps at least one pixel.
            _newSize = Math.Max(1, _size + (_isRow ? e.Y : e.X) - _start);
            _grid.Invalidate();
        }

        private void _grid_MouseUp(object sender, MouseEventArgs e)
        {
            if (!IsResizing) return;
            IsResizing = false;
            _grid.Invalidate();
            var args = new ResizeEventArgs(_index, _newSize);
            if (_isRow)
                ResizeRow?.Invoke(this, args);
            else
                ResizeColumn?.Invoke(this, args);
        }

        // 绘制拖动中的边界位置。
        private void _grid_Paint(object sender, PaintEventArgs e)
        {
            if (!IsResizing) return;
            using (var pen = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
            {
                var rc = _isRow ? _grid.GetCellRect(_index, 0) : _grid.GetCellRect(0, _index);
                if (_isRow)
                    e.Graphics.DrawLine(pen, 0, rc.Top + _newSize, _grid.ClientSize.Width, rc.Top + _newSize);
                else
                    e.Graphics.DrawLine(pen, rc.Left + _newSize, 0, rc.Left + _newSize, _grid.ClientSize.Height);
            }
        }
    }
}
