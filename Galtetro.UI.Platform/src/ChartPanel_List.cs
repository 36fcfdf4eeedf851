/*
 * Hosts one GridListControl, created in the constructor and disposed in OnDestroy, and turns its
 * activity into panel-level callbacks. Mouse-downs from the list are converted into this panel's
 * coordinates and sent to the left or right click callback. Populating renders a
 * ChartCard_LieBiaoKuang through ChartRender_List, and AfterPopuldate then sizes and repaints the
 * list. Selection moves in and out as ListRowKeyData. Leaving the view saves a
 * ChartPanel_List_CacheData with scroll position, selection and the expanded state of tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Win.C1Report;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1TileControl;
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using Row = C1.Win.C1FlexGrid.Row;
using System.Xml.Linq;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Dashboard panel hosting a GridListControl, shown either as a list or as a node tree.
    /// </summary>
    public class ChartPanel_List : ChartPanelBase
    {
        /// <summary>
        /// Owned by this panel and set to null in OnDestroy, so no member that reads it may run
        /// after the panel is destroyed.
        /// </summary>
        protected GridListControl _listRenderControl;
        public GridListControl ListRenderControl { get { return _listRenderControl; } }

        public ChartPanel_List()
            : base()
        {
            // Both callbacks are set before the control is added or rendered, so selection changes
            // made while populating already reach OnSelectedButtonChanged.
            _listRenderControl = new GridListControl();
            _listRenderControl.SelectedValueChangedHandle = OnSelectedButtonChanged;
            _listRenderControl.MouseDownEventHandle = _listRenderControl_MouseDownHandle;

            // With no caption size, the top used by GetListControlMaxRenderRect is just the
            // rectangle's Y plus the drag area height.
            _captionAreaSetting.AreaSize = 0;//标题
            this.Controls.Add(_listRenderControl);
        }

        private void _listRenderControl_MouseDownHandle(MouseEventArgs e)
        {
            // The point is treated as relative to the list control and is moved through screen
            // coordinates into this panel's client coordinates. Buttons other than left and right
            // are dropped.
            if (e.Button == MouseButtons.Right)
            {
                if (RightButtonClickCallback != null)
                {
                    Point ptInScreen = _listRenderControl.PointToScreen(e.Location);
                    Point ptInThisControl = this.PointToClient(ptInScreen);
                    MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, ptInThisControl.X, ptInThisControl.Y, e.Delta);
                    RightButtonClickCallback(this, new_e);
                }
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                if (LeftButtonClickCallback != null)
                {
                    Point ptInScreen = _listRenderControl.PointToScreen(e.Location);
                    Point ptInThisControl = this.PointToClient(ptInScreen);
                    MouseEventArgs new_e = new MouseEventArgs(e.Button, e.Clicks, ptInThisControl.X, ptInThisControl.Y, e.Delta);
                    LeftButtonClickCallback(this, new_e);
                }
                return;
            }
        }

        /// <summary>
        /// The hand cursor is used only over cells in tree mode.
        /// </summary>
        protected override Cursor OnGetChildControlCustor(Point point)
        {
            // point is in this panel's coordinates; anything outside the list control's bounds
            // gets null.
            Rectangle rcl = new Rectangle(_listRenderControl.Left, _listRenderControl.Top, _listRenderControl.Width, _listRenderControl.Height);
            if (!rcl.Contains(point))
                return null;

            if(_listRenderControl.RenderMode != GridListControl.ListControlRenderMode.NodeTree)
            {
                return null;
            }

            // The hit test is run on a point converted into the list control's client coordinates.
            Point ptInScreen = this.PointToScreen(point);
            Point pt2 = _listRenderControl.PointToClient(ptInScreen);
            var hit = _listRenderControl.GridControl.HitTest(pt2.X, pt2.Y);
            if (hit.Type == HitTestTypeEnum.Cell)
            {
                return Cursors.Hand;
            }
            return null;
        }

        public override int GetMinWidth()
        {
            return 1;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Does nothing until a chart setting exists, because ReLayoutAllControl returns early
            // while _chartSetting is null.
            ReLayoutAllControl();
            MakeListControlToVerticalCeneter();
        }

        public bool IsNodeTree()
        {
            return _listRenderControl.RenderMode == GridListControl.ListControlRenderMode.NodeTree;
        }

        public void ExpandAllNode()
        {
            _listRenderControl.ExpandAllNode();
        }

        public void CollapseAllNode()
        {
            _listRenderControl.CollapseAllNode();
        }

        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            // The background comes straight from the setting and not from the parent control.
            this.BackColor = setting.PanelBackColor;

            ChartCard_LieBiaoKuang btnChart = setting as ChartCard_LieBiaoKuang;
            // A setting of another card type, or a missing eval callback, leaves the list
            // unrendered, although the base populate and the back colour have already been
            // applied.
            if (btnChart == null)
                return;
            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_List btnRender = new ChartRender_List();
            var btnOptions = btnRender.GetChartRenderSetting(btnChart, ChartDataSourceValueEvalCallback, GetFormulaFillInfoCallback);
            btnRender.Render(_listRenderControl, btnOptions);
            this.Invalidate();
        }

        protected override void AfterPopuldate()
        {
            base.AfterPopuldate();
            // OnPopuldate never sets the list's bounds, so they are first applied here, after the
            // render.
            ReLayoutAllControl();
            MakeListControlToVerticalCeneter();
            _listRenderControl.ForceRepaint();
        }

        protected void MakeListControlToVerticalCeneter()
        {
        }

        /// <summary>
        /// The negative left offset widens the area 10 pixels past each side padding. Example: a
        /// 300-wide rect with paddings of 5 gives 300-5-5+20 = 310.
        /// </summary>
        protected Rectangle GetListControlMaxRenderRect()
        {
            var btnRect = GetPanelRectangle_OnNotMouseHoving();

            // A negative offset moves the left edge out by 10 pixels, and subtracting it twice
            // adds 20 to the width. btmOffset is 0, so only the bottom padding is taken off the
            // height.
            int leftOffset = -10;
            int btmOffset = 0;

            int cSpaceLeft = btnRect.X + _leftEdgePadding + leftOffset;
            int cSpaceTop = btnRect.Y + _dragAreaSetting.AreaHeight + _captionAreaSetting.AreaSize;
            int cSpaceWidth = btnRect.Width - _leftEdgePadding - _rightEdgePadding - (leftOffset * 2);
            // cSpaceTop already includes the rectangle's Y, so the height is measured from its
            // origin.
            int cSpaceHeight = btnRect.Height - cSpaceTop - _bottomEdgePadding - btmOffset;
            return new Rectangle(cSpaceLeft, cSpaceTop, cSpaceWidth, cSpaceHeight);
        }

        protected void ReLayoutAllControl()
        {
            if (_chartSetting == null)
                return;

            // Bounds are set only when the caption is at the top; for any other position the list
            // keeps the bounds it already has.
            if (_captionAreaSetting.Postion == CaptionAreaPosition.Top)
            {
                var renderRecr = GetListControlMaxRenderRect();
                _listRenderControl.Left = renderRecr.X;
                _listRenderControl.Top = renderRecr.Y;
                _listRenderControl.Height = renderRecr.Height;
                _listRenderControl.Width = renderRecr.Width;
            }
        }

        protected void OnSelectedButtonChanged()
        {
            // Sends the selected row's value with this panel as the sender. The row key is what
            // GetSelectedValue and the cache return instead.
            if (SelectedValueChangedHandle != null)
                SelectedValueChangedHandle(this, _listRenderControl.SelectedRowValue);
        }

        /// <summary>
        /// Saves scroll position, selection and, in tree mode, each node row's expanded flag by row
        /// index. The indices are only meaningful if the rows are rebuilt in the same order.
        /// </summary>
        public override object GetCacheDataOnLeaveChartView()
        {
            ChartPanel_List_CacheData cd = new ChartPanel_List_CacheData();
            // The grid's ScrollPosition is stored as it stands, together with the selected row
            // key.
            cd.GridControlScrollPostion = _listRenderControl.GridControl.ScrollPosition;
            cd.SelectedRowKey = _listRenderControl.SelectedRowKey;
            if(_listRenderControl.RenderMode == GridListControl.ListControlRenderMode.NodeTree)
            {
                C1FlexGridEx grid = _listRenderControl.GridControl;
                int rowCount = grid.Rows.Count;
                cd.RowExpandStatus = new List<Tuple<int, bool>>(rowCount);
                // The loop covers every entry in grid.Rows, so r is the grid's own row index with
                // fixed rows included. Only node rows add an entry, so the list is sparse. For
                // example, nodes at rows 1 and 4 give (1, expanded) and (4, expanded).
                for (int r = 0; r < rowCount; r++)
                {
                    Row row = grid.Rows[r];
                    if(row.IsNode)
                    {
                        cd.RowExpandStatus.Add(Tuple.Create(r, row.Node.Expanded));
                    }
                }
            }
            return cd;
        }

        public override object GetSelectedValue()
        {
            return _listRenderControl.SelectedRowKey;
        }

        public override void SetSelectedValue(object value)
        {
            // Any value that isn't a ListRowKeyData, null included, clears the selection rather
            // than keeping the current one.
            ListRowKeyData keyd = value as ListRowKeyData;
            if (keyd == null)
            {
                _listRenderControl.CancelSelectRow();
                return;
            }
            _listRenderControl.TrySelectRow(keyd);
        }

        public override void ScrollSelectedValueToView()
        {
            _listRenderControl.ScrollSelectRowToView();
        }

        /// <summary>
        /// The row count is set to zero before the grid is disposed, and the grid is disposed
        /// before its host control.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The row count is zeroed before the grid is disposed.
            _listRenderControl.GridControl.Rows.Count = 0;
            _listRenderControl.GridControl.Dispose();
            _listRenderControl.Dispose();
            _listRenderControl = null;
        }

        public override Image ExportImage_AsPDFSubImage()
        {
            // The list control is drawn into its own bitmap at its size, then placed at its
            // Left/Top offset on a panel-sized ARGB image.
            Bitmap btn_bmp = new Bitmap(_listRenderControl.Width, _listRenderControl.Height);
            _listRenderControl.DrawToBitmap(btn_bmp, new Rectangle(0, 0, _listRenderControl.Width, _listRenderControl.Height));
            Bitmap bmp = new Bitmap(this.Width, this.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                PaintEventArgs pe = new PaintEventArgs(g, new Rectangle(0, 0, this.Width, this.Height));
                // Background, caption and border are painted first through the base painters, so
                // the list image ends up on top of them.
                base.OnPaint_ChartPanelBackground(pe);
                base.OnPaint_Caption(pe);
                base.OnPaint_Boder(pe);

                g.DrawImage(btn_bmp, _listRenderControl.Left, _listRenderControl.Top);

                var rect = GetPanelRectangle_OnNotMouseHoving();
                // Short strokes in the panel colour along the top edge, drawn over the border ends
                // in the exported image.
                using (Pen pen = new Pen(ChartPanelColor, 1))
                {
                    int y = rect.Top + 1;
                    g.DrawLine(pen, new Point(rect.Right - 4 - 3, y), new Point(rect.Right - 4, y));
                    g.DrawLine(pen, new Point(rect.Left + 4, y), new Point(rect.Left + 4 + 2, y));
                }
            }
            return bmp;
        }
    }

    /// <summary>
    /// State saved by GetCacheDataOnLeaveChartView; RowExpandStatus is null outside tree mode.
    /// </summary>
    public class ChartPanel_List_CacheData
    {
        public ListRowKeyData SelectedRowKey;
        public Point GridControlScrollPostion;
        public List<Tuple<int, bool>> RowExpandStatus;
    }
}
