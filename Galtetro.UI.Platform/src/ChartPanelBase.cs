/*
 * Hosts one chart card as a custom-painted WinForms panel on a grid-based board. It maps the
 * card's cell span to pixel bounds through a host-supplied cell callback, and paints a rounded
 * frame with a top drag strip and a caption band. The host feeds pointer positions to OnMouseMove,
 * which sets hover flags and the cursor. OnMouseDown turns those flags into the move or resize
 * intent read through IsWantToDragPanelPosition and IsWantToDragPanelSize. Populdate stores the
 * card and runs subclass hooks, and hover enter/leave reset the state and rebuild the clip region.
 * Subclasses override the virtual hooks for export, selection, caching and teardown.
 */
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    // 图表面板的基础类
    public abstract class ChartPanelBase : Panel, INotUseThemeControl
    {
        /// <summary>
        /// Card currently shown; assigned by Populdate and null until then, so hooks that read it
        /// must run after Populdate.
        /// </summary>
        protected ChartCard _chartSetting;
        /// <summary>
        /// Built once from embedded resource bytes and shared by every instance; shown while the
        /// pointer is over the drag strip.
        /// </summary>
        private static Cursor _curDragForm = new Cursor(new MemoryStream(Properties.Resources.dragHand));

        /// <summary>
        /// Horizontal-resize cursor, used for the left and right edge zones.
        /// </summary>
        private static Cursor _curResizeFormWidth = Cursors.SizeWE;

        /// <summary>
        /// Vertical-resize cursor, used for the top and bottom edge zones.
        /// </summary>
        private static Cursor _curResizeFormHeight = Cursors.SizeNS;

        /// <summary>
        /// Diagonal cursor for the left-top and right-bottom corners; the next field covers the
        /// other diagonal (right-top and left-bottom).
        /// </summary>
        private static Cursor _curResizeFormLTRB = Cursors.SizeNWSE;

        private static Cursor _curResizeFormLBRT = Cursors.SizeNESW;

        //图表标题渲染字体
        private static readonly Font _chartNameRenderFont = new Font("微软雅黑", 9);

        /// <summary>
        /// 拖拽移动区域信息类
        /// </summary>
        protected class DragAreaSetting
        {
            /// <summary>
            /// Height in pixels of the drag strip at the top of the panel rectangle; the caption
            /// band starts directly below it.
            /// </summary>
            public int AreaHeight = 20;
        }

        /// <summary>
        /// 标题区域信息类
        /// </summary>
        /// 
        protected class CaptionAreaSetting
        {
            public CaptionAreaPosition Postion;

            /// <summary>
            /// Caption band height in pixels; 0 hides the caption, making IsNeedShowCaptionArea
            /// return false and OnPaint_Caption draw nothing.
            /// </summary>
            public int AreaSize = 30;
        }

        /// <summary>
        /// Which resize zone the pointer is over; OnMouseMove tests corners after edges, so a
        /// corner overrides an edge it overlaps.
        /// </summary>
        public enum BorderDragArea
        {
            None,
            TopEdge,
            LeftEdge,
            RightEdge,
            BottomEdge,
            LeftTopCorner,
            RightTopCorner,
            LeftBottomCorner,
            RightBottomCorner
        }

        public enum CaptionAreaPosition
        {
            Top//暂时设定为Top
        }

        protected DragAreaSetting _dragAreaSetting = new DragAreaSetting();
        protected CaptionAreaSetting _captionAreaSetting = new CaptionAreaSetting();

        /// <summary>
        /// Side of the square corner resize zones, measured from the control's outer corners, not
        /// from the inset panel rectangle.
        /// </summary>
        protected int _panelCornerDragAreaSize = 20;
        /// <summary>
        /// Added to _borderOutSideSpace to size the margin strips OnPaintBackground fills with the
        /// parent color: 5 + 10 = 15 px on each side.
        /// </summary>
        protected int _solidCircleRadius = 10;
        /// <summary>
        /// Gap between the control edge and the drawn frame; the panel rectangle is inset by it,
        /// and ReCalculatePostionAndSize and GetPutPositionOnGridCell grow the bounds by it so the
        /// frame lands on the grid cells.
        /// </summary>
        protected int _borderOutSideSpace = 5;
        /// <summary>
        /// Doubled wherever arcs are built, so each corner arc sits in a 12 x 12 box with the
        /// default of 6.
        /// </summary>
        protected int _cornerRadius = 6;//边框圆角半径
        protected Color _borderColor = Color.White;//可拖拽轮廓边框颜色
        protected Color _hotOverBorderColor = Color.Green;//可拖拽轮廓鼠标悬停时边框颜色
        /// <summary>
        /// Pen width for the frame; hover enter and leave reset it to 1.
        /// </summary>
        protected int _borderWidth = 1;//可拖拽轮廓边框宽度
        protected int _leftEdgePadding = 15; //左边内边距
        protected int _rightEdgePadding = 15;//右边内边距
        protected int _bottomEdgePadding = 15;//下边内边距
        /// <summary>
        /// Set by OnMouseMove when the pointer is inside the drag strip; cleared on mouse up and on
        /// hover enter/leave.
        /// </summary>
        protected bool _isMouseOverDragPanelArea = false;
        protected bool _isMouseOverCaptionArea = false;
        /// <summary>
        /// Move and resize intents captured on a left press; at most one is true after OnMouseDown.
        /// </summary>
        protected bool _isWantToDragPanelPosition = false;
        protected bool _isWantToDragPanelSize = false;
        protected BorderDragArea _mouseOverBorderArea = BorderDragArea.None;
        /// <summary>
        /// Set only by OnMouseHoveringEnter/Leave; it drives the hot border color and whether the
        /// drag-strip image is drawn.
        /// </summary>
        protected bool _isMouseHovering = false;

        /// <summary>
        /// Drawn centered in the drag strip while hovering, unless the text handle supplies a
        /// non-empty string; null draws nothing there.
        /// </summary>
        public Image DragAreaHeaderImage;

        public Color ShowMoreButtonShadowColor = Color.DarkGray;

        /// <summary>
        /// When null, GetShowMoreButtonRectangle returns an empty rectangle far off-screen, so no
        /// point hits it.
        /// </summary>
        public Image ShowMoreButtonImage;

        public Color ChartPanelColor = Color.White;

        /// <summary>
        /// When false, OnMouseMove returns at once, the drag strip is not painted and hovering no
        /// longer switches to the hot border color.
        /// </summary>
        public bool AllowEditChart = true;

        public Func<string, Operand> ChartDataSourceValueEvalCallback;

        public Func<string, IsFillFormula> GetFormulaFillInfoCallback;

        /// <summary>
        /// Returns the pixel rectangle of the grid cell at a column and row index; it must be set
        /// before ReCalculatePostionAndSize or GetPutPositionOnGridCell is called.
        /// </summary>
        public Func<int, int, Rectangle> GetGridCellRectangleCallback;

        /// <summary>
        /// Invoked from OnMouseDown for right presses, after MouseDownCallback.
        /// </summary>
        public Action<ChartPanelBase, MouseEventArgs> RightButtonClickCallback;

        /// <summary>
        /// Invoked for left presses after the move/resize intents are set, so the handler can read
        /// IsWantToDragPanelPosition and IsWantToDragPanelSize.
        /// </summary>
        public Action<ChartPanelBase, MouseEventArgs> LeftButtonClickCallback;

        /// <summary>
        /// Invoked on a double click only when it lands inside GetCaptionAreaRectangle.
        /// </summary>
        public Action<ChartPanelBase, MouseEventArgs> CaptionDoubleClickCallback;

        public Action<ChartPanelBase, MouseEventArgs> MouseDownCallback;

        public Action<ChartPanelBase, MouseEventArgs> LeftButtonDoubleClickCallback;

        public Action<ChartPanelBase, Operand> SelectedValueChangedHandle;

        /// <summary>
        /// A non-empty result replaces the drag-strip image with centered text drawn in the style's
        /// caption color.
        /// </summary>
        public Func<ChartPanelBase, string> GetDragAreaRenderStringHandle;

        /// <summary>
        /// Set from outside; while true the frame uses the hot color even when the pointer is not
        /// hovering.
        /// </summary>
        public bool IsInDraging;

        /// <summary>
        /// True only after a left press over the drag strip and while the strip flag still holds;
        /// OnMouseUp clears that flag, so this turns false on release even though the intent field
        /// stays set.
        /// </summary>
        public bool IsWantToDragPanelPosition => _isWantToDragPanelPosition && _isMouseOverDragPanelArea;

        /// <summary>
        /// Yields the zone only when a left press started a resize and the latest OnMouseMove still
        /// places the pointer on a zone; otherwise None.
        /// </summary>
        public BorderDragArea IsWantToDragPanelSize
        {
            get
            {
                if (!_isWantToDragPanelSize || _mouseOverBorderArea == BorderDragArea.None)
                {
                    return BorderDragArea.None;
                }
                return _mouseOverBorderArea;
            }
        }

        public bool IsMouseOverDragPanelArea => _isMouseOverDragPanelArea;

        public BorderDragArea MouseOverBorderArea => _mouseOverBorderArea;

        public int BorderOutSideSpace => _borderOutSideSpace;

        public ChartCard ChartSetting => _chartSetting;

        /// <summary>
        /// Setter does not repaint; the new color appears on the next paint.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
            }
        }

        /// <summary>
        /// Setter does not repaint; the color is used while hovering with editing allowed or while
        /// IsInDraging is set.
        /// </summary>
        public Color HotOverBorderColor
        {
            get
            {
                return _hotOverBorderColor;
            }
            set
            {
                _hotOverBorderColor = value;
            }
        }

        /// <summary>
        /// User paint with double buffering avoids flicker; ResizeRedraw repaints the whole control
        /// on every size change, so the rounded frame is redrawn to fit.
        /// </summary>
        public ChartPanelBase()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();//更新样式
            // Default images come from embedded resources and may be replaced afterwards through
            // the public fields.
            DragAreaHeaderImage = Properties.Resources.dragAreaHeader;
            ShowMoreButtonImage = Properties.Resources.menuMoreOperation;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// 重写此方法时，需要一并重写GetCaptionAreaRectangle方法
        /// </summary>
        /// <returns></returns>
        public virtual bool IsNeedShowCaptionArea()
        {
            // A null setting or a zero AreaSize means no caption band.
            if (_captionAreaSetting == null || _captionAreaSetting.AreaSize == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Smallest width in pixels the panel reports; subclasses can raise it.
        /// </summary>
        public virtual int GetMinWidth()
        {
            return 2;
        }

        public virtual int GetMinHeight()
        {
            return 2;
        }

        /// <summary>
        /// 设置是否允许显示提示
        /// </summary>
        /// <param name="allowShowTooltip"></param>
        /// <returns></returns>
        public virtual void SetAllowShowTooltip(bool allowShowTooltip)
        {
        }

        /// <summary>
        /// 获取该网格对应的坐标
        /// </summary>
        /// <param name="xIndex"></param>
        /// <param name="yIndex"></param>
        /// <returns></returns>
        public virtual Point GetPutPositionOnGridCell(int xIndex, int yIndex)
        {
            // Shifts the cell's top-left corner up and left by the border space so the frame lines
            // up with the cell; for example a cell at (100, 40) with a space of 5 gives (95, 35).
            // No scroll offset is added here.
            Rectangle cellRectangle = GetGridCellRectangleCallback.Invoke(xIndex, yIndex);
            return new Point(cellRectangle.X - BorderOutSideSpace, cellRectangle.Y - BorderOutSideSpace);
        }

        /// <summary>
        /// 重新定量计算位置长宽
        /// </summary>
        /// <param name="parentAutoScrollPosition"></param>
        public virtual void ReCalculatePostionAndSize(Point parentAutoScrollPosition, ChartCard chartSetting)
        {
            // A null card leaves the current bounds unchanged.
            if (chartSetting == null)
            {
                return;
            }
            // Width and Height are cell counts, so the bottom-right cell index is location + count
            // - 1; a count of 1 makes both lookups hit the same cell.
            Rectangle topLeftRect = GetGridCellRectangleCallback.Invoke(chartSetting.LocationX, chartSetting.LocationY);
            Rectangle bottomRightRect = GetGridCellRectangleCallback.Invoke(chartSetting.LocationX + chartSetting.Width - 1, chartSetting.LocationY + chartSetting.Height - 1);
            // Example: top-left cell at X 200, Y 100, bottom-right Right 500, Bottom 260, scroll
            // (-50, 0) and a space of 5 give Left 145, Top 95, Width 310, Height 170.
            Left = parentAutoScrollPosition.X + topLeftRect.X - BorderOutSideSpace;
            Top = parentAutoScrollPosition.Y + topLeftRect.Y - BorderOutSideSpace;
            Width = bottomRightRect.Right - topLeftRect.X + BorderOutSideSpace * 2;
            Height = bottomRightRect.Bottom - topLeftRect.Y + BorderOutSideSpace * 2;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // MouseDownCallback runs for every button before the button-specific handling.
            if (MouseDownCallback != null)
            {
                MouseDownCallback(this, e);
            }
            if (e.Button == MouseButtons.Right && RightButtonClickCallback != null)
            {
                RightButtonClickCallback(this, e);
            }
            if (e.Button == MouseButtons.Left)
            {
                // Both intents are cleared first so a press outside every zone leaves no stale
                // move or resize intent.
                _isWantToDragPanelPosition = false;
                _isWantToDragPanelSize = false;
                if (_isMouseOverDragPanelArea)
                {
                    _isWantToDragPanelPosition = true;
                }
                // A border zone beats the drag strip: the top edge zone overlaps the strip's upper
                // rows, and a press there must resize, not move.
                if (_mouseOverBorderArea != BorderDragArea.None)
                {
                    _isWantToDragPanelPosition = false;
                    _isWantToDragPanelSize = true;
                }
                if (LeftButtonClickCallback != null)
                {
                    LeftButtonClickCallback(this, e);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Only the strip flag is cleared here; the resize zone stays until the next
            // OnMouseMove or hover change recomputes it.
            _isMouseOverDragPanelArea = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (CaptionDoubleClickCallback != null)
            {
                // Computed at click time so it follows the panel's current size.
                var captionRect = GetCaptionAreaRectangle();
                if (captionRect.Contains(e.Location))
                {
                    CaptionDoubleClickCallback.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// 导出程当前界面的图像，默认为null
        /// </summary>
        /// <returns>如果返回null，则放弃导出当前窗口的</returns>
        public virtual Image ExportImage()
        {
            // Default null tells the caller to skip exporting this panel.
            return null;
        }
        public virtual Image ExportImage_AsPDFSubImage()
        {
            return null;
        }
        /// <summary>
        /// 获取选中值
        /// </summary>
        /// <returns>不是选择模式时返回null</returns>
        public virtual object GetSelectedValue()
        {
            return null;
        }
        /// <summary>
        /// 设置选中值
        /// </summary>
        /// <param name="value">值</param>
        public virtual void SetSelectedValue(object value)
        {
        }
        /// <summary>
        /// 滚动到当前选中值
        /// </summary>
        public virtual void ScrollSelectedValueToView()
        {
        }

        /// <summary>
        /// Called by the host when the pointer enters; it resets every hover and intent flag,
        /// restores the default cursor, rebuilds the clip region and repaints so the hot border and
        /// drag image appear.
        /// </summary>
        public virtual void OnMouseHoveringEnter()
        {
            _isMouseHovering = true;
            #region SetDefaultAndInvalidate

            _borderWidth = 1;
            _isMouseOverDragPanelArea = false;
            _mouseOverBorderArea = BorderDragArea.None;
            _isWantToDragPanelPosition = false;
            _isWantToDragPanelSize = false;
            _isMouseOverCaptionArea = false;
            Cursor = Cursors.Default;
            UpdateRegion();
            Invalidate();
            #endregion
        }

        public virtual void OnMouseHoveringLeave()
        {
            // Same reset as entering, without touching the cursor, and the repaint drops the hot
            // border and drag image.
            _isMouseHovering = false;
            #region SetDefaultAndInvalidate

            _borderWidth = 1;
            _isMouseOverDragPanelArea = false;
            _mouseOverBorderArea = BorderDragArea.None;
            _isWantToDragPanelPosition = false;
            _isWantToDragPanelSize = false;
            _isMouseOverCaptionArea = false;
            UpdateRegion();
            Invalidate();
            #endregion
        }

        /// <summary>
        /// Takes a point in this control's coordinates. The drag strip is tested first, then one
        /// edge (top, bottom, left, right, first match wins), then one corner, which overrides the
        /// edge. Example on a 200 x 100 control: the point (6, 4) lies in the top edge band (5, 2,
        /// 188, 6) and in the 20 x 20 left-top corner, so the result is LeftTopCorner with the NWSE
        /// cursor.
        /// </summary>
        public virtual void OnMouseMove(Point point)
        {
            if (AllowEditChart == false)
            {
                return;
            }

            var newCustor = Cursors.Default;
            var oldCustor = Cursor;
            _isMouseOverDragPanelArea = false;
            _mouseOverBorderArea = BorderDragArea.None;
            // Caption hover is tracked separately and does not affect the cursor.
            _isMouseOverCaptionArea = GetCaptionAreaRectangle().Contains(point);
            if (GetDragAreaRectangle().Contains(point))
            {
                _isMouseOverDragPanelArea = true;
                // The strip cursor is set first so any border zone tested below replaces it.
                newCustor = _curDragForm;
            }

            #region MoveBorder

            if (GetTopEdgeDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.TopEdge;
                newCustor = _curResizeFormHeight;
            }
            else if (GetBottomEdgeDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.BottomEdge;
                newCustor = _curResizeFormHeight;
            }
            else if (GetLeftEdgeDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.LeftEdge;
                newCustor = _curResizeFormWidth;
            }
            else if (GetRightEdgeDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.RightEdge;
                newCustor = _curResizeFormWidth;
            }
            if (GetLeftTopDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.LeftTopCorner;
                newCustor = _curResizeFormLTRB;
            }
            else if (GetRightTopDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.RightTopCorner;
                newCustor = _curResizeFormLBRT;
            }
            else if (GetLeftBottomDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.LeftBottomCorner;
                newCustor = _curResizeFormLBRT;
            }
            else if (GetRightBottomDragRectangle().Contains(point))
            {
                _mouseOverBorderArea = BorderDragArea.RightBottomCorner;
                newCustor = _curResizeFormLTRB;
            }

            #endregion MoveBorder

            // Only when no strip or border zone matched may a subclass supply a cursor for its own
            // content.
            if (newCustor == Cursors.Default)
            {
                var getNewCustor = OnGetChildControlCustor(point);
                if (getNewCustor != null)
                {
                    newCustor = getNewCustor;
                }
            }

            // Comparing with the current cursor avoids a repaint on every move; the repaint
            // happens only when the cursor changes.
            if (newCustor != oldCustor)
            {
                Cursor = newCustor;
                Invalidate();
            }
        }

        /// <summary>
        /// Returning null keeps the default cursor.
        /// </summary>
        protected virtual Cursor OnGetChildControlCustor(Point point)
        {
            return null;
        }

        public void Populdate(ChartCard setting)
        {
            // The card is stored before the hooks run so OnPopuldate and AfterPopuldate can read
            // _chartSetting, and the final Invalidate repaints with the new card.
            _chartSetting = setting;
            OnPopuldate(setting);
            AfterPopuldate();
            Invalidate();
        }
        protected virtual void OnPopuldate(ChartCard setting)
        {
        }
        protected virtual void AfterPopuldate()
        {
        }

        /// <summary>
        /// 离开图表方案时 记录的缓存数据。 通常为 数据条件变量的值。  默认返回null。<br /> 返回null则不记录缓存。
        /// </summary>
        /// <returns></returns>
        public virtual object GetCacheDataOnLeaveChartView()
        {
            return null;
        }
        #region Render
        /// <summary>
        /// Layers paint in this order so each one draws over the last: fill, drag strip, caption,
        /// then the border on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            OnPaint_ChartPanelBackground(e);
            OnPaint_DragArea(e);//绘制中心拖拽区
            OnPaint_Caption(e);//绘制标题区
            OnPaint_Boder(e);//绘制边框
        }

        /// <summary>
        /// Builds the four corner arcs as separate figures (StartFigure after each) so no straight
        /// lines join them; the box offsets depend on _borderWidth.
        /// </summary>
        private GraphicsPath GetRoundedRectangleCorner(Rectangle rect, int radius)
        {
            var gp = new GraphicsPath();
            var cornerRadius = radius * 2;
            var cornerRect = new Rectangle(rect.X, rect.Y, cornerRadius, cornerRadius);
            gp.AddArc(cornerRect, 180, 90);
            gp.StartFigure();
            cornerRect = new Rectangle(rect.Right - cornerRadius - _borderWidth - 1, rect.Y, cornerRadius + 2, cornerRadius + 1);
            gp.AddArc(cornerRect, 270, 90);
            gp.StartFigure();
            cornerRect = new Rectangle(rect.Right - cornerRadius - _borderWidth + 1, rect.Bottom - cornerRadius - _borderWidth - 3, cornerRadius + 1, cornerRadius + 4);
            gp.AddArc(cornerRect, 0, 90);
            gp.StartFigure();
            cornerRect = new Rectangle(rect.X, rect.Bottom - cornerRadius - _borderWidth, cornerRadius, cornerRadius + 1);
            gp.AddArc(cornerRect, 90, 90);
            gp.StartFigure();

            return gp;
        }

        /// <summary>
        /// Swaps in a new rounded clip region and disposes the old one only after the new one is
        /// assigned.
        /// </summary>
        private void UpdateRegion()
        {
            var oldRegion = Region;
            Region = GetPanelClipRegion();
            if (oldRegion != null)
            {
                oldRegion.Dispose();
            }
        }

        /// <summary>
        /// The clip region depends on Width and Height, so it is rebuilt after every size change.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateRegion();
        }

        /// <summary>
        /// Fills only four margin strips, 15 px wide with the defaults, in the parent's back color,
        /// so the area outside the rounded fill matches the surroundings. The interior is left to
        /// OnPaint_ChartPanelBackground. The bottom and right strips start at Height - 15 + 1 and
        /// Width - 15 + 1.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (var b = new SolidBrush(Parent != null ? Parent.BackColor : BackColor))
            {
                e.Graphics.FillRectangle(b, new Rectangle(0, 0, Width,
                    _borderOutSideSpace + _solidCircleRadius));
                e.Graphics.FillRectangle(b, new Rectangle(0, Height
                    - (_borderOutSideSpace + _solidCircleRadius) + 1,
                    Width, _borderOutSideSpace + _solidCircleRadius));
                e.Graphics.FillRectangle(b, new Rectangle(0, 0, _borderOutSideSpace + _solidCircleRadius, Height));
                e.Graphics.FillRectangle(b, new Rectangle(Width
                    - (_borderOutSideSpace + _solidCircleRadius) + 1, 0, _borderOutSideSpace + _solidCircleRadius, Height));
            }
        }

        protected virtual void OnPaint_ChartPanelBackground(PaintEventArgs e)
        {
            // Fills the rounded outline with ChartPanelColor; the brush is disposed after the
            // fill.
            using (var b = new SolidBrush(ChartPanelColor))
            {
                var back_path = GetChartPanelBackColorFillPath();
                e.Graphics.FillPath(b, back_path);
            }
        }

        /// <summary>
        /// 获取拖拽区矩形
        /// </summary>
        /// <returns></returns>
        protected System.Drawing.Rectangle GetDragAreaRectangle()
        {
            if (_dragAreaSetting == null)
            {
                // With no setting, an empty rectangle at (-1, -1) is returned so no point tests as
                // inside.
                return new Rectangle(-1, -1, 0, 0);
            }

            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            // Full width of the panel rectangle, AreaHeight tall, from its top: (5, 5, 188, 20) on
            // a 200 x 100 control.
            return new Rectangle(panelRect.X, panelRect.Y, panelRect.Width, _dragAreaSetting.AreaHeight);
        }
        protected System.Drawing.Rectangle GetMouseHitShowMoreButtonRectangle()
        {
            Rectangle showMoreBtnRect = GetShowMoreButtonRectangle();
            // Grows the hit area by 3 px on each side, so a 16 x 16 button takes clicks over 22 x
            // 22.
            showMoreBtnRect.Inflate(3, 3);
            return showMoreBtnRect;
        }
        protected System.Drawing.Rectangle GetShowMoreButtonRectangle()
        {
            if (ShowMoreButtonImage == null)
            {
                return new Rectangle(-10000, -10000, 0, 0);
            }
            Rectangle dragArea = GetDragAreaRectangle();
            // The image is centered vertically in the strip, and its left edge sits 30 px left of
            // the strip's right edge. Example: strip Y 5 and height 20 give a center of 15, so a
            // 16 px image starts at 7.
            int vCenter = (dragArea.Y + dragArea.Bottom) / 2;
            int top = vCenter - ShowMoreButtonImage.Height / 2;
            Rectangle r = new Rectangle(dragArea.Right - 30, top, ShowMoreButtonImage.Width, ShowMoreButtonImage.Height);
            return r;
        }
        protected System.Drawing.Rectangle GetCaptionAreaRectangle()
        {
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            // Band directly below the drag strip, AreaSize tall, then inset by the side paddings
            // less 6 px each. With paddings of 15 and a panel rectangle X 5, width 188, the band
            // has X 14 and width 170.
            Rectangle r = new Rectangle(panelRect.X, panelRect.Y + _dragAreaSetting.AreaHeight, panelRect.Width, _captionAreaSetting.AreaSize);
            int reducePix = 6;
            r.X += _leftEdgePadding - reducePix;
            r.Width -= _leftEdgePadding + _rightEdgePadding - 2 * reducePix;
            return r;
        }

        /// <summary>
        /// A 6 px band centered on the top side (3 px outside, 3 px inside) across the panel's full
        /// width; the other three edge zones follow the same pattern on their sides.
        /// </summary>
        protected System.Drawing.Rectangle GetTopEdgeDragRectangle()
        {
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            return new Rectangle(panelRect.X, panelRect.Y - 3, panelRect.Width, 6);
        }

        protected System.Drawing.Rectangle GetBottomEdgeDragRectangle()
        {
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            return new Rectangle(panelRect.X, panelRect.Bottom - 3, panelRect.Width, 6);
        }

        protected System.Drawing.Rectangle GetLeftEdgeDragRectangle()
        {
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            return new Rectangle(panelRect.X - 3, panelRect.Y, 6, panelRect.Height);
        }

        protected System.Drawing.Rectangle GetRightEdgeDragRectangle()
        {
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            return new Rectangle(panelRect.Right - 3, panelRect.Y, 6, panelRect.Height);
        }

        /// <summary>
        /// Corner zones use the control's own bounds, so each covers the margin outside the frame
        /// as well as its corner.
        /// </summary>
        protected System.Drawing.Rectangle GetLeftTopDragRectangle()
        {
            return new Rectangle(0, 0, _panelCornerDragAreaSize, _panelCornerDragAreaSize);
        }

        protected System.Drawing.Rectangle GetRightTopDragRectangle()
        {
            return new Rectangle(Width - _panelCornerDragAreaSize, 0, _panelCornerDragAreaSize, _panelCornerDragAreaSize);
        }

        protected System.Drawing.Rectangle GetLeftBottomDragRectangle()
        {
            return new Rectangle(0, Height - _panelCornerDragAreaSize, _panelCornerDragAreaSize, _panelCornerDragAreaSize);
        }

        protected System.Drawing.Rectangle GetRightBottomDragRectangle()
        {
            return new Rectangle(Width - _panelCornerDragAreaSize, Height - _panelCornerDragAreaSize, _panelCornerDragAreaSize, _panelCornerDragAreaSize);
        }

        protected virtual void OnPaint_DragArea(PaintEventArgs e)
        {
            // A read-only panel shows neither the drag text nor the drag image.
            if (AllowEditChart == false)
            {
                return;
            }

            string showText = null;
            if (GetDragAreaRenderStringHandle != null)
            {
                showText = GetDragAreaRenderStringHandle.Invoke(this);
            }

            // Text takes priority: when the handle returns text and a card is set, it is drawn
            // centered in the caption color of the card's style and no image is drawn.
            if (string.IsNullOrEmpty(showText) == false && _chartSetting != null)
            {
                Rectangle textRect = GetDragAreaRectangle();
                var curStyle = ChartStyleManager.GetNotNullChartStyleSetting(_chartSetting.ChartStyleId);
                var strFormat = new StringFormat();
                strFormat.LineAlignment = StringAlignment.Center;
                strFormat.Alignment = StringAlignment.Center;
                using (SolidBrush sb = new SolidBrush(curStyle.ColorPalette.ChartControlCaptionColor))
                {
                    e.Graphics.DrawString(showText, _chartNameRenderFont,
                        sb, textRect, strFormat);
                }

                return;
            }

            if (DragAreaHeaderImage == null)
            {
                return;
            }
            // The image is centered in the strip: for a (5, 5, 188, 20) strip and a 40 x 8 image
            // the center is (99, 15), so it is drawn at (79, 11).
            if (_isMouseHovering)//鼠标悬停时绘制拖拽区域图片
            {
                Rectangle dragPanelRect = GetDragAreaRectangle();
                int dragAreaCenterX = dragPanelRect.X + dragPanelRect.Width / 2;
                int dragAreaCenterY = dragPanelRect.Y + dragPanelRect.Height / 2;
                int imageDrawX = dragAreaCenterX - DragAreaHeaderImage.Width / 2;
                int imageDrawY = dragAreaCenterY - DragAreaHeaderImage.Height / 2;
                e.Graphics.DrawImage(DragAreaHeaderImage, imageDrawX, imageDrawY);
            }
        }

        protected virtual void OnPaint_Caption(PaintEventArgs e)
        {
            // A zero-height caption band draws nothing, and neither does an empty title.
            if (_captionAreaSetting.AreaSize == 0)
            {
                return;
            }
            else
            {
                if (string.IsNullOrEmpty(_chartSetting.ChartTitle) == false)
                {
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    Rectangle textRect = GetCaptionAreaRectangle();
                    var strFormat = new StringFormat();
                    // Text is top-aligned in the band; horizontal alignment maps Center to Center,
                    // Right to Far and anything else to Near.
                    strFormat.LineAlignment = StringAlignment.Near;

                    switch (_chartSetting.ChartTitleAlignment)
                    {
                        case ChartTextHorizontalAlignment.Center:
                            strFormat.Alignment = StringAlignment.Center;
                            break;

                        case ChartTextHorizontalAlignment.Right:
                            strFormat.Alignment = StringAlignment.Far;
                            break;

                        default:
                            strFormat.Alignment = StringAlignment.Near;
                            break;
                    }

                    var curStyle = ChartStyleManager.GetNotNullChartStyleSetting(_chartSetting.ChartStyleId);
                    using (SolidBrush sb = new SolidBrush(curStyle.ColorPalette.ChartControlCaptionColor))
                    {
                        e.Graphics.DrawString(_chartSetting.ChartTitle, ChartCard.ChartTitleFont,
                            sb, textRect, strFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the hot color while hovering with editing allowed, or while IsInDraging; otherwise
        /// it uses _borderColor.
        /// </summary>
        protected virtual void OnPaint_Boder(PaintEventArgs e)
        {
            Color curBorderColor = _borderColor;
            if (_isMouseHovering && AllowEditChart)
            {
                curBorderColor = _hotOverBorderColor;
            }
            else if (IsInDraging)
            {
                curBorderColor = _hotOverBorderColor;
            }
            GraphicsPath gp = new GraphicsPath();
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            int cornerRadius = _cornerRadius * 2;//圆角边框要用到的真实半径 -- 外径
            var leftTopCornerRect = new Rectangle(panelRect.X, panelRect.Y, cornerRadius, cornerRadius);
            // Within one figure each AddArc is joined to the previous arc by a straight line, and
            // CloseFigure closes the last segment, so the four arcs form a closed rounded
            // rectangle.
            gp.AddArc(leftTopCornerRect, 180, 90);

            var rightTopCornerRect = new Rectangle(panelRect.Right - cornerRadius, panelRect.Y, cornerRadius, cornerRadius);
            gp.AddArc(rightTopCornerRect, 270, 90);

            var rightBottomCornerRect = new Rectangle(panelRect.Right - cornerRadius, panelRect.Bottom - cornerRadius, cornerRadius, cornerRadius);
            gp.AddArc(rightBottomCornerRect, 0, 90);

            var leftBottomCornerRect = new Rectangle(panelRect.X, panelRect.Bottom - cornerRadius, cornerRadius, cornerRadius);
            gp.AddArc(leftBottomCornerRect, 90, 90);
            gp.CloseFigure();
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen p = new Pen(curBorderColor, _borderWidth))
            {
                e.Graphics.DrawPath(p, gp);
            }
        }

        /// <summary>
        /// 获取面板的 矩形边界。 获取到的矩形不会被鼠标悬停状态时绘制的区域填充。  矩形内边距 = 面板最外侧边距 + 2， 
        /// 使用：矩形外边距包含整个面板的绘制范围应该使用Inflate(2,2)
        /// </summary>
        /// <returns></returns>
        protected Rectangle GetPanelRectangle_OnNotMouseHoving()
        {
            return new Rectangle()
            {
                X = _borderOutSideSpace,
                Y = _borderOutSideSpace,
                //内外边距为5
                Width = this.Width - _borderOutSideSpace * 2 - 2,
                Height = this.Height - _borderOutSideSpace * 2 - 2
            };
        }

        /// <summary>
        /// 获取一个和 当前面板矩形轮廓一致的路径
        /// </summary>
        /// <returns></returns>
        protected GraphicsPath GetChartPanelBackColorFillPath()
        {
            GraphicsPath gp = new GraphicsPath();
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            int cornerRadius = _cornerRadius * 2;//圆角边框要用到的真实半径
            var leftTopCornerRect = new Rectangle(panelRect.X, panelRect.Y + 1, cornerRadius, cornerRadius);
            gp.AddArc(leftTopCornerRect, 180, 90);

            var rightTopCornerRect = new Rectangle(panelRect.Right - cornerRadius, panelRect.Y + 1, cornerRadius, cornerRadius);
            gp.AddArc(rightTopCornerRect, 270, 90);

            var rightBottomCornerRect = new Rectangle(panelRect.Right - cornerRadius, panelRect.Bottom - cornerRadius, cornerRadius, cornerRadius);
            gp.AddArc(rightBottomCornerRect, 0, 90);

            var leftBottomCornerRect = new Rectangle(panelRect.X, panelRect.Bottom - cornerRadius, cornerRadius, cornerRadius);
            gp.AddArc(leftBottomCornerRect, 90, 90);
            gp.CloseFigure();
            return gp;
        }

        protected Region GetPanelClipRegion()
        {
            GraphicsPath gp = new GraphicsPath();
            Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
            // Grown by 2 px per side, (3, 3, 192, 92) on a 200 x 100 control, so the 1 px border
            // drawn on the panel rectangle stays inside the clip.
            panelRect.Inflate(2, 2);//往外扩2个像素
            int cornerRadius = _cornerRadius * 2;//圆角边框要用到的真实半径 -- 外径
            var leftTopCornerRect = new Rectangle(panelRect.X, panelRect.Y + 1, cornerRadius, cornerRadius);
            gp.AddArc(leftTopCornerRect, 180, 90);

            var rightTopCornerRect = new Rectangle(panelRect.Right - cornerRadius, panelRect.Y + 1, cornerRadius, cornerRadius);
            gp.AddArc(rightTopCornerRect, 270, 90);

            var rightBottomCornerRect = new Rectangle(panelRect.Right - cornerRadius, panelRect.Bottom - cornerRadius, cornerRadius, cornerRadius);
            gp.AddArc(rightBottomCornerRect, 0, 90);

            var leftBottomCornerRect = new Rectangle(panelRect.X, panelRect.Bottom - cornerRadius, cornerRadius, cornerRadius);
            gp.AddArc(leftBottomCornerRect, 90, 90);
            return new Region(gp);
        }
        #endregion Render

        /// <summary>
        /// The subclass hook runs before Dispose so it can release its resources while the control
        /// is still alive.
        /// </summary>
        public void Destroy()
        {
            OnDestroy();
            base.Dispose();
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Default does nothing; subclasses clear any render data they cache between paints.
        /// </summary>
        public virtual void ClearPreviousRenderData()
        {
        }
    }
}
