/*
 * Lets the user build an ordered list of table columns for a navigation tree by dragging column
 * names between two grids, with a live preview beside them. Init fills the available list and the
 * chosen list in the nested VM from Ticket, InputVM and Result, and Populate pushes both lists
 * into the grids and the TicketNavGrid preview. Every drop edits the lists and then calls Populate
 * again. The MouseDown handlers record the source grid and row in _beginDrag and _dragIndex, and
 * the DragDrop handlers of either grid read them to decide whether to reorder or move an item.
 * Ticket and InputVM must be set before ShowDialog, and Result holds the chosen columns after OK.
 */
using Galtetro.Model;
using Galtetro.UI.CommonControls;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class FormTicketNav
    {
        C1.Win.C1Ribbon.C1RibbonForm _form;
        C1.Win.C1SplitContainer.C1SplitContainer _splc;
        C1.Win.C1SplitContainer.C1SplitterPanel _pnlBottom;
        C1.Win.C1SplitContainer.C1SplitterPanel _pnlSrc;
        private C1.Win.C1SplitContainer.C1SplitterPanel _pnlDst;
        private C1.Win.C1SplitContainer.C1SplitterPanel _pnlPreview;
        private C1FlexGridEx _gridSrc;
        private C1FlexGridEx _gridDst;
        /// <summary>
        /// Centers the empty-list hint both ways inside the target grid's client rectangle.
        /// </summary>
        private StringFormat _sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        private C1.Win.C1Input.C1Button _btnOk;
        private C1.Win.C1Input.C1Button _btnCancel;
        private TicketNavGrid _ticketNavGrid;
        /// <summary>
        /// Holds the two lists the grids draw from; the grids store no data of their own, so every
        /// change goes through these lists followed by Populate.
        /// </summary>
        VM _vm;
        /// <summary>
        /// Set by the MouseDown handler of the grid where a drag starts; the DragDrop handlers
        /// compare it by reference to tell a reorder within one grid from a move between grids.
        /// </summary>
        private C1FlexGridEx _beginDrag;
        /// <summary>
        /// Zero-based index of the dragged item in the list of the grid where the drag started (Src
        /// or Dst), that is, the grid row minus the fixed header row.
        /// </summary>
        private int _dragIndex;

        /// <summary>
        /// 当前单表单据
        /// </summary>
        public TicketTable Ticket { get; set; }

        /// <summary>
        /// 单表控制台结果
        /// </summary>
        public TicketInputTableVM InputVM { get; set; }

        /// <summary>
        /// 窗体标题
        /// </summary>
        public string Title { get { return _form.Text; } set { _form.Text = value; } }

        /// <summary>
        /// 结果列(导航树设置保存)
        /// </summary>
        public List<Column> Result { get; set; } = new List<Column>();

        /// <summary>
        /// 构造方法
        /// </summary>
        public FormTicketNav()
        {
            _form = FormFactory.Create();
            _form.Size = new Size(800, 600);

            _splc = new C1.Win.C1SplitContainer.C1SplitContainer()
            {
                Dock = DockStyle.Fill
            };

            #region -- 底部面板 --

            _pnlBottom = new C1.Win.C1SplitContainer.C1SplitterPanel()
            {
                Dock = C1.Win.C1SplitContainer.PanelDockStyle.Bottom,
                KeepRelativeSize = false,
                Resizable = false,
                Collapsible = false,
                MinHeight = 0,
                Height = 60
            };
            // Both buttons are anchored to the right and top, so they keep their offset from the
            // bottom panel's right edge when it resizes.
            _btnOk = new C1.Win.C1Input.C1Button()
            {
                Text = "确定",
                Size = new Size(80, 40),
                Anchor = AnchorStyles.Right | AnchorStyles.Top,
                Location = new Point(-200, 10)
            };
            _btnOk.Click += _btnOk_Click;
            _btnCancel = new C1.Win.C1Input.C1Button()
            {
                Text = "取消",
                Size = new Size(80, 40),
                Anchor = AnchorStyles.Right | AnchorStyles.Top,
                Location = new Point(-100, 10)
            };
            _btnCancel.Click += _btnCancel_Click;
            _pnlBottom.Controls.Add(_btnOk);
            _pnlBottom.Controls.Add(_btnCancel);
            _splc.Panels.Add(_pnlBottom);

            #endregion

            #region  -- 左边面板 --

            _pnlSrc = new C1.Win.C1SplitContainer.C1SplitterPanel()
            {
                Dock = C1.Win.C1SplitContainer.PanelDockStyle.Left,
                KeepRelativeSize = true,
                SizeRatio = 33,
                Resizable = true,
                Collapsible = false
            };
            //sources grid
            _gridSrc = new C1FlexGridEx()
            {
                Dock = DockStyle.Fill,
                ExtendLastCol = true,
                DragMode = C1.Win.C1FlexGrid.DragModeEnum.Manual,
                DropMode = C1.Win.C1FlexGrid.DropModeEnum.Manual,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
            };
            // One fixed header row and a single column with no fixed columns; body rows appear
            // only when Populate sets BodyRowsCount.
            _gridSrc.Rows.Count = 1;
            _gridSrc.Rows.Fixed = 1;
            _gridSrc.Cols.Count = 1;
            _gridSrc.Cols.Fixed = 0;
            _gridSrc.Cols[0].Caption = "可用列名";
            _gridSrc.Rows.DefaultSize = 30;
            _gridSrc.MouseDown += _gridSrc_MouseDown;
            _gridSrc.QueryContinueDrag += _gridSrc_QueryContinueDrag;
            _gridSrc.GiveFeedback += _gridSrc_GiveFeedback;
            _gridSrc.DragOver += _gridSrc_DragOver;
            _gridSrc.BodyOwnerDrawCell += _gridSrc_BodyOwnerDrawCell;
            _gridSrc.DragDrop += _gridSrc_DragDrop;
            _pnlSrc.Controls.Add(_gridSrc);
            _splc.Panels.Add(_pnlSrc);

            #endregion

            #region -- 中间面板 --

            _pnlDst = new C1.Win.C1SplitContainer.C1SplitterPanel()
            {
                Dock = C1.Win.C1SplitContainer.PanelDockStyle.Left,
                KeepRelativeSize = true,
                SizeRatio = 50,
                Resizable = true,
                Collapsible = false
            };
            //target grid
            _gridDst = new C1FlexGridEx()
            {
                Dock = DockStyle.Fill,
                ExtendLastCol = true,
                DragMode = C1.Win.C1FlexGrid.DragModeEnum.Manual,
                DropMode = C1.Win.C1FlexGrid.DropModeEnum.Manual,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
            };
            _gridDst.Rows.Count = 1;
            _gridDst.Rows.Fixed = 1;
            _gridDst.Cols.Count = 1;
            _gridDst.Cols.Fixed = 0;
            // Tree drawing uses the only column, so the node levels set in Populate show up as
            // indentation here.
            _gridDst.Tree.Column = 0;
            _gridDst.Rows.DefaultSize = 30;
            _gridDst.MouseDown += _gridDst_MouseDown;
            _gridDst.QueryContinueDrag += _gridDst_QueryContinueDrag;
            _gridDst.GiveFeedback += _gridDst_GiveFeedback;
            _gridDst.DragOver += _gridDst_DragOver;
            _gridDst.DragDrop += _gridDst_DragDrop;
            _gridDst.BodyOwnerDrawCell += _gridDst_BodyOwnerDrawCell;
            _gridDst.Paint += _gridDst_Paint;
            _pnlDst.Controls.Add(_gridDst);
            _splc.Panels.Add(_pnlDst);

            #endregion

            #region -- 右边面板 --

            _pnlPreview = new C1.Win.C1SplitContainer.C1SplitterPanel()
            {
                Dock = C1.Win.C1SplitContainer.PanelDockStyle.Left,
                KeepRelativeSize = true,
                SizeRatio = 100,
                Resizable = true,
                Collapsible = false
            };
            _ticketNavGrid = new TicketNavGrid()
            {
                ShowSortingOrderContextMenu = false
            };
            // The preview grid control is exposed through View and hosted in the right panel.
            _pnlPreview.Controls.Add(_ticketNavGrid.View);
            _splc.Panels.Add(_pnlPreview);

            #endregion

            _form.Controls.Add(_splc);
            Theme.SetCurrentTree(_form);
            SetTheme();
            _vm = new VM();
            // The tick handler repaints the target grid while it is empty, so the hint drawn in
            // _gridDst_Paint follows SecondTrigger.Display.
            SecondTrigger.Trigger.Tick += Trigger_Tick;
        }

        /// <summary>
        /// 设置主题
        /// </summary>
        public void SetTheme()
        {
            _form.Icon = Theme.SelectedJalrorioTheme.GetThemedIcon(Resources.TicketNav);
            _gridSrc.Styles.Normal.Border.Style = C1.Win.C1FlexGrid.BorderStyleEnum.None;
            _gridDst.Styles.Normal.Border.Style = C1.Win.C1FlexGrid.BorderStyleEnum.None;
            _ticketNavGrid.View.Styles.Normal.Border.Style = C1.Win.C1FlexGrid.BorderStyleEnum.None;
        }

        /// <summary>
        /// ShowDialog
        /// </summary>
        public DialogResult ShowDialog()
        {
            // Init runs on each call, so the lists are filled from Ticket, InputVM and Result just
            // before the modal form opens.
            Init();
            // Blocks until one of the button handlers sets _form.DialogResult.
            return _form.ShowDialog();
        }

        /// <summary>
        /// 初始化列名和窗口显示
        /// </summary>
        public void Init()
        {
            // Stays null for ticket kinds other than Input and OperationRecord, in which case no
            // column is excluded from the available list.
            HashSet<Column> columnHashSet = null;
            if (Ticket.Kind == TicketKind.Input)
            {
                // For input tickets, columns already bound to an input column of InputVM are
                // gathered so they are not offered again.
                columnHashSet = new HashSet<Column>();
                for (int i = 0, c = InputVM.GetColumnsCount(); i < c; i++)
                {
                    TicketInputColumnVM columnVM = InputVM.GetColumn(i);
                    if (columnVM.TableColumn != null)
                    {
                        columnHashSet.Add(columnVM.TableColumn);
                    }
                }
            }
            else if (Ticket.Kind == TicketKind.OperationRecord)
            {
                columnHashSet = new HashSet<Column>();
                // For operation-record tickets, columns referenced by cells that have a field and
                // are not mixed-range keys are gathered the same way; field ids that resolve to no
                // column are skipped.
                foreach (TicketCell cell in InputVM.Table.Ticket.Cells.Where(u => { return !u.IsMixRangeTicketKey && u.HasField(); }))
                {
                    var column = InputVM.Table.Columns.GetById(cell.Field);
                    if (column != null)
                    {
                        columnHashSet.Add(column);
                    }
                }
            }
            _gridDst.Cols[0].Caption = "导航树结构";
            var columns = Ticket.Table.Columns;
            // Only Src is cleared here; Dst is appended to in the loop below.
            _vm.Src.Clear();
            foreach (Column column in columns)
            {
                // A column already in Result goes to Dst instead, so it never appears in both
                // lists. Example: table columns A, B, C with Result [C] give Src [A, B] and Dst
                // [C].
                if (Result.Contains(column))
                {
                    continue;
                }
                if (columnHashSet != null && columnHashSet.Contains(column))
                {
                    continue;
                }
                _vm.Src.Add(new ColumnVM() { Column = column, Caption = column.GetUniqueFormulaName() });
            }
            // Dst keeps Result's order, which is the nesting order of the tree.
            foreach (Column col in Result)
            {
                _vm.Dst.Add(new ColumnVM() { Column = col, Caption = col.GetUniqueFormulaName() });
            }
            _ticketNavGrid.Ticket = Ticket;
            // InputVM is read here whatever the ticket kind, so it must be set for every kind.
            _ticketNavGrid.IsHasFillingFormula = InputVM.IsHasFillingFormula;
            Populate();
        }

        /// <summary>
        /// 填充列名
        /// </summary>
        public void Populate()
        {
            // The owner-draw handlers read each row's text from the lists by body-row index, so
            // the row counts must match the list counts.
            _gridSrc.BodyRowsCount = _vm.Src.Count;
            _gridSrc.Invalidate();
            _gridDst.BodyRowsCount = _vm.Dst.Count;
            for (int i = 0; i < _vm.Dst.Count; i++)
            {
                // Each chosen column becomes a tree node one level deeper than the one before it.
                // For Dst [A, B, C] the levels are 0, 1 and 2, so B nests under A and C under B.
                _gridDst.BodyGetRow(i).IsNode = true;
                _gridDst.BodyGetRow(i).Node.Level = i;
            }
            _gridDst.Invalidate();
            // The preview receives a fresh copy of the chosen columns in the same order and is
            // then repopulated.
            _ticketNavGrid.Nav = _vm.Dst.Select(c => c.Column).ToList();
            _ticketNavGrid.Populate();
        }

        private void _gridSrc_MouseDown(object sender, MouseEventArgs e)
        {
            C1.Win.C1FlexGrid.HitTestInfo hittest = _gridSrc.HitTest();
            if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.Cell)
            {
                _beginDrag = _gridSrc;
                // Grid rows include the fixed header, so subtracting Rows.Fixed gives the list
                // index; clicking grid row 3 with one header row gives index 2.
                _dragIndex = hittest.Row - _gridSrc.Rows.Fixed;
                // DoDragDrop blocks until the drag ends, so the DragDrop handlers run during this
                // call. They do not read the row number passed as data; they use _beginDrag and
                // _dragIndex instead.
                DragDropEffects a = _gridSrc.DoDragDrop(hittest.Row, DragDropEffects.Move);
            }
        }

        private void _gridSrc_DragOver(object sender, DragEventArgs e)
        {
            // Any effect is accepted here, so drops that start in either grid land in the source
            // grid.
            e.Effect = DragDropEffects.All;
        }

        private void _gridSrc_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }

        private void _gridSrc_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {

        }

        private void _gridSrc_BodyOwnerDrawCell(object sender, C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
        {
            // e.Row is used directly as an index into Src, so it counts body rows only. Source
            // names are shown in brackets, while target names are shown plain.
            var col = _vm.Src[e.Row];
            e.Text = "[" + col.Caption + "]";
        }

        private void _gridSrc_DragDrop(object sender, DragEventArgs e)
        {
            if (_beginDrag == _gridSrc)
            {
                // The drop point is hit-tested in this grid. A cell means move to that row, and
                // None (empty space below the rows) means move to the end.
                C1.Win.C1FlexGrid.HitTestInfo hittest = _gridSrc.HitTest();
                if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.Cell)
                {
                    // hittest.Row is a grid row that still counts the fixed header row, so
                    // Rows.Fixed is subtracted to put it on the same base as _dragIndex.
                    _vm.Src.SafeMove(_dragIndex, hittest.Row - _gridSrc.Rows.Fixed);
                    Populate();
                    return;
                }
                else if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.None)
                {
                    // Src.Count, one past the last index, is passed as the target so the dragged
                    // item is aimed at the end of the list.
                    _vm.Src.SafeMove(_dragIndex, _vm.Src.Count);
                    Populate();
                    return;
                }
            }
            else if (_beginDrag == _gridDst)
            {
                C1.Win.C1FlexGrid.HitTestInfo hittest = _gridSrc.HitTest();
                if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.Cell)
                {
                    // _dragIndex refers to Dst here because the drag began in the target grid. The
                    // item is inserted into Src before it is removed from Dst, so the index still
                    // points at it when read.
                    _vm.Src.Insert(hittest.Row - _gridSrc.Rows.Fixed, _vm.Dst[_dragIndex]);
                    _vm.Dst.RemoveAt(_dragIndex);
                    Populate();
                    return;
                }
                else if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.None)
                {
                    // Dropping below the rows returns the item to the end of the available list.
                    _vm.Src.Add(_vm.Dst[_dragIndex]);
                    _vm.Dst.RemoveAt(_dragIndex);
                    Populate();
                    return;
                }
            }
        }

        private void Trigger_Tick(object sender, EventArgs e)
        {
            // Repaints only while the target list is empty, the only case in which _gridDst_Paint
            // draws the hint.
            if (_vm.Dst.Count == 0)
            {
                _gridDst.Invalidate();
            }
        }

        private void _gridDst_Paint(object sender, PaintEventArgs e)
        {
            // The hint is drawn over the empty grid only while SecondTrigger.Display is true, so
            // it appears and disappears as Display changes between ticks.
            if (_vm.Dst.Count == 0 && SecondTrigger.Display)
            {
                e.Graphics.DrawString("请将左侧列名拖至此处", _gridDst.Font, Brushes.Red, _gridDst.ClientRectangle, _sf);
            }
        }

        private void _gridDst_DragOver(object sender, DragEventArgs e)
        {
            // Only Move is accepted, matching the effect offered by both DoDragDrop calls.
            e.Effect = DragDropEffects.Move;
        }

        private void _gridDst_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }

        private void _gridDst_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {

        }

        private void _gridDst_DragDrop(object sender, DragEventArgs e)
        {
            if (_beginDrag == _gridSrc)
            {
                C1.Win.C1FlexGrid.HitTestInfo hittest = _gridDst.HitTest();
                if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.Cell)
                {
                    // The item is inserted into Dst before it is removed from Src, so _dragIndex
                    // still refers to the dragged item when it is read. hittest.Row includes the
                    // header row, so Rows.Fixed is subtracted to get the list index.
                    _vm.Dst.Insert(hittest.Row - _gridDst.Rows.Fixed, _vm.Src[_dragIndex]);
                    _vm.Src.RemoveAt(_dragIndex);
                    Populate();
                    return;
                }
                else if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.None)
                {
                    // Dropping below the last row appends the item as the deepest tree level.
                    _vm.Dst.Add(_vm.Src[_dragIndex]);
                    _vm.Src.RemoveAt(_dragIndex);
                    Populate();
                    return;
                }
            }
            else if (_beginDrag == _gridDst)
            {
                C1.Win.C1FlexGrid.HitTestInfo hittest = _gridDst.HitTest();
                if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.Cell)
                {
                    // Reordering within Dst changes the nesting order, since Populate assigns node
                    // levels by position.
                    _vm.Dst.SafeMove(_dragIndex, hittest.Row - _gridDst.Rows.Fixed);
                    Populate();
                    return;
                }
                else if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.None)
                {
                    _vm.Dst.SafeMove(_dragIndex, _vm.Dst.Count);
                    Populate();
                    return;
                }
            }
        }

        /// <summary>
        /// Records the drag the same way as _gridSrc_MouseDown, but marks the target grid as the
        /// drag source.
        /// </summary>
        private void _gridDst_MouseDown(object sender, MouseEventArgs e)
        {
            C1.Win.C1FlexGrid.HitTestInfo hittest = _gridDst.HitTest();
            if (hittest.Type == C1.Win.C1FlexGrid.HitTestTypeEnum.Cell)
            {
                _beginDrag = _gridDst;
                _dragIndex = hittest.Row - _gridDst.Rows.Fixed;
                DragDropEffects a = _gridDst.DoDragDrop(hittest.Row, DragDropEffects.Move);
            }
        }

        private void _gridDst_BodyOwnerDrawCell(object sender, C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
        {
            // Shows the caption without brackets; the indentation comes from the node levels set
            // in Populate.
            var col = _vm.Dst[e.Row];
            e.Text = col.Caption;
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form, and Result keeps the value it had before
            // the dialog opened.
            _form.DialogResult = DialogResult.Cancel;
        }

        private void _btnOk_Click(object sender, EventArgs e)
        {
            // ToList never returns null, so only the empty check can fire; an empty list shows a
            // warning and leaves the dialog open, since DialogResult is not set.
            var result = _vm.Dst.Select(vm => vm.Column).ToList();
            if (result == null || result.Count == 0)
            {
                Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.Warning, "导航树不允许为空！", MessageBoxButtons.OK, "", false);
                return;
            }
            // Result is replaced only on a successful OK, and setting DialogResult then closes the
            // form.
            Result = result;
            _form.DialogResult = DialogResult.OK;
        }

        #region [viewmodel]

        /// <summary>
        /// Two ordered lists: Src holds the available columns, and Dst holds the chosen ones in the
        /// tree's level order.
        /// </summary>
        class VM
        {
            public List<ColumnVM> Src { get; } = new List<ColumnVM>();
            public List<ColumnVM> Dst { get; } = new List<ColumnVM>();
        }

        /// <summary>
        /// Pairs a column with its caption, which Init computes once from GetUniqueFormulaName when
        /// it creates the item.
        /// </summary>
        class ColumnVM
        {
            public Column Column { get; set; }
            public string Caption { get; set; }
        }

        #endregion
    }
}
