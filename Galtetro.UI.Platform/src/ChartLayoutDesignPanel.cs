/*
 * A splitter panel used as a design surface where child controls are dragged over a grid of
 * fixed-size cells, and pixel positions are mapped to and from cell indices. StartDragControl
 * captures the mouse and begins a drag. Mouse moves then raise DragMovingHandle, and a mouse-up or
 * FinishDrag raises DragEndHandle; one window message cancels the drag instead. Horizontal
 * scrolling is suppressed in non-client sizing, layout and ScrollToControl, so only vertical
 * scrolling remains. An optional dashed grid is painted shifted by the vertical scroll offset.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using C1.Win.C1SplitContainer;
using System.Runtime.InteropServices;

namespace Galtetro.UI.Platform
{
	public class ChartLayoutDesignPanel : C1SplitterPanel
	{

        private const int WM_NCCALCSIZE = 0x83;
        private const int SB_HORZ = 0;
        private const int WS_HSCROLL = 0x00100000;
        private const int GWL_STYLE = -16;

        public static readonly int GridCellDefaultHeight = 60;

		public delegate void DragEventHandle(object sender,Control dragTarget, MouseEventArgs args);
		public event DragEventHandle DragMovingHandle;
		public event DragEventHandle DragEndHandle;

		public Control InDraggingControl
		{
			get
			{
				return _inDraggingControl;
			}
		}

		public bool IsInDragging
		{
			get
			{
				return _isInDragingControl;
			}
		}

        public bool ShowGridLine;

        public Color GridLineColor = Color.DarkGray;
        public int GridLineWidth = 1;
        public int GridCellHorizontalCount { get; private set; } = 12;
        public int GridCellWidth = 132;
        public int GridCellHeight = GridCellDefaultHeight;
        public int GridHorizontalSpace = 15;
        public int GridVerticalSpace = 15;
        public int LeftAndRightEdgePadding = 15;

        protected bool _isInDragingControl;
		protected Control _inDraggingControl;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

        public ChartLayoutDesignPanel() : base() {
            DoubleBuffered = true;            
        }

		/// <summary>
		/// Capturing the mouse makes move and up messages reach this panel even while the pointer
		/// is over the dragged child or outside the panel.
		/// </summary>
		public void StartDragControl(Control target)
		{
			_isInDragingControl = true;
			_inDraggingControl = target;
            Capture = true;
		}

		public void FinishDrag()
		{
			if (!_isInDragingControl)
			{
				return;
			}

			FinishDragImpl(null);
		}

        /// <summary>
        /// The drag state is copied and then cleared before DragEndHandle runs, so the handler
        /// already sees IsInDragging as false. A null e comes from FinishDrag; the method then
        /// builds left-button args at the current cursor position in client coordinates.
        /// </summary>
        private void FinishDragImpl(MouseEventArgs e)
        {
            bool wasDragging = _isInDragingControl;
            Control dragTarget = _inDraggingControl;
            _isInDragingControl = false;
            _inDraggingControl = null;

            if (Capture)
            {
                Capture = false;
            }

            if (!wasDragging)
            {
                return;
            }
            if (e == null)
            {
                Point point = PointToClient(MousePosition);
                e = new MouseEventArgs(MouseButtons.Left, 0, point.X, point.Y, 0);
            }
            DragEndHandle.Invoke(this, dragTarget, e);
        }

        /// <summary>
        /// Unlike FinishDragImpl, this passes null event args to DragEndHandle, so handlers must
        /// accept a null e. The state is cleared only after the handler returns.
        /// </summary>
        private void CancelDrag()
        {
            if (Capture)
            {
                Capture = false;
            }

            if (!_isInDragingControl)
            {
                return;
            }
            DragEndHandle.Invoke(this, _inDraggingControl, null);

            _isInDragingControl = false;
            _inDraggingControl = null;
        }

        /// <summary>
        /// The column index is the x offset minus the edge padding, divided by cell width plus
        /// horizontal space. For example, with padding 15, width 132 and space 15, x=200 gives
        /// (200-15)/147=1. The row index is y divided by cell height plus vertical space, with no
        /// top offset subtracted: y=160 gives 160/75=2.
        /// </summary>
        public Point GetGridCellIndex(int x, int y)
        {
            int xIndex;
            if (x < LeftAndRightEdgePadding)
            {
                xIndex = 0;
            }
            else if (x > 0)
            {
                xIndex = (x - LeftAndRightEdgePadding) / (GridCellWidth + GridHorizontalSpace);
            }
            else
            {
                xIndex = x / (GridCellWidth + GridHorizontalSpace);
            }

            int yIndex = y / (GridCellHeight + GridVerticalSpace);

            return new Point(xIndex, yIndex);
        }
        /// <summary>
        /// This is the inverse of GetGridCellIndex for non-negative indices. xIndex 2 gives
        /// X=2*147+15=309, and yIndex 1 gives Y=75+15=90. Index -1 places the cell just left of or
        /// above the origin (X=-132). Index -2 gives X=-(147+132)=-279.
        /// </summary>
        public Rectangle GetGridCellRectangleInScrollArea(int xIndex, int yIndex)
        {
            Rectangle cellRectangle = new Rectangle();
            cellRectangle.Width = this.GridCellWidth;
            cellRectangle.Height = this.GridCellHeight;

            if (xIndex >= 0)
            {
                cellRectangle.X = xIndex * (GridCellWidth + GridHorizontalSpace) + LeftAndRightEdgePadding;
            }
            else if (xIndex >= -1)
            {
                cellRectangle.X = -GridCellWidth;
            }
            else
            {
                cellRectangle.X = -((-xIndex - 1) * (GridCellWidth + GridHorizontalSpace) + (GridCellWidth));
            }

            if (yIndex >= 0)
            {
                cellRectangle.Y = yIndex * (GridCellHeight + GridVerticalSpace) + GridVerticalSpace;
            }
            else if (yIndex >= -1)
            {
                cellRectangle.Y = -GridCellHeight;
            }
            else
            {
                cellRectangle.Y = -((-yIndex - 1) * (GridCellHeight + GridVerticalSpace) + (GridCellHeight));
            }
            return cellRectangle;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            FinishDragImpl(e);
        }

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			
			if (_isInDragingControl)
			{
				DragMovingHandle.Invoke(this, _inDraggingControl, e);
			}
		}

        protected override void WndProc(ref Message m)
        {
            // Removing the style bit before the base call makes the non-client area be computed
            // without room for a horizontal bar.
            if (m.Msg == WM_NCCALCSIZE && this.IsHandleCreated)
            {
                int windowStyle = GetWindowLong(this.Handle, GWL_STYLE);//主要代码，只要窗口含有水平滚动条
                if ((windowStyle & WS_HSCROLL) != 0)
                {
                    SetWindowLong(this.Handle, GWL_STYLE, windowStyle & ~WS_HSCROLL);//将其变为不含水平滚动条
                }
            }
            base.WndProc(ref m);

            if (m.Msg == WM_NCCALCSIZE && this.IsHandleCreated)
            {
                HideHorizontalScrollBar();
            }

			// A drag in progress is cancelled on this message, which reports null args instead of
			// a position.
			if (m.Msg == 533 && _isInDragingControl)
			{
				CancelDrag();
			}
		}

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (ShowGridLine)
            {
                DrawLayoutGrid(e.Graphics);
            }
        }

        /// <summary>
        /// Rows start at GridVerticalSpace, and AutoScrollPosition.Y is added to each row (that
        /// value is zero or negative when scrolled down). Rows wholly above the client area are
        /// skipped, and the loop stops at the first row below it. Each drawn row holds
        /// GridCellHorizontalCount cells.
        /// </summary>
        private void DrawLayoutGrid(Graphics g)
        {
            int clientHeight = this.ClientSize.Height;
            
            using (Pen gridPen = new Pen(GridLineColor, GridLineWidth))
            {
                gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                int gridCellX;
                int gridCellY;
                gridCellX = LeftAndRightEdgePadding;
                gridCellY = GridVerticalSpace;
                Point p= this.AutoScrollPosition;
                int offy = p.Y; 
                for (int i = 0; i < 10000; i++)
                {
                    int y = gridCellY + i * (GridCellHeight + GridVerticalSpace)+ offy;
                    if (y + GridCellHeight < 0)
                    {
                        continue;
                    }
                    if (y > clientHeight)
                    {
                        break;
                    }
                    for (int j = 0; j < GridCellHorizontalCount; j++)
                    {
                        int x = gridCellX + j * (GridCellWidth + GridHorizontalSpace);
                        g.DrawRectangle(gridPen, x, y, GridCellWidth, GridCellHeight);
                    }
                }
            }            
        }

        /// <summary>
        /// DisplayRectangle.Location is the current scroll position, so returning it keeps the
        /// vertical offset when a child gains focus. X is forced to 0 so no horizontal scroll
        /// happens.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            Point p = this.DisplayRectangle.Location;
            p.X = 0;
            return p;
        }

        // user32 is there on Windows only; elsewhere (Mono) the panel's own scroll bar is hidden.
        private void HideHorizontalScrollBar()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                ShowScrollBar(this.Handle, SB_HORZ, false);
            else
                HorizontalScroll.Visible = false;
        }

        /// <summary>
        /// The bar is hidden before the base layout runs, so layout does not bring the horizontal
        /// bar back.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            HideHorizontalScrollBar();
            base.OnLayout(levent);
        }
	}
}
