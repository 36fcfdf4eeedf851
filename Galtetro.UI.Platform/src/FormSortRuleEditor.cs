/*
 * Runs a modal dialog that edits a table's sort rule. The left grid lists columns that are not
 * sorted and the right grid lists sort columns in priority order, each with an ascending or
 * descending flag. Both grids draw their rows from the lists in a VM, and every drag-and-drop or
 * toggle changes that list first and then calls Populate to resize and repaint the grids. Table
 * must be set before ShowDialog, because Init reads its current rule and columns. OK writes the
 * edited rule back into Table.SortRule and then closes the dialog.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1Input;
using C1.Win.C1Ribbon;
using C1.Win.C1SplitContainer;
using Galtetro.UI.CommonControls;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;
using Column = Galtetro.Model.Column;
using ColumnCollection = Galtetro.Model.ColumnCollection;
using CellStyle = C1.Win.C1FlexGrid.CellStyle;

namespace Galtetro.UI.Platform
{
    public class FormSortRuleEditor
    {
        /// <summary>
        /// Backing lists for the two grids: Src feeds the left grid and Dst the right one. Body row
        /// i of a grid is element i of its list, so the lists and grid row counts must be kept in
        /// step through Populate.
        /// </summary>
        private class VM
        {
            public List<ColumnVM> Src { get; } = new List<ColumnVM>();
            public List<ColumnVM> Dst { get; } = new List<ColumnVM>();
        }
        /// <summary>
        /// One row of either grid. The same instance moves between Src and Dst on a drag, so its
        /// sort flag goes with it.
        /// </summary>
        private class ColumnVM
        {
            public Column Column { get; set; }
            public string Caption { get; set; }
            /// <summary>
            /// Defaults to ascending, so a column dragged in from the left grid starts ascending.
            /// </summary>
            public bool SortAsc { get; set; } = true;
        }

        private readonly C1RibbonForm _form;
        private readonly C1SplitContainer _splc;
        private readonly C1SplitterPanel _pnlBottom;
        private readonly C1SplitterPanel _pnlSrc;
        private readonly C1SplitterPanel _pnlDst;
        private readonly C1FlexGridEx _gridSrc;
        private readonly C1FlexGridEx _gridDst;
        private readonly C1Button _btnOk;
        private readonly C1Button _btnCancel;
        private readonly VM _vm;
        /// <summary>
        /// Centred layout used only for the empty-list hint painted over the right grid.
        /// </summary>
        private readonly StringFormat _sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

        /// <summary>
        /// Records which grid the current drag started from, so each DragDrop handler can tell a
        /// reorder within its grid from a move across grids.
        /// </summary>
        private C1FlexGridEx _beginDrag = null;
        /// <summary>
        /// Body-relative index into the list of the grid that started the drag. Drop handlers read
        /// this field instead of the data passed to DoDragDrop.
        /// </summary>
        private int _dragIndex;

        /// <summary>
        /// Plain and highlight-row variants of the order icons, chosen in the constructor from the
        /// theme.
        /// </summary>
        private Image _normalAscImage;
        private Image _normalDescImage;
        private Image _highLightAscImage;
        private Image _highLightDescImage;

        /// <summary>
        /// Set by a left press on a right-grid cell and cleared on mouse up, on drop, or once the
        /// drag starts. The drag waits for the pointer to move, so a plain click can still toggle
        /// the order.
        /// </summary>
        private bool _isGridDstPrepareToDrag = false;
        private int _gridDstDragRowIndex;
        private Point _gridDstMouseDownPoint;

        /// <summary>
        /// True while the pointer hovers over the order icon and text of the row held in the next
        /// field, which is a grid row index (fixed rows included).
        /// </summary>
        private bool _isGridDstNeedShowSortImageShadow = false;
        private int _gridDstNeedShowSortImageShowGridRowIndex = -1;

        /// <summary>
        /// Pixel width reserved at the right of each sort row for the order caption. Both the icon
        /// and the text positions are measured back from the cell's right edge using it.
        /// </summary>
        private int _sortTypeTextWidth = 30;

        /// <summary>
        /// Invoked after the form closes, with the dialog result the form ended with.
        /// </summary>
        public Action<FormSortRuleEditor, DialogResult> OnFormClosed;

        /// <summary>
        /// Must be set before ShowDialog or Init. Both Init and the OK handler dereference it and
        /// its SortRule.
        /// </summary>
        public Table Table { get; set; }

        public string Title
        {
            get
            {
                return _form.Text;
            }
            set
            {
                _form.Text = value;
            }
        }

        /// <summary>
        /// Set only by the OK handler. It stays null when the sort list is empty or the built rule
        /// reports IsEmpty.
        /// </summary>
        public TableSortRule Result { get; set; }

        /// <summary>
        /// Builds the controls: a fixed 40-pixel button strip at the bottom and two resizable grids
        /// side by side at half width each. Both grids use manual drag and drop, so the handlers
        /// below do all the moving.
        /// </summary>
        public FormSortRuleEditor()
        {
            _form = FormFactory.Create();
            _form.Text = "排序规则";
            _form.Size = new Size(800, 600);

            _splc = new C1SplitContainer()
            {
                Dock = DockStyle.Fill
            };

            _pnlBottom = new C1SplitterPanel()
            {
                Dock = PanelDockStyle.Bottom,
                KeepRelativeSize = false, 
                Resizable = false, 
                Collapsible = false,
                MinHeight = 0,
                Height = 40
            };

            _btnOk = new C1Button()
            {
                Text = "确定",
                Size = new Size(70, 26),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(-200, 7)
            };
            _btnOk.Click += _btnOk_Click;

            _btnCancel = new C1Button()
            {
                Text = "取消",
                Size = new Size(70, 26),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(-100, 7)
            };
            _btnCancel.Click += _btnCancel_Click;

            _pnlBottom.Controls.Add(_btnOk);
            _pnlBottom.Controls.Add(_btnCancel);
            _splc.Panels.Add(_pnlBottom);

            _pnlSrc = new C1SplitterPanel()
            {
                Dock = PanelDockStyle.Left,
                KeepRelativeSize = true,
                SizeRatio = 50,
                Resizable = true,
                Collapsible = false
            };
            _gridSrc = new C1FlexGridEx()
            {
                Dock = DockStyle.Fill,
                ExtendLastCol = true,
                DragMode = DragModeEnum.Manual,
                DropMode = DropModeEnum.Manual,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
                AllowSorting = AllowSortingEnum.None,
                AllowEditing = false
            };
            // One fixed header row and a single column. Body rows are set later through
            // BodyRowsCount in Populate.
            _gridSrc.Rows.Count = 1; 
            _gridSrc.Rows.Fixed = 1;
            _gridSrc.Cols.Count = 1;
            _gridSrc.Cols.Fixed = 0;
            _gridSrc.Cols[0].Caption = "可用列名";
            _gridSrc.Rows.DefaultSize = 30;
            // The left grid starts a drag straight away on press. The right grid also watches
            // mouse move, up and click, so it can tell a drag from a click on the order toggle.
            _gridSrc.MouseDown += _gridSrc_MouseDown;
            _gridSrc.QueryContinueDrag += _gridSrc_QueryContinueDrag;
            _gridSrc.GiveFeedback += _gridSrc_GiveFeedback;
            _gridSrc.DragOver += _gridSrc_DragOver;
            _gridSrc.BodyOwnerDrawCell += _gridSrc_BodyOwnerDrawCell;
            _gridSrc.DragDrop += _gridSrc_DragDrop;

            _pnlSrc.Controls.Add(_gridSrc);
            _splc.Panels.Add(_pnlSrc);

            _pnlDst = new C1SplitterPanel()
            {
                Dock = PanelDockStyle.Left,
                KeepRelativeSize = true,
                SizeRatio = 50,
                Resizable = true,
                Collapsible = false
            };
            _gridDst = new C1FlexGridEx()
            {
                Dock = DockStyle.Fill,
                ExtendLastCol = true,
                DragMode = DragModeEnum.Manual,
                DropMode = DropModeEnum.Manual,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
                AllowSorting = AllowSortingEnum.None,
                AllowEditing = false
            };

            _gridDst.Rows.Count = 1; 
            _gridDst.Rows.Fixed = 1;
            _gridDst.Cols.Count = 1; 
            _gridDst.Cols.Fixed = 0;
            _gridDst.Tree.Column = 0;
            _gridDst.Rows.DefaultSize = 30;
            _gridDst.MouseDown += _gridDst_MouseDown;
            _gridDst.QueryContinueDrag += _gridDst_QueryContinueDrag;
            _gridDst.GiveFeedback += _gridDst_GiveFeedback;
            _gridDst.DragOver += _gridDst_DragOver;
            _gridDst.DragDrop += _gridDst_DragDrop;
            _gridDst.BodyOwnerDrawCell += _gridDst_BodyOwnerDrawCell;
            _gridDst.Paint += _gridDst_Paint;
            _gridDst.MouseUp += _gridDst_MouseUp;
            _gridDst.MouseMove += _gridDst_MouseMove;
            _gridDst.MouseClick += _gridDst_MouseClick;

            _pnlDst.Controls.Add(_gridDst);
            _splc.Panels.Add(_pnlDst);

            _form.Controls.Add(_splc);

            // The theme is applied to the whole form tree before the grid borders are cleared in
            // SetTheme.
            Theme.SetCurrentTree(_form);
            SetTheme();
            _vm = new VM();

            _normalAscImage = Resources.sortRuleAsc;
            _normalDescImage = Resources.sortRuleDesc;
            // Under this theme option, highlighted rows get white-processed copies of the order
            // icons. Otherwise highlighted and normal rows share the same images.
            if (Theme.SelectedJalrorioTheme.ThemeContext.GridMoreMenuImageIndexOnHighLightRow == GridMoreMenuImageIndex.Option2)
            {
                var whiteImageStrategy = new WhiteImageStrategy();
                _highLightAscImage = whiteImageStrategy.ProcessImage(_normalAscImage);
                _highLightDescImage = whiteImageStrategy.ProcessImage(_normalDescImage);
            }
            else
            {
                _highLightAscImage = _normalAscImage;
                _highLightDescImage = _normalDescImage;
            }
        }

        /// <summary>
        /// Sets the themed form icon and removes cell borders from both grids. The constructor
        /// calls it once.
        /// </summary>
        public void SetTheme()
        {
            _form.Icon = Galtetro.UI.Controls.Theme.SelectedJalrorioTheme.GetThemedIcon(Resources.ctxSortRule);
            _gridSrc.Styles.Normal.Border.Style = BorderStyleEnum.None;
            _gridDst.Styles.Normal.Border.Style = BorderStyleEnum.None;
        }

        /// <summary>
        /// Loads the lists from Table, then listens to the shared timer while the modal loop runs.
        /// The handler is removed again in _form_FormClosed.
        /// </summary>
        public DialogResult ShowDialog()
        {
            Init();
            SecondTrigger.Trigger.Tick += Trigger_Tick;
            _form.FormClosed += _form_FormClosed;
            return _form.ShowDialog();
        }

        /// <summary>
        /// Detaches from the shared timer so it no longer repaints this grid after close, then
        /// reports the result to the optional callback.
        /// </summary>
        private void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            SecondTrigger.Trigger.Tick -= Trigger_Tick;
            if (OnFormClosed != null)
            {
                OnFormClosed(this, _form.DialogResult);
            }
        }

        /// <summary>
        /// Rebuilds both lists from the table. Sorted columns go to Dst in rule order with their
        /// direction, and every other column goes to Src in table order. A null column list from
        /// the rule leaves Dst empty and puts all columns in Src.
        /// </summary>
        public void Init()
        {
            List<TableSortRule.ColumnSortSetting> sortedColumnList = Table.SortRule.GetSortColumnList();
            var colNameExists = new HashSet<Column>();
            if (sortedColumnList != null)
            {
                foreach (var item in sortedColumnList)
                {
                    colNameExists.Add(item.Column);
                }
            }

            _gridDst.Cols[0].Caption = "排序列名";
            

            ColumnCollection columnCollection = Table.Columns;
            _vm.Src.Clear();
            foreach (var col in columnCollection)
            {
                // Membership is tested on Column instances, not names. A column already in the
                // rule is therefore never listed on both sides.
                if (!colNameExists.Contains(col))
                {
                    _vm.Src.Add(new ColumnVM() { Column = col, Caption = col.GetUniqueFormulaName() });
                }
            }

            _vm.Dst.Clear();
            if (sortedColumnList != null)
            {
                foreach (var item in sortedColumnList)
                {
                    // Any order type other than ASC is shown as descending.
                    _vm.Dst.Add(new ColumnVM() { Column = item.Column, Caption = item.Column.GetUniqueFormulaName(), SortAsc = item.OrderType == TableSortRule.SortOrder.ASC ? true : false });
                }
            }
            Populate();
        }

        /// <summary>
        /// Makes each grid's body row count equal its list length and repaints. Drawing then pulls
        /// captions and flags from the lists by row index.
        /// </summary>
        public void Populate()
        {
            _gridSrc.BodyRowsCount = _vm.Src.Count;
            _gridSrc.Invalidate();

            _gridDst.BodyRowsCount = _vm.Dst.Count;
            _gridDst.Invalidate();
        }

        #region event process
        /// <summary>
        /// A press on any body cell starts the drag at once, with no movement threshold. DoDragDrop
        /// blocks until the drop or cancel, and the drop handlers do the list updates.
        /// </summary>
        private void _gridSrc_MouseDown(object sender, MouseEventArgs e)
        {
            var hittest = _gridSrc.HitTest();
            if (hittest.Type == HitTestTypeEnum.Cell)
            {
                _beginDrag = _gridSrc;
                _dragIndex = hittest.Row - _gridSrc.Rows.Fixed;
                DragDropEffects dde = _gridSrc.DoDragDrop(hittest.Row, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Accepts any effect over the left grid, so a row can be dropped back here from either
        /// grid.
        /// </summary>
        private void _gridSrc_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.All;
        }

        private void _gridSrc_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }

        private void _gridSrc_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {

        }

        /// <summary>
        /// e.Row is the body-relative index and is used directly as the Src list index.
        /// </summary>
        private void _gridSrc_BodyOwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            var vm = _vm.Src[e.Row];
            e.Text = "[" + vm.Caption + "]";
        }

        /// <summary>
        /// Drop targets are found with a fresh HitTest. The hit row, less Rows.Fixed, is passed to
        /// SafeMove or Insert as a list position, so a drop on a body row lands at that row. A drop
        /// on empty space appends to the end.
        /// </summary>
        private void _gridSrc_DragDrop(object sender, DragEventArgs e)
        {
            _isGridDstPrepareToDrag = false;
            // A drop that started in the left grid only reorders Src. One from the right grid
            // moves the item across.
            if (_beginDrag == _gridSrc)
            {
                var hittest = _gridSrc.HitTest();
                if (hittest.Type == HitTestTypeEnum.Cell)
                {
                    _vm.Src.SafeMove(_dragIndex, hittest.Row - _gridSrc.Rows.Fixed);
                    Populate();
                }
                else if (hittest.Type == HitTestTypeEnum.None)
                {
                    _vm.Src.SafeMove(_dragIndex, _vm.Src.Count);
                    Populate();
                }
            }
            else if (_beginDrag == _gridDst)
            {
                var hittest = _gridSrc.HitTest();
                if (hittest.Type == HitTestTypeEnum.Cell)
                {
                    // The item is read from Dst and inserted before it is removed, because
                    // RemoveAt shifts the indices. Inserting at the hit row puts it above the row
                    // it was dropped on.
                    _vm.Src.Insert(hittest.Row - _gridSrc.Rows.Fixed, _vm.Dst[_dragIndex]);
                    _vm.Dst.RemoveAt(_dragIndex);
                    Populate();
                }
                else if (hittest.Type == HitTestTypeEnum.None)
                {
                    _vm.Src.Add(_vm.Dst[_dragIndex]);
                    _vm.Dst.RemoveAt(_dragIndex);
                    Populate();
                }
            }
        }

        /// <summary>
        /// Repaints the empty right grid on every tick, so _gridDst_Paint re-checks
        /// SecondTrigger.Display and the hint shown. Once Dst has items the timer does nothing.
        /// </summary>
        private void Trigger_Tick(object sender, EventArgs e)
        {
            if (_vm.Dst.Count == 0)
            {
                _gridDst.Invalidate();
            }
        }

        /// <summary>
        /// While armed, the drag starts only once the pointer leaves an 8x8 box centred on
        /// the press point. With the press at (100,50) that box spans x 96..103 and y 46..53.
        /// </summary>
        private void _gridDst_MouseMove(object sender, MouseEventArgs e)
        {
            //左键按下表示可能是在拖动列名
            if (_isGridDstPrepareToDrag)
            {
                Size beginDragSize = new Size(8, 8);
                Rectangle beginDragRect = new Rectangle(new Point(_gridDstMouseDownPoint.X - beginDragSize.Width / 2,
                    _gridDstMouseDownPoint.Y - beginDragSize.Height / 2), beginDragSize);
                if (!beginDragRect.Contains(e.Location) &&
                    _gridDstDragRowIndex >= 0 && _gridDstDragRowIndex < _gridDst.Rows.Count)
                {
                    // Disarmed before DoDragDrop, whose loop can still deliver moves to this
                    // handler, so a second drag is not started inside the first.
                    _isGridDstPrepareToDrag = false;
                    _gridDst.DoDragDrop(_gridDstDragRowIndex, DragDropEffects.Move);
                }
                // While a drag is armed, any hover shadow is dropped so it is not left drawn
                // during the drag.
                if (_isGridDstNeedShowSortImageShadow)
                {
                    _isGridDstNeedShowSortImageShadow = false;
                    _gridDst.Invalidate();
                }
                return;
            }

            //如果没有按下左键，则需要判断是否需要显示升降序影子
            bool wasSortImageShadow = _isGridDstNeedShowSortImageShadow;
            // Hover path: the shadow shows only while the pointer is inside the enlarged
            // icon-and-text area of a body cell. A zero-width area means the cell is too narrow to
            // show it.
            bool isNeedSortImageShadow = false;
            var hittest = _gridDst.HitTest();
            if (hittest.Type == HitTestTypeEnum.Cell)
            {
                Rectangle rect = GetSortImageShadowArea(hittest.Row, hittest.Column);
                if (rect.Width > 0 && rect.Contains(e.Location))
                {
                    isNeedSortImageShadow = true;
                    _gridDstNeedShowSortImageShowGridRowIndex = hittest.Row;
                }
            }
            // The grid is repainted only when the hover state flips, not on every move. Moving
            // from one row's toggle area straight to another's keeps the flag true and does not
            // repaint.
            _isGridDstNeedShowSortImageShadow = isNeedSortImageShadow;
            if (_isGridDstNeedShowSortImageShadow != wasSortImageShadow)
            {
                _gridDst.Invalidate();
            }
        }

        /// <summary>
        /// A click inside the same enlarged area used for the hover shadow flips that row's
        /// direction. The 8-pixel drag threshold in MouseMove keeps a small jitter in such a click
        /// from starting a drag.
        /// </summary>
        private void _gridDst_MouseClick(object sender, MouseEventArgs e)
        {
            var hittest = _gridDst.HitTest();
            if (hittest.Type == HitTestTypeEnum.Cell)
            {
                Rectangle rect = GetSortImageShadowArea(hittest.Row, hittest.Column);
                if (rect.Width > 0 && rect.Contains(e.Location))
                {
                    // Converts the grid row to a Dst index by subtracting the header row. For
                    // example, grid row 3 is Dst[2].
                    var sortAsc = _vm.Dst[hittest.Row - _gridDst.Rows.Fixed].SortAsc;
                    _vm.Dst[hittest.Row - _gridDst.Rows.Fixed].SortAsc = !sortAsc;
                    _gridDst.Invalidate();
                }
            }
        }

        /// <summary>
        /// Releasing the button without leaving the threshold box disarms the drag, so the next
        /// move is treated as hover.
        /// </summary>
        private void _gridDst_MouseUp(object sender, MouseEventArgs e)
        {
            _isGridDstPrepareToDrag = false;
        }

        /// <summary>
        /// Paints the hint only when there are no sort columns and the shared trigger is in its
        /// display phase. Together with Trigger_Tick this makes the hint appear and disappear over
        /// time.
        /// </summary>
        private void _gridDst_Paint(object sender, PaintEventArgs e)
        {
            if (_vm.Dst.Count == 0 && SecondTrigger.Display)
            {
                e.Graphics.DrawString("请将左侧列名拖至此处", _gridDst.Font, Brushes.Red, _gridDst.ClientRectangle, _sf);
            }
        }

        private void _gridDst_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        private void _gridDst_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }

        private void _gridDst_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {

        }

        /// <summary>
        /// Mirror of _gridSrc_DragDrop. A drag from the left grid inserts into Dst at the hit row,
        /// or appends when dropped on empty space, and a drag within this grid reorders Dst.
        /// </summary>
        private void _gridDst_DragDrop(object sender, DragEventArgs e)
        {
            _isGridDstPrepareToDrag = false;
            if (_beginDrag == _gridSrc)
            {
                var hittest = _gridDst.HitTest();
                if (hittest.Type == HitTestTypeEnum.Cell)
                {
                    // The item is read from Src before RemoveAt so the index still points at the
                    // dragged item.
                    _vm.Dst.Insert(hittest.Row - _gridDst.Rows.Fixed, _vm.Src[_dragIndex]);
                    _vm.Src.RemoveAt(_dragIndex);
                    Populate();
                }
                else if (hittest.Type == HitTestTypeEnum.None)
                {
                    _vm.Dst.Add(_vm.Src[_dragIndex]);
                    _vm.Src.RemoveAt(_dragIndex);
                    Populate();
                }
            }
            else if (_beginDrag == _gridDst)
            {
                var hittest = _gridDst.HitTest();
                if (hittest.Type == HitTestTypeEnum.Cell)
                {
                    // Within-grid reorder goes through SafeMove. Dropping below the last row
                    // passes Dst.Count as the target.
                    _vm.Dst.SafeMove(_dragIndex, hittest.Row - _gridDst.Rows.Fixed);
                    Populate();
                }
                else if (hittest.Type == HitTestTypeEnum.None)
                {
                    _vm.Dst.SafeMove(_dragIndex, _vm.Dst.Count);
                    Populate();
                }
            }
        }

        /// <summary>
        /// Every press first clears the armed state. Only a left press on a body cell arms a drag
        /// and records the press point for the threshold test in MouseMove.
        /// </summary>
        private void _gridDst_MouseDown(object sender, MouseEventArgs e)
        {
            //常规操作，每次按下鼠标时，标记清零
            _isGridDstPrepareToDrag = false;

            if (e.Button == MouseButtons.Left)
            {
                var hittest = _gridDst.HitTest();
                if (hittest.Type == HitTestTypeEnum.Cell)
                {
                    //记录拖动列名所需信息
                    _beginDrag = _gridDst;
                    // Stored body-relative, the same as in the left grid, so the cross-grid drop
                    // handlers can index either list with it.
                    _dragIndex = hittest.Row - _gridDst.Rows.Fixed;
                    _isGridDstPrepareToDrag = true;
                    _gridDstMouseDownPoint = e.Location;
                }
            }
        }

        /// <summary>
        /// Hit and shadow area: the icon rectangle grown by 3 pixels on each side, then extended 30
        /// pixels right to cover the caption. For example, an icon at x 244 and 16 wide becomes x
        /// 242 and 52 wide.
        /// </summary>
        private Rectangle GetSortImageShadowArea(int gridRowIndex, int gridColIndex)
        {
            Rectangle shadowArea = GetSortImageDisplayArea(gridRowIndex, gridColIndex);
            if (shadowArea.Width <= 0)
            {
                return shadowArea;
            }
            // Inflate moves X back by 3 and adds 6 to the width and height. X += 1 below then
            // shifts the whole box one pixel right.
            shadowArea.Inflate(3, 3);
            shadowArea.Width += 30;//30是“升序”或“降序”这两个汉字所需的宽度
            shadowArea.X += 1;
            return shadowArea;
        }

        /// <summary>
        /// Icon rectangle right-aligned in the cell, leaving room for the caption and a 10-pixel
        /// margin, and centred vertically. Position and size always come from the ascending image,
        /// so the descending one is assumed to be the same size.
        /// </summary>
        private Rectangle GetSortImageDisplayArea(int gridRowIndex, int gridColIndex)
        {
            Rectangle cliptedCellRect = _gridDst.GetCellRectCliped(gridRowIndex, gridColIndex, true, true);
            // For example, with a clipped cell right edge of 300 and a 16-pixel icon, x = 300 - 10
            // - 30 - 16 = 244.
            var x = cliptedCellRect.Right - 10 - _sortTypeTextWidth - _normalAscImage.Width;//-10是右边的空隙，_sortTypeTextWidth是“升序”或“降序”文本所需的宽度
            var y = cliptedCellRect.Top + (cliptedCellRect.Height - _normalAscImage.Height) / 2;
            // When the cell is too narrow, a zero-size rectangle far off-screen is returned. Every
            // caller checks Width > 0 before drawing or hit-testing.
            if (x < 0)
            {
                return new Rectangle(-10000, -10000, 0, 0);
            }
            else
            {
                return new Rectangle(x, y, _normalAscImage.Width, _normalAscImage.Height);
            }
        }

        /// <summary>
        /// Caption rectangle: the _sortTypeTextWidth strip just right of the icon, at full cell
        /// height.
        /// </summary>
        private Rectangle GetSortTypeTextDisplayArea(int gridRowIndex, int gridColIndex)
        {
            Rectangle cliptedCellRect = _gridDst.GetCellRectCliped(gridRowIndex, gridColIndex, true, true);
            // With a right edge of 300 this gives x = 260 and width 30, so the caption ends 10
            // pixels before the cell edge.
            var x = cliptedCellRect.Right - 10 - _sortTypeTextWidth;
            var y = cliptedCellRect.Top;
            if (x < 0)
            {
                return new Rectangle(-10000, -10000, 0, 0);
            }
            else
            {
                return new Rectangle(x, y, _sortTypeTextWidth, cliptedCellRect.Height);
            }
        }

        /// <summary>
        /// Draws each sort row in layers: the background and caption text, then the optional hover
        /// shadow, then the order icon, then the direction caption.
        /// </summary>
        private void _gridDst_BodyOwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            // e.Row is body-relative here. The fixed-row count is added back to get the grid row
            // used by the rectangle helpers and the hover index.
            int ourGridRowIndex = e.Row + _gridDst.Rows.Fixed;
            var vm = _vm.Dst[e.Row];
            e.Text = "[" + vm.Caption + "]";

            // StyleNew gives the cell its own style, so alignment and colours are set on it and
            // copied from the grid's Highlight or Normal style on every paint.
            CellRange cr = _gridDst.GetCellRange(ourGridRowIndex, e.Col);
            CellStyle style = cr.StyleNew;
            style.TextAlign = TextAlignEnum.LeftCenter;
            bool isHighlightRow = false;
            // A highlighted row is recognised by the style name the grid passes in. The flag also
            // picks the highlight icon set further down.
            if (e.Style.Name == _gridDst.Styles.Highlight.Name)
            {
                isHighlightRow = true;
                style.BackColor = _gridDst.Styles.Highlight.BackColor;
                style.ForeColor = _gridDst.Styles.Highlight.ForeColor;
            }
            else
            {
                style.BackColor = _gridDst.Styles.Normal.BackColor;
                style.ForeColor = _gridDst.Styles.Normal.ForeColor;
            }
            e.Style = style;

            // The cell is drawn without its border and marked handled, so the grid does not draw
            // over it. The icon and caption are then painted on top.
            e.DrawCell(DrawCellFlags.All & ~DrawCellFlags.Border);
            e.Handled = true;

            Color drawStringColor = style.ForeColor;

            //绘制升降序影子
            if (_isGridDstNeedShowSortImageShadow && _gridDstNeedShowSortImageShowGridRowIndex == ourGridRowIndex)
            {
                // The shadow is filled after the cell background, so it sits beneath the icon and
                // caption. While it shows, the caption switches to the highlight fore colour.
                Rectangle sortImageShadowArea = GetSortImageShadowArea(ourGridRowIndex, e.Col);
                if (sortImageShadowArea.Width > 0)
                {
                    var color = Util.DarkenColor(_gridDst.Styles.SelectedColumnHeader.BackColor, 0.1);
                    using (Brush brush = new SolidBrush(color))
                    {
                        e.Graphics.FillRectangle(brush, sortImageShadowArea);
                    }
                    drawStringColor = _gridDst.Styles.Highlight.ForeColor;
                }
            }

            //绘制升降序图像
            Rectangle sortImageArea = GetSortImageDisplayArea(ourGridRowIndex, e.Col);
            // The icon is chosen from the row's direction, in the white variant on highlighted
            // rows when the theme supplies one.
            if (sortImageArea.Width > 0)
            {
                Image sortImage = null;
                if (isHighlightRow)
                {
                    sortImage = vm.SortAsc ? _highLightAscImage : _highLightDescImage;
                }
                else
                {
                    sortImage = vm.SortAsc ? _normalAscImage : _normalDescImage;
                }
                e.Graphics.DrawImage(sortImage, new Point(sortImageArea.X, sortImageArea.Y));
            }

            //绘制“升序或降序文本”
            Rectangle sortTextArea = GetSortTypeTextDisplayArea(ourGridRowIndex, e.Col);
            // The caption is drawn one pixel left of its area without wrapping. It uses the hover
            // colour chosen above, or the row's fore colour.
            if (sortTextArea.Width > 0)
            {
                sortTextArea.X = sortTextArea.X - 1;
                using (var brush = new SolidBrush(drawStringColor))
                {
                    using (StringFormat sf = new StringFormat()
                    {
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Center,
                        FormatFlags = StringFormatFlags.NoWrap
                    })
                    {
                        string sortString = vm.SortAsc ? "升序" : "降序";
                        e.Graphics.DrawString(sortString, style.Font, brush, sortTextArea, sf);
                        return;
                    }
                }
            }
        }

        #endregion

        #region button event procedure
        /// <summary>
        /// Only sets the result, which closes the modal form. The table and its sort rule are left
        /// untouched.
        /// </summary>
        private void _btnCancel_Click(object sender, EventArgs e)
        {
            _form.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Builds the rule from the "sort by" list in its current order, so row order there is the
        /// sort priority. With an empty list Result is set to null, so the table's rule is only
        /// cleared.
        /// </summary>
        private void _btnOk_Click(object sender, EventArgs e)
        {
            TableSortRule sortRule = null;
            Result = null;
            // The Dst projection is never null. Only the count check matters, and it selects
            // between building a rule and clearing.
            List<Column> updatedColumn = _vm.Dst.Select(vm => vm.Column).ToList();
            if (updatedColumn != null && updatedColumn.Count > 0)
            {
                sortRule = new TableSortRule(Table);
                sortRule.SortColumn = new List<TableSortRule.ColumnSortSetting>();
                foreach (var dst in _vm.Dst)
                {
                    var cs = new TableSortRule.ColumnSortSetting();
                    cs.ColumnId = dst.Column.Id;
                    cs.OrderType = dst.SortAsc ? TableSortRule.SortOrder.ASC : TableSortRule.SortOrder.DESC;
                    sortRule.SortColumn.Add(cs);
                }
                // A built rule that reports IsEmpty is treated the same as no rule.
                Result = sortRule.IsEmpty ? null : sortRule;
            }

            // The table's existing rule object is cleared and refilled from a serialized copy of
            // Result. It is not replaced, so the table keeps the same rule instance.
            Table.SortRule.Clear();
            if (Result != null)
            {
                Table.SortRule.Deserialize(Result.Serialize());
            }
            // The rule is marked dirty in every case, including when it was only cleared.
            Table.TagSortRuleDirty();
            // Set last, so the form closes only after the table has been updated.
            _form.DialogResult = DialogResult.OK;
        }
        #endregion
    }
}
