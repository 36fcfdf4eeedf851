using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Lets a grid without header rows or columns be resized at its cell borders: where the grid
    /// allows it (AllowResizing), dragging the bottom or right border of a cell (a merged range
    /// counts as one cell) shows a line where it will go, and on release ResizeRow or
    /// ResizeColumn tells the new size. The grid keeps its sizes; the owner stores the new one in
    /// its model and repopulates.
    /// </summary>
    public class GridResizingManager
    {
        // 边界两侧可拖动的像素数。
        private const int EdgeWidth = 3;

        private readonly C1FlexGridEx _grid;

        // 正在调整的是行（true）还是列（false）。
        private bool _isRow;
        private int _index;
        private int _start;
        private int _size;
        private int _newSize;
        private bool _cursorSet;

        public GridResizingManager(C1FlexGridEx grid)
        {
            _grid = grid;
            _grid.BeforeMouseDown += _grid_BeforeMouseDown;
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

        private void _grid_BeforeMouseDown(object sender, BeforeMouseDownEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !FindEdge(e.X, e.Y, out _isRow, out _index)) return;
            // The grid does not select the cell under a border being dragged.
            e.Cancel = true;
            _start = _isRow ? e.Y : e.X;
            _size = _newSize = _isRow ? _grid.Rows[_index].HeightDisplay : _grid.Cols[_index].WidthDisplay;
            IsResizing = true;
        }

        private void _grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsResizing)
            {
                // A row or column keeps at least one pixel.
                _newSize = Math.Max(1, _size + (_isRow ? e.Y : e.X) - _start);
                _grid.Invalidate();
                return;
            }
            bool isRow;
            int index;
            if (FindEdge(e.X, e.Y, out isRow, out index))
            {
                _grid.Cursor = isRow ? Cursors.HSplit : Cursors.VSplit;
                _cursorSet = true;
            }
            else if (_cursorSet)
            {
                _grid.Cursor = Cursors.Default;
                _cursorSet = false;
            }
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
                if (_isRow)
                {
                    int y = _grid.GetCellRect(_index, 0).Top + _newSize;
                    e.Graphics.DrawLine(pen, 0, y, _grid.ClientSize.Width, y);
                }
                else
                {
                    int x = _grid.GetCellRect(0, _index).Left + _newSize;
                    e.Graphics.DrawLine(pen, x, 0, x, _grid.ClientSize.Height);
                }
            }
        }

        /// <summary>
        /// Whether (x, y) is on a border the grid lets resize; isRow and index tell the row or
        /// column whose bottom or right border it is.
        /// </summary>
        private bool FindEdge(int x, int y, out bool isRow, out int index)
        {
            isRow = false;
            index = -1;
            var hit = _grid.HitTest(x, y);
            if (hit.Type != HitTestTypeEnum.Cell) return false;
            var range = _grid.GetMergedRange(hit.Row, hit.Column);
            var topLeft = _grid.GetCellRect(range.TopRow, range.LeftCol);
            var bottomRight = _grid.GetCellRect(range.BottomRow, range.RightCol);
            bool rows = _grid.AllowResizing == AllowResizingEnum.Rows || _grid.AllowResizing == AllowResizingEnum.Both;
            bool cols = _grid.AllowResizing == AllowResizingEnum.Columns || _grid.AllowResizing == AllowResizingEnum.Both;
            if (rows && y >= bottomRight.Bottom - EdgeWidth)
                index = range.BottomRow;
            else if (rows && y < topLeft.Top + EdgeWidth)
                index = range.TopRow - 1;
            isRow = index >= 0;
            if (!isRow && cols && x >= bottomRight.Right - EdgeWidth)
                index = range.RightCol;
            else if (!isRow && cols && x < topLeft.Left + EdgeWidth)
                index = range.LeftCol - 1;
            return index >= 0;
        }
    }
}
