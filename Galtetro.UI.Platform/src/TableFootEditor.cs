/*
 * Edits the foot area beneath a table. A borderless, owner-drawn grid shows the rows, columns,
 * merges and styled cells of a TableFoot model. Most user actions write to that model first, then
 * call Populate to rebuild the grid and TagFootDirty so the table records the change.
 * Selection-driven methods loop over the grid's current rectangle and map each position to its
 * model cell through GetCell. A context menu of C1 commands drives row, column, merge, format and
 * alignment changes, and its state queries hide structural items when the licence or schema
 * permission disallows them. While a formula, list or validation editor is active, mouse-ups
 * insert Foot(table,row,col) references into that editor, and painting outlines the referenced
 * cells.
 */
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using C1.Win.C1Input;
using System.Collections.Generic;

namespace Galtetro.UI.Platform
{
    // 表格底方编辑器
    public partial class TableFootEditor
    {
        // 表格编辑控件。
        public Galtetro.UI.Controls.C1FlexGridEx View { get { return _grid; } }

        // 表格底方数据。
        public Galtetro.Model.TableFoot Foot { get; set; }

        // 指示是否正在编辑表格底方。
        public bool IsEditing { get; set; }

        /// <summary>
        /// Static, so one date box is shared by every foot editor instance; _grid_BodyBeforeEdit
        /// rewrites its CustomFormat from the cell's own format each time before a date or
        /// year-month cell is edited.
        /// </summary>
        private static readonly C1TextBoxEx _dateEdit;
        /// <summary>
        /// Shared time box for TimeSpan cells. Its static Parsing handler reads the typed text with
        /// TimeSpan.TryParseExact against the current CustomFormat, and its error messages are
        /// turned off, so a failed parse raises no popup.
        /// </summary>
        private static readonly C1TextBoxEx _timeEdit;

        private const int MAX_FOOT_LENGTH = 100;

        // 最近一次鼠标放开时的单元格范围。
        private CellRange? _lastMouseUpCell;

        // 表格视图。
        private readonly Galtetro.UI.Controls.C1FlexGridEx _grid;

        // 表格所有者
        private readonly TableEditor _owner;

        // 表格底方补充信息编辑器。
        public AuxEditor AuxEditor { get; private set; }

        /// <summary>
        /// Drop-down used for cells whose ComboList has no input list. _grid_StartEdit sets its
        /// ViewKind to a tree, simple, table or multi view, each in a plain or checked form,
        /// according to the operand type the list resolves to.
        /// </summary>
        public ListDropDown ListDropDown { get; private set; }

        /// <summary>
        /// Chosen instead of ListDropDown in _grid_BodyBeforeEdit when the cell's ComboList
        /// evaluator reports an input list; _grid_StartEdit then fills it or shows its error view.
        /// </summary>
        public InputListDropDown InputListDropDown { get; private set; }

        /// <summary>
        /// Runs once for the type before the first instance is made, so both shared editors are
        /// configured a single time. The Parsing hook is static as well, because it reads only the
        /// static _timeEdit.
        /// </summary>
        static TableFootEditor()
        {
            _dateEdit = new C1TextBoxEx();
            _timeEdit = new C1TextBoxEx();
            _dateEdit.EditFormat.FormatType = FormatTypeEnum.CustomFormat;
            _timeEdit.FormatType = FormatTypeEnum.CustomFormat;
            _timeEdit.ErrorInfo.ShowErrorMessage = false;
            _timeEdit.Parsing += _timeEdit_Parsing;
        }

        // 上下文菜单包含的命令。
        private readonly C1ContextMenu ctxFoot = new C1ContextMenu();
        /// <summary>
        /// Each context-menu entry is a C1Command paired with a C1CommandLink. The constructor
        /// wires each command's Click and CommandStateQuery handlers and adds its link to ctxFoot.
        /// Commands created here without Text receive their caption in their state query.
        /// </summary>
        private readonly C1Command cmdInsertRow = new C1Command { Text = "插入表底行", Image = Properties.ContextResources.ctxInsertRow };
        private readonly C1CommandLink lnkInsertRow = new C1CommandLink();
        private readonly C1CommandLink lnkAppendRow = new C1CommandLink();
        private readonly C1Command cmdAppendRow = new C1Command();

        private readonly C1CommandLink lnkRemoveRow = new C1CommandLink();
        private readonly C1Command cmdRemoveRow = new C1Command();

        private readonly C1CommandLink lnkHeight = new C1CommandLink();
        private readonly C1Command cmdHeight = new C1Command();

        private readonly C1CommandLink lnkMakerSign = new C1CommandLink();
        private readonly C1Command cmdMakerSign = new C1Command();
        private readonly C1CommandLink lnkCheckerSign = new C1CommandLink();
        private readonly C1Command cmdCheckerSign = new C1Command();

        private readonly C1Command cmdAuxEdit = new C1Command { Text = "下拉列表...", Image = Properties.Resources.ComboList16 };
        private readonly C1CommandLink lnkAuxEdit = new C1CommandLink();

        private readonly C1Command cmdEditComment = new C1Command { Text = "编辑注释...", Image = Properties.ContextResources.ctxParagraphComment };
        private readonly C1CommandLink lnkEditComment = new C1CommandLink();

        private readonly C1Command cmdRemoveFormula = new C1Command { Text = "删除单元格公式", Image = Properties.ContextResources.ctxDeleteFormula };
        private readonly C1CommandLink lnkRemoveFormula = new C1CommandLink();

        private readonly C1Command cmdInsertColumn = new C1Command { Text = "插入表底列", Image = Properties.ContextResources.ctxInsertColumn };
        private readonly C1CommandLink lnkInsertColumn = new C1CommandLink();
        private readonly C1Command cmdAppendColumn = new C1Command { Text = "新增表底列", Image = Properties.ContextResources.ctxAppendColumn };
        private readonly C1CommandLink lnkAppendColumn = new C1CommandLink();

        private readonly C1Command cmdRemoveColumn = new C1Command { Text = "删除表底列", Image = Properties.ContextResources.ctxDeleteColumn };
        private readonly C1CommandLink lnkRemoveColumn = new C1CommandLink();

        private readonly C1Command cmdColumnSameWidth = new C1Command { Text = "平均分布列宽" };
        private readonly C1CommandLink lnkMergeEveryHorizontalCells = new C1CommandLink();
        private readonly C1Command cmdMergeEveryHorizontalCells = new C1Command { Text = "仅横向合并单元格" };
        private readonly C1CommandLink lnkColumnSameWidth = new C1CommandLink();

        private readonly C1Command cmdMergeCells = new C1Command { Text = "合并单元格" };
        private readonly C1CommandLink lnkMergeCells = new C1CommandLink();

        private readonly C1Command cmdSplitCells = new C1Command { Text = "拆分单元格" };
        private readonly C1CommandLink lnkSplitCells = new C1CommandLink();

        private readonly C1CommandLink lnkAlign = new C1CommandLink();
        private readonly C1CommandMenu cmdAlign = new C1CommandMenu();
        private readonly C1CommandLink lnkAlignTopLeft = new C1CommandLink();
        private readonly C1Command cmdAlignTopLeft = new C1Command();
        private readonly C1CommandLink lnkAlignTopCenter = new C1CommandLink();
        private readonly C1Command cmdAlignTopCenter = new C1Command();
        private readonly C1CommandLink lnkAlignTopRight = new C1CommandLink();
        private readonly C1Command cmdAlignTopRight = new C1Command();
        private readonly C1CommandLink lnkAlignMiddleLeft = new C1CommandLink();
        private readonly C1Command cmdAlignMiddleLeft = new C1Command();
        private readonly C1CommandLink lnkAlignMiddleCenter = new C1CommandLink();
        private readonly C1Command cmdAlignMiddleCenter = new C1Command();
        private readonly C1CommandLink lnkAlignMiddleRight = new C1CommandLink();
        private readonly C1Command cmdAlignMiddleRight = new C1Command();
        private readonly C1CommandLink lnkAlignBottomLeft = new C1CommandLink();
        private readonly C1Command cmdAlignBottomLeft = new C1Command();
        private readonly C1CommandLink lnkAlignBottomCenter = new C1CommandLink();
        private readonly C1Command cmdAlignBottomCenter = new C1Command();
        private readonly C1CommandLink lnkAlignBottomRight = new C1CommandLink();
        private readonly C1Command cmdAlignBottomRight = new C1Command();

        /// <summary>
        /// Data-format submenu. It holds the text entry, plus the numeric, date, time and boolean
        /// submenus that AddCommandMenu creates and attaches here.
        /// </summary>
        private readonly C1CommandMenu cmdDataType = new C1CommandMenu();
        private readonly C1CommandLink lnkDataType = new C1CommandLink();
        private readonly C1Command cmdDataTypeString = new C1Command();
        private readonly C1CommandLink lnkDataTypeString = new C1CommandLink();

        // 表格底方提示框控件。
        private readonly Galtetro.UI.Controls.TooltipBox _ttpComment = new Galtetro.UI.Controls.TooltipBox { IsBalloon = true };
        /// <summary>
        /// Starts white. SetTheme copies the grid's normal border colour into it, and Paint_Border
        /// uses it to draw the grid's top and left edges.
        /// </summary>
        private readonly Pen _penBorder = new Pen(Color.White);

        /// <summary>
        /// Watches the grid for drags on column and row edges. Its ResizeColumn and ResizeRow
        /// events write the new sizes back to the foot model, and _grid_MouseClick and _grid_Enter
        /// ignore input while IsResizing is true.
        /// </summary>
        private readonly GridResizingManager _gridResizingManager;

        // 预备编辑公式的单元格列表
        private List<TableTitleCell> _preserveAuxEditSelection = new List<TableTitleCell>();

        // 表格底方编辑器构造器。
        public TableFootEditor(TableEditor owner)
        {
            // The owner is stored first because the constructor later subscribes to its
            // ValidationEditor, and most handlers reach the table, the panel and the other editors
            // through it.
            _owner = owner;

            // The grid shows only the foot: no sorting, no scroll bars, no border, and row-only
            // resizing, which Populate later narrows by permission. Custom merging means only the
            // ranges added from Foot.Merges join cells.
            _grid = new Galtetro.UI.Controls.C1FlexGridEx();
            _grid.AllowSorting = AllowSortingEnum.None;
            _grid.AllowResizing = AllowResizingEnum.Rows;
            _grid.ScrollBars = ScrollBars.None;
            _grid.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None;
            _grid.AllowMerging = AllowMergingEnum.Custom;
            _grid.AllowEditing = true;

            // A custom visual style with owner drawing lets _grid_BodyOwnerDrawCell supply each
            // cell's text, images and colours. No focus rectangle is drawn; Paint_Formula draws
            // its own cell frames instead.
            _grid.VisualStyle = C1.Win.C1FlexGrid.VisualStyle.Custom;
            _grid.DrawMode = DrawModeEnum.OwnerDraw;
            _grid.FocusRect = FocusRectEnum.None;

            // 上下文菜单。
            cmdInsertRow.CommandStateQuery += CmdInsertRow_CommandStateQuery;
            cmdInsertRow.Click += CmdInsertRow_Click;
            lnkInsertRow.Command = cmdInsertRow;
            ctxFoot.CommandLinks.Add(lnkInsertRow);

            cmdAppendRow.CommandStateQuery += CmdAppendRow_CommandStateQuery;
            cmdAppendRow.Click += CmdAppendRow_Click;
            lnkAppendRow.Command = cmdAppendRow;
            ctxFoot.CommandLinks.Add(lnkAppendRow);

            cmdRemoveRow.CommandStateQuery += CmdRemoveRow_CommandStateQuery;
            cmdRemoveRow.Click += CmdRemoveRow_Click;
            lnkRemoveRow.Command = cmdRemoveRow;
            ctxFoot.CommandLinks.Add(lnkRemoveRow);

            cmdHeight.CommandStateQuery += CmdHeight_CommandStateQuery;
            cmdHeight.Click += CmdHeight_Click;
            lnkHeight.Command = cmdHeight;
            ctxFoot.CommandLinks.Add(lnkHeight);

            cmdInsertColumn.CommandStateQuery += CmdInsertColumn_CommandStateQuery;
            cmdInsertColumn.Click += CmdInsertColumn_Click;
            lnkInsertColumn.Command = cmdInsertColumn;
            // A delimiter draws a separator above this link, starting the column group after the
            // row group. The merge and list-edit links below start their own groups the same way.
            lnkInsertColumn.Delimiter = true;
            ctxFoot.CommandLinks.Add(lnkInsertColumn);

            cmdAppendColumn.CommandStateQuery += CmdAppendColumn_CommandStateQuery;
            cmdAppendColumn.Click += CmdAppendColumn_Click;
            lnkAppendColumn.Command = cmdAppendColumn;
            ctxFoot.CommandLinks.Add(lnkAppendColumn);

            cmdRemoveColumn.CommandStateQuery += CmdRemoveColumn_CommandStateQuery;
            cmdRemoveColumn.Click += CmdRemoveColumn_Click;
            lnkRemoveColumn.Command = cmdRemoveColumn;
            ctxFoot.CommandLinks.Add(lnkRemoveColumn);

            cmdColumnSameWidth.Click += CmdColumnSameWidth_Click;
            lnkColumnSameWidth.Command = cmdColumnSameWidth;

            cmdMergeCells.Click += CmdMergeCells_Click;
            cmdMergeCells.CommandStateQuery += CmdMergeCells_CommandStateQuery;
            lnkMergeCells.Delimiter = true;
            lnkMergeCells.Command = cmdMergeCells;
            ctxFoot.CommandLinks.Add(lnkMergeCells);

            cmdMergeEveryHorizontalCells.Click += CmdMergeEveryHorizontalCells_Click;
            cmdMergeEveryHorizontalCells.CommandStateQuery += CmdMergeEveryHorizontalCells_CommandStateQuery;
            lnkMergeEveryHorizontalCells.Command = cmdMergeEveryHorizontalCells;
            ctxFoot.CommandLinks.Add(lnkMergeEveryHorizontalCells);

            cmdSplitCells.CommandStateQuery += CmdSplitCells_CommandStateQuery;
            cmdSplitCells.Click += CmdSplitCells_Click;
            lnkSplitCells.Command = cmdSplitCells;
            ctxFoot.CommandLinks.Add(lnkSplitCells);

            cmdMakerSign.CommandStateQuery += CmdMakerSign_CommandStateQuery;
            cmdMakerSign.Click += CmdMakerSign_Click;
            lnkMakerSign.Command = cmdMakerSign;

            cmdCheckerSign.CommandStateQuery += CmdCheckerSign_CommandStateQuery;
            cmdCheckerSign.Click += CmdCheckerSign_Click;
            lnkCheckerSign.Command = cmdCheckerSign;

            cmdAuxEdit.CommandStateQuery += CmdAuxEdit_CommandStateQuery;
            cmdAuxEdit.Click += CmdAuxEdit_Click;
            lnkAuxEdit.Command = cmdAuxEdit;
            lnkAuxEdit.Delimiter = true;
            ctxFoot.CommandLinks.Add(lnkAuxEdit);

            cmdEditComment.Click += CmdEditComment_Click;
            lnkEditComment.Command = cmdEditComment;
            ctxFoot.CommandLinks.Add(lnkEditComment);

            // The text entry is wired directly. Each AddCommandMenu call adds a submenu whose
            // entries call the given setter with their DataFormatType.
            cmdDataType.Text = "数据格式";
            lnkDataType.Command = cmdDataType;
            ctxFoot.CommandLinks.Add(lnkDataType);

            cmdDataTypeString.Text = "文本格式";
            cmdDataTypeString.Click += CmdDataTypeString_Click;
            lnkDataTypeString.Command = cmdDataTypeString;
            cmdDataType.CommandLinks.Add(lnkDataTypeString);
            // The first string of each tuple is the menu caption, shown as a sample of the format.
            // The enum value is passed to SetDataFormatNumeric when that entry is clicked.
            AddCommandMenu("数值格式", SetDataFormatNumeric,
                Tuple.Create("1234.56", DataFormatType.Number),
                Tuple.Create("1,234.56", DataFormatType.Number_千分符),
                Tuple.Create("$1,234.56", DataFormatType.Dollar数值符号),
                Tuple.Create("￥1,234.56", DataFormatType.Currency数值符号),
                Tuple.Create("123,456.78%", DataFormatType.Percent换算百分比)
                );
            // The date submenu is kept so that AppendCommandMenu can add the year-month entries to
            // it below the day formats, set off by a delimiter.
            var date = AddCommandMenu("日期格式", SetDataFormatDate,
                Tuple.Create("2017年12月31日", DataFormatType.DateChinaMD),
                Tuple.Create("2017-12-31", DataFormatType.DateMM_dd_yyyy),
                Tuple.Create("2017/12/31", DataFormatType.Date),
                Tuple.Create("2017.12.31", DataFormatType.DateyyyyMMdd));
            AppendCommandMenu(date, SetDataFormatDateYearMonth,
                Tuple.Create("2017年12月", DataFormatType.YearMonthChina),
                Tuple.Create("2017-12", DataFormatType.YearMonth),
                Tuple.Create("2017/12", DataFormatType.SorYearMonth),
                Tuple.Create("2017.12", DataFormatType.YearMonthDot)
                );
            AddCommandMenu("时间格式", SetDataFormatTime,
                Tuple.Create("10时20分30秒", DataFormatType.TimeChina),
                Tuple.Create("10时20分", DataFormatType.MinutesChina),
                Tuple.Create("10:20:30", DataFormatType.Time),
                Tuple.Create("10:20", DataFormatType.HoursMinutes));
            // Boolean formats show an image instead of text: a checkbox glyph or an on/off switch
            // picture, drawn in _grid_BodyOwnerDrawCell and toggled in _grid_BeforeMouseDown or
            // with Space.
            AddCommandMenu("判断格式", SetDataFormatBoolean,
                Tuple.Create("复选框", DataFormatType.CheckBox),
                Tuple.Create("开关钮", DataFormatType.SwitchButton)
                );

            // Alignment submenu of nine commands, one per CellTextAlign value. CmdAlign_Popup
            // ticks the command that matches the current cell each time the submenu opens.
            cmdAlign.Text = "对齐";
            cmdAlign.Popup += CmdAlign_Popup;
            lnkAlign.Command = cmdAlign;
            ctxFoot.CommandLinks.Add(lnkAlign);
            cmdAlignTopLeft.Text = "左上对齐";
            cmdAlignTopLeft.Image = Properties.ContextResources.ctxAlignTopLeft;
            cmdAlignTopLeft.Click += CmdAlignTopLeft_Click;
            lnkAlignTopLeft.Command = cmdAlignTopLeft;
            cmdAlign.CommandLinks.Add(lnkAlignTopLeft);
            cmdAlignTopCenter.Text = "中上对齐";
            cmdAlignTopCenter.Image = Properties.ContextResources.ctxAlignTopCenter;
            cmdAlignTopCenter.Click += CmdAlignTopCenter_Click;
            lnkAlignTopCenter.Command = cmdAlignTopCenter;
            cmdAlign.CommandLinks.Add(lnkAlignTopCenter);
            cmdAlignTopRight.Text = "右上对齐";
            cmdAlignTopRight.Image = Properties.ContextResources.ctxAlignTopRight;
            cmdAlignTopRight.Click += CmdAlignTopRight_Click;
            lnkAlignTopRight.Command = cmdAlignTopRight;
            cmdAlign.CommandLinks.Add(lnkAlignTopRight);
            cmdAlignMiddleLeft.Text = "左中对齐";
            cmdAlignMiddleLeft.Image = Properties.ContextResources.ctxAlignMiddleLeft;
            cmdAlignMiddleLeft.Click += CmdAlignMiddleLeft_Click;
            lnkAlignMiddleLeft.Command = cmdAlignMiddleLeft;
            cmdAlign.CommandLinks.Add(lnkAlignMiddleLeft);
            cmdAlignMiddleCenter.Text = "中中对齐";
            cmdAlignMiddleCenter.Image = Properties.ContextResources.ctxAlignMiddleCenter;
            cmdAlignMiddleCenter.Click += CmdAlignMiddleCenter_Click;
            lnkAlignMiddleCenter.Command = cmdAlignMiddleCenter;
            cmdAlign.CommandLinks.Add(lnkAlignMiddleCenter);
            cmdAlignMiddleRight.Text = "右中对齐";
            cmdAlignMiddleRight.Image = Properties.ContextResources.ctxAlignMiddleRight;
            cmdAlignMiddleRight.Click += CmdAlignMiddleRight_Click;
            lnkAlignMiddleRight.Command = cmdAlignMiddleRight;
            cmdAlign.CommandLinks.Add(lnkAlignMiddleRight);
            cmdAlignBottomLeft.Text = "左下对齐";
            cmdAlignBottomLeft.Image = Properties.ContextResources.ctxAlignBottomLeft;
            cmdAlignBottomLeft.Click += CmdAlignBottomLeft_Click;
            lnkAlignBottomLeft.Command = cmdAlignBottomLeft;
            cmdAlign.CommandLinks.Add(lnkAlignBottomLeft);
            cmdAlignBottomCenter.Text = "中下对齐";
            cmdAlignBottomCenter.Image = Properties.ContextResources.ctxAlignBottomCenter;
            cmdAlignBottomCenter.Click += CmdAlignBottomCenter_Click;
            lnkAlignBottomCenter.Command = cmdAlignBottomCenter;
            cmdAlign.CommandLinks.Add(lnkAlignBottomCenter);
            cmdAlignBottomRight.Text = "右下对齐";
            cmdAlignBottomRight.Image = Properties.ContextResources.ctxAlignBottomRight;
            cmdAlignBottomRight.Click += CmdAlignBottomRight_Click;
            lnkAlignBottomRight.Command = cmdAlignBottomRight;
            cmdAlign.CommandLinks.Add(lnkAlignBottomRight);

            cmdRemoveFormula.CommandStateQuery += CmdRemoveFormula_CommandStateQuery;
            cmdRemoveFormula.Click += CmdRemoveFormula_Click;
            lnkRemoveFormula.Command = cmdRemoveFormula;
            ctxFoot.CommandLinks.Add(lnkRemoveFormula);

            // The grid starts empty with no fixed rows or columns, so grid row and column indexes
            // equal Foot.Rows and Foot.Columns indexes. GetCell relies on that, and Populate later
            // sizes the grid from the model.
            _grid.Rows.Count = 0;
            _grid.Rows.Fixed = 0;
            _grid.Cols.Count = 1;
            _grid.Cols.Fixed = 0;
            _grid.Rows.DefaultSize = UserSet.Config.TableStyle.SubTitleHeight;

            // Grid events. The editing handlers move values between grid and model, the mouse
            // handlers drive selection, tooltips and reference insertion, and the paint handlers
            // draw the background, cells, border and formula frames.
            _grid.AfterEdit += _grid_AfterEdit;
            _grid.MouseClick += _grid_MouseClick;
            _grid.KeyDown += _grid_KeyDown;

            _grid.MouseEnterCell += _grid_MouseEnterCell;
            _grid.MouseLeaveCell += _grid_MouseLeaveCell;

            _grid.OwnerDrawCell += _grid_OwnerDrawCell;

            _grid.MouseDown += _grid_MouseDown;
            _grid.MouseUp += _grid_MouseUp;
            _grid.SelChange += _grid_SelChange;
            _grid.BeforeEdit += _grid_BeforeEdit;
            _grid.Paint += _grid_Paint;

            _grid.SetupEditor += _grid_SetupEditor;
            _grid.StartEdit += _grid_StartEdit;
            _grid.ValidateEdit += _grid_ValidateEdit;
            _grid.BodyOwnerDrawCell += _grid_BodyOwnerDrawCell;
            _grid.BodyBeforeEdit += _grid_BodyBeforeEdit;
            _grid.BeforeMouseDown += _grid_BeforeMouseDown;
            _grid.PaintBackground += _grid_PaintBackground;
            _grid.Enter += _grid_Enter;

            // While the owner's validation editor is open, the click and hover handlers are
            // swapped for _grid_MouseUp_Validation, so clicks insert foot references into the
            // validation formula instead.
            _owner.ValidationEditor.BeganEditing += ValidationEditor_BeganEditing;
            _owner.ValidationEditor.FinishedEditing += ValidationEditor_FinishedEditing;

            // The list editor and both drop-downs are created after the grid because the
            // drop-downs are bound to it.
            AuxEditor = new AuxEditor();
            ListDropDown = new ListDropDown(_grid);
            InputListDropDown = new InputListDropDown(_grid);

            _gridResizingManager = new GridResizingManager(_grid);
            _gridResizingManager.ResizeColumn += _gridResizingManager_ResizeColumn;
            _gridResizingManager.ResizeRow += _gridResizingManager_ResizeRow;
        }

        // 应用指定的字体名称。
        public void SetFontFamily(string ff)
        {
            // Every font, colour, alignment and indent setter below follows the same path. It
            // reads the selection and stops if the selection is invalid. It then writes the
            // property to each model cell in the rectangle, rebuilds the grid with Populate and
            // marks the foot dirty.
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).FontFamily = ff;
                }
            }
            // Populate rebuilds the cell styles from the model, so a change made only to the model
            // cell would not appear until it runs.
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 应用指定的字体大小。
        public void SetFontSize(float fontSize)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).FontSize = fontSize;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 增大字体。
        public void GrowFont()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            // The new size is computed once, from the top-left cell, and applied to the whole
            // selection. If the top-left cell is 10 and another selected cell is 14, both end at
            // FontSize.Grow(10).
            float fontSize = GetCell(sel.TopRow, sel.LeftCol).FontSize;
            fontSize = Galtetro.UI.Controls.FontSize.Grow(fontSize);
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).FontSize = fontSize;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 缩小字体。
        public void ShrinkFont()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            // As in GrowFont, every selected cell gets one size derived from the top-left cell, so
            // mixed sizes converge on FontSize.Shrink of that single value.
            float fontSize = GetCell(sel.TopRow, sel.LeftCol).FontSize;
            fontSize = Galtetro.UI.Controls.FontSize.Shrink(fontSize);
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).FontSize = fontSize;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 显示设置单元格注释的跳出编辑框。
        public void SetEditCommentDialog()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            // Only the top-left cell of the selection is read and updated. The comment is written
            // and the foot marked dirty only when the dialog returns OK; cancelling leaves the
            // model unchanged.
            var cell = GetCell(sel.TopRow, sel.LeftCol);
            AuxEditor.New();
            AuxEditor.View.CommentValue = cell.Comment;
            if (AuxEditor.ShowComment() == DialogResult.OK)
            {
                cell.Comment = AuxEditor.View.CommentValue;
                Foot.Table.TagFootDirty();
            }
        }

        // 显示下拉列表的跳出编辑框目录相应组件。
        public void SetComboListDialog()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            // The selected cells are saved in _preserveAuxEditSelection because the list editor
            // finishes later, in AuxEditor_Closed. That handler applies the result to this saved
            // list, not to whatever the selection is by then.
            _preserveAuxEditSelection.Clear();
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    _preserveAuxEditSelection.Add(GetCell(row, col));
                }
            }
            // The dialog starts from the first saved cell's settings, which is the selection's
            // top-left. The valid-selection check above ensures the list is not empty.
            var cell = _preserveAuxEditSelection.First();
            AuxEditor.New();
            AuxEditor.View.AllowFreeInput = cell.IgnoreComboList;
            AuxEditor.View.AllowMultiSelect = cell.MultiComboList;
            AuxEditor.View.Value = "";
            // A stored ComboList is evaluated against the project and shown in display form. If it
            // does not parse, the raw text is shown instead, so it can still be corrected.
            if (!string.IsNullOrWhiteSpace(cell.ComboList))
            {
                try
                {
                    var fe = new FormulaEvaluator(cell.ComboList);
                    var resolver = new FormulaReferenceModelResolver(Foot.Table.Project);
                    var str = fe.GetDisplayString(resolver, Foot.Table);
                    AuxEditor.View.Value = str;
                }
                catch (FormulaSyntaxException)
                {
                    AuxEditor.View.Value = cell.ComboList;
                }
            }

            // Points the shared formula context at this cell with the aux-edit kind. The formula
            // editor view is disabled while the list editor is open.
            _owner.FormulaEditor.Context.Kind = FormulaContextKind.TitleOrFootAuxEdit;
            _owner.FormulaEditor.Context.Table = Foot.Table;
            _owner.FormulaEditor.Context.TitleOrFoot = cell;
            _owner.FormulaEditor.View.Enabled = false;

            // LeaveEdit clears the grid selection if editing was active, so the saved range is
            // selected again right after it.
            LeaveEdit();
            _grid.Select(sel);

            // Clears _lastMouseUpCell so Paint_Formula draws no stale dashed frame. The toolbar is
            // disabled for the duration of the list edit.
            _lastMouseUpCell = null;
            _owner.ToolBar.Enabled = false;

            // The Closed handler is attached just before ShowList and removed inside itself, so it
            // runs once per dialog session.
            _owner.BeginTitleFootAuxEdit();
            AuxEditor.Closed += this.AuxEditor_Closed;
            AuxEditor.ShowList(Program.MainForm.View);
        }

        private void AuxEditor_Closed(object sender, EventArgs e)
        {
            // Drawing of the navigation panel, this grid and the owner's panel is suspended for
            // the whole update. The finally block resumes them in reverse order, so an exception
            // still leaves them drawing.
            Program.MainForm.SuspendNavPanelDrawing();
            Program.MainForm.SuspendNavPanelVisible();
            _grid.SuspendDrawing();
            _owner.pnlGrid.SuspendDrawing();
            try
            {
                // Unsubscribing first keeps the handler from accumulating across repeated
                // SetComboListDialog calls.
                this.AuxEditor.Closed -= this.AuxEditor_Closed;
                _owner.EndTitleFootAuxEdit();
                // Only OK applies the result. The same free-input, multi-select and list values
                // are then written to every saved cell.
                if (AuxEditor.View.DialogResult == DialogResult.OK)
                {
                    foreach (var cell in _preserveAuxEditSelection)
                    {
                        cell.IgnoreComboList = AuxEditor.View.AllowFreeInput;
                        cell.MultiComboList = AuxEditor.View.AllowMultiSelect;
                        cell.ComboList = AuxEditor.View.Value;
                    }
                    Populate();
                    Foot.Table.TagFootDirty();
                }
                // Whether or not the dialog was accepted, focus returns to the grid and
                // SetFormulaContext refreshes the formula editor for the current cell.
                _grid.Select();
                SetFormulaContext();
            }
            finally
            {
                _grid.ResumeDrawing();
                _owner.pnlGrid.ResumeDrawing();
                Program.MainForm.ResumeNavPanelVisible();
                Program.MainForm.ResumeNavPanelDrawing();
            }
        }

        // 应用指定的前景色。
        public void SetForeColor(Color color)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).ForeColor = color;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 应用指定的背景色。
        public void SetBackColor(Color color)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).BackColor = color;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 应用指定的对齐方式。
        public void SetAlign(CellTextAlign align)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).Align = align;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 加粗或取消加粗字体。
        public void SetBold(bool v)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).Bold = v;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        public void SetItalic(bool v)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).Italic = v;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 增加缩进。
        public void Indent()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    // The left margin changes by 10 per step; Unindent stops it at zero.
                    GetCell(row, col).Margin += 10;
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 减少缩进。
        public void Unindent()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    // Math.Max clamps the margin at zero: a margin of 15 becomes 5, then 0, and
                    // never -5.
                    GetCell(row, col).Margin = Math.Max(0, GetCell(row, col).Margin - 10);
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 增加行高。
        public void IncreaseRowHeight()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                // Each call adds 5 pixels to every selected row. After Populate, the owner's
                // DoLayout runs so the table editor is re-laid out around the new foot height.
                Foot.Rows[row].Height += 5;
            }
            Populate();
            _owner.DoLayout();
            Foot.Table.TagFootDirty();
        }

        // 减少行高。
        public void DecreaseRowHeight()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                // Subtracts 5 pixels from every selected row, then repopulates and re-lays out the
                // owner as IncreaseRowHeight does.
                Foot.Rows[row].Height -= 5;
            }
            Populate();
            _owner.DoLayout();
            Foot.Table.TagFootDirty();
        }

        // 统一行高。
        public void UnifyRowHeight()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            // Each selected row gets the integer average of the selected heights. Rows of 20, 25
            // and 31 total 76, and 76 / 3 gives 25, so the one-pixel remainder is dropped.
            int rowCount = sel.BottomRow - sel.TopRow + 1;
            int totalHeight = Foot.Rows.Skip(sel.TopRow).Take(rowCount).Sum(r => r.Height);
            int rowHeight = totalHeight / rowCount;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                Foot.Rows[row].Height = rowHeight;
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        // 统一列宽。
        public void UnifyColumnWidth()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            int colCount = sel.RightCol - sel.LeftCol + 1;
            // The model spreads the width over the selected columns. AdjustSize then refits model
            // and grid to the table width and copies each column's display width to the grid.
            Foot.UnifyColumnWidth(sel.LeftCol, colCount);
            AdjustSize();
            Foot.Table.TagFootDirty();
        }

        // 增大列宽。
        public void IncreaseColumnWidth()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            // The model changes the selected columns by 5, bounded by the panel and first-column
            // widths. The owner's panel is suspended while both the foot and the owner's columns
            // are repopulated, so they redraw together.
            Foot.IncreaseColumnWidth(sel.LeftCol, sel.RightCol - sel.LeftCol + 1, 5, _owner.GetPanelWidth(), _owner.Get1stColumnWidth());
            _owner.pnlGrid.SuspendDrawing();
            Populate();
            _owner.PopulateColumns();
            _owner.pnlGrid.ResumeDrawing();
            Foot.Table.TagFootDirty();
        }

        // 减小列宽。
        public void DecreaseColumnWidth()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            Foot.DecreaseColumnWidth(sel.LeftCol, sel.RightCol - sel.LeftCol + 1, 5, _owner.GetPanelWidth(), _owner.Get1stColumnWidth());
            _owner.pnlGrid.SuspendDrawing();
            Populate();
            _owner.PopulateColumns();
            _owner.pnlGrid.ResumeDrawing();
            Foot.Table.TagFootDirty();
        }

        // 填充数据源到控件。
        public void Populate()
        {
            // Hides any comment tooltip first, because the cell it points at may move or disappear
            // during the rebuild.
            _ttpComment.Hide();

            // BeginUpdate and EndUpdate bracket the rebuild, so the grid repaints once at the end
            // rather than after every change.
            _grid.BeginUpdate();

            // 表底内容的调整行为的权限
            _grid.AllowResizing = _owner.HasSchemaPermission() ? AllowResizingEnum.Rows : AllowResizingEnum.None;

            int row = 0;
            int col = 0;
            // The selection is saved before the counts change and restored at the end. If the foot
            // shrank so that the saved range no longer fits, Select throws
            // IndexOutOfRangeException, which is ignored, and the old selection is lost.
            var sel = _grid.Selection;

            // Row and column counts come straight from the model, and merges are rebuilt before
            // the rows and cells are styled.
            _grid.Rows.Count = Foot.Rows.Count;
            _grid.Cols.Count = Foot.Columns.Count;
            PopulateMerge();
            for (row = 0; row < Foot.Rows.Count; row++)
            {
                var footRow = Foot.Rows[row];
                var gridRow = _grid.Rows[row];
                // Row height is copied per row and each cell is styled by PopulateCell. Cell text
                // is not stored here; _grid_BodyOwnerDrawCell supplies it at draw time from the
                // model.
                gridRow.Height = footRow.Height;
                for (col = 0; col < footRow.Cells.Count; col++)
                {
                    PopulateCell(gridRow.Index, col, footRow.Cells[col]);
                }
            }
            try
            {
                _grid.Select(sel);
            }
            catch (IndexOutOfRangeException) { }

            _grid.EndUpdate();
        }

        // 填充合并信息到表格。
        public void PopulateMerge()
        {
            // Grid merges are cleared and rebuilt entirely from Foot.Merges, so the grid never
            // keeps a merge the model no longer has.
            _grid.MergedRanges.Clear();
            foreach (var merge in Foot.Merges)
            {
                _grid.BodyAddMergedRange(merge.TopRow, merge.LeftColumn, merge.BottomRow, merge.RightColumn);
                // 将合并范围内所有单元格设为字符类型，
                // 解决出现将表格标题区域内的数字向右进行了对齐的问题。
                for (int rd = merge.TopRow; rd <= merge.BottomRow; rd++)
                    for (int cd = merge.LeftColumn; cd <= merge.RightColumn; cd++)
                        _grid.BodyGetCell(rd, cd).StyleNew.DataType = null;
            }
        }

        // 合并一行单元格。
        public void MergeRowCells(int rowIndex, int leftCol, int rightCol)
        {
            // Any merge overlapping the row segment is dropped first, so merges never overlap;
            // then the segment becomes a one-row merge. The first non-empty value moves into the
            // leftmost cell and the rest are cleared: cells holding '', 'A', 'B' end as 'A', '',
            // ''.
            Foot.Merges.RemoveAll(m => m.IntersectsWith(rowIndex, leftCol, rowIndex, rightCol));
            Foot.Merges.Add(new TicketMerge { TopRow = rowIndex, LeftColumn = leftCol, BottomRow = rowIndex, RightColumn = rightCol });
            Foot.Rows[rowIndex].Cells[leftCol].Value = GetFirstNotEmptyValue();
            for (int c = leftCol + 1; c <= rightCol; c++)
            {
                Foot.Rows[rowIndex].Cells[c].Value = string.Empty;
            }

            // Compares against string.Empty, so only an empty string is skipped. A null or a
            // number such as 0 counts as a value and is returned.
            object GetFirstNotEmptyValue()
            {
                for (int c = leftCol; c <= rightCol; c++)
                {
                    if (!string.Empty.Equals(Foot.Rows[rowIndex].Cells[c].Value))
                    {
                        return Foot.Rows[rowIndex].Cells[c].Value;
                    }
                }
                return string.Empty;
            }
        }

        // 合并单元格。
        public void MergeCells()
        {
            // Works on BodySelection. The value kept is the first non-empty one found scanning
            // each row left to right, top row first. The menu hides this command for a single-cell
            // selection.
            var sel = _grid.BodySelection;
            int topRow = sel.TopRow;
            int bottomRow = sel.BottomRow;
            int leftCol = sel.LeftCol;
            int rightCol = sel.RightCol;
            // Overlapping merges are removed before the new one is added, so a merge covering part
            // of the selection is replaced rather than nested.
            Foot.Merges.RemoveAll(m => m.IntersectsWith(topRow, leftCol, bottomRow, rightCol));
            Foot.Merges.Add(new TicketMerge { TopRow = topRow, LeftColumn = leftCol, BottomRow = bottomRow, RightColumn = rightCol });
            Foot.Rows[topRow].Cells[leftCol].Value = GetFirstNotEmptyValue();
            for (int r = topRow; r <= bottomRow; r++)
            {
                for (int c = leftCol; c <= rightCol; c++)
                {
                    // Every cell except the top-left anchor is cleared, so only the anchor of the
                    // new merge keeps a value.
                    if ((r != topRow) || (c != leftCol))
                        Foot.Rows[r].Cells[c].Value = string.Empty;
                }
            }
            // Merges change cell content, so the foot is marked dirty.
            Populate();
            Foot.Table.TagFootDirty();

            object GetFirstNotEmptyValue()
            {
                for (int r = topRow; r <= bottomRow; r++)
                {
                    for (int c = leftCol; c <= rightCol; c++)
                    {
                        if (!string.Empty.Equals(Foot.Rows[r].Cells[c].Value))
                        {
                            return Foot.Rows[r].Cells[c].Value;
                        }
                    }
                }
                return string.Empty;
            }
        }

        // 拆分单元格。
        public void SplitCells()
        {
            var sel = _grid.BodySelection;
            // For each selected cell, any merge anchored at that cell is removed. A merge is split
            // only when the selection covers its top-left cell; a merge that reaches into the
            // selection from outside stays.
            for (int r = sel.TopRow; r <= sel.BottomRow; r++)
            {
                for (int c = sel.LeftCol; c <= sel.RightCol; c++)
                {
                    try
                    {
                        // A failure for one cell is logged, and the loop continues with the next
                        // cell.
                        Foot.Merges.RemoveAll(m => (m.TopRow == r) && (m.LeftColumn == c));
                    }
                    catch (Exception ex)
                    {
                        LogWriter.Log(ex);
                    }
                }
            }
            PopulateMerge();
            Foot.Table.TagFootDirty();
        }

        // 进入编辑表底内容。
        public void EnterEdit()
        {
            // Sets the owner's grid highlight to Always, so its selection stays visible while
            // focus is here. It also switches the main form to foot-editing state and hooks the
            // copy, paste and cut keys; LeaveEdit undoes each step. _grid_Enter calls it only when
            // not already editing, so the key handler is attached once.
            _owner._grid.HighLight = HighLightEnum.Always;
            IsEditing = true;
            Program.MainForm.SwitchStateTo(MainFormView.EditingFoot);
            _grid.PreviewKeyDown += _grid_PreviewKeyDown;
        }

        /// <summary>
        /// Does nothing unless editing. Otherwise it clears the selection with Select(-1, -1),
        /// returns the owner's highlight to focus-only, switches the main form back to table view
        /// and refreshes the owner's toolbar. The finally block resumes NavPanel visibility even if
        /// a step throws.
        /// </summary>
        public void LeaveEdit()
        {
            if (IsEditing)
            {
                // in the LeaveEdit, to prevent from being influenced by the project file sync, we need to suspend the NavPanel visible.
                Program.MainForm.SuspendNavPanelVisible();
                try
                {
                    IsEditing = false;
                    _grid.PreviewKeyDown -= _grid_PreviewKeyDown;
                    _grid.Select(-1, -1);
                    _owner._grid.HighLight = HighLightEnum.WithFocus;
                    Program.MainForm.SwitchStateTo(MainFormView.Table);
                    _owner.PopulateToolbar();
                }
                finally
                {
                    Program.MainForm.ResumeNavPanelVisible();
                }
            }
        }

        // 结束表格输入控件的编辑状态。
        public void FinishEditorInputStatus(bool isCancel)
        {
            // Acts only when a cell editor is open. FinishEditing(true) discards the edit. With
            // isCancel false it first tries to commit, and if the grid rejects the value it
            // discards instead, so the editor always closes. Exceptions are logged, not rethrown.
            try
            {
                if (_grid.Editor != null)
                {
                    // true取消编辑FALSE保存数据
                    if (isCancel)
                    {
                        _grid.FinishEditing(true);
                    }
                    else
                    {
                        if (!_grid.FinishEditing(false))
                        {
                            _grid.FinishEditing(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, "结束表格标题区的编辑输入状态时发生了未预期的异常");
            }
        }

        // 公式编辑器进入编辑状态时。
        public void OnFormulaEditorBeganEditing()
        {
            // Leaves foot editing without calling LeaveEdit, so the selection and highlight stay.
            // It detaches the key handler, repopulates, clears the dashed-frame cell, switches the
            // main form to formula-editing state and hides the information panel.
            if (IsEditing)
            {
                Program.MainForm.SuspendNavPanelVisible();
                try
                {
                    IsEditing = false;
                    _grid.PreviewKeyDown -= _grid_PreviewKeyDown;
                    Populate();
                    _lastMouseUpCell = null;
                    // 在 NavPanel 不可见时设置状态，不需要触发更新 NavPanel。
                    Program.MainForm.SwitchStateTo(MainFormView.EditingFormula);
                    AppCommands.Information.HideInformation();
                }
                finally
                {
                    Program.MainForm.ResumeNavPanelVisible();
                }
            }
        }

        // 编制签名。
        public void MakerSign()
        {
            // 获取根据组织机构名称的设置来设置签名的表述字词串，
            var drec = new DataReferenceEvaluationContext { CurrentTreeNode = _owner.Table.TreeNode, Project = _owner.Table.Project };
            // The configured signature text has its data references replaced for this table's
            // node, then goes to a configured cell. SignatureRow is a 1-based number parsed from
            // text, and the alignment picks column 0, 1 or 2, capped at the last column: with two
            // columns, Right writes to column 1.
            var s = Program.MainForm.CurrentProject.DataReferenceManager.ReplaceString(UserSet.Config.SignatureStyle.SignatureFormat, drec);
            string sr = UserSet.Config.SignatureStyle.SignatureRow;
            SignAlign sa = UserSet.Config.SignatureStyle.SignatureAlign;

            // int.Parse throws on non-numeric text, and the row index throws if it lies past the
            // foot, so the configured row must be a number within the foot.
            var row = Foot.Rows[int.Parse(sr) - 1];

            switch (sa)
            {
                case SignAlign.Left:
                    row.Cells[0].Value = s;
                    break;
                case SignAlign.Middle:
                    row.Cells[Math.Min(1, Foot.Columns.Count - 1)].Value = s;
                    break;
                case SignAlign.Right:
                    row.Cells[Math.Min(2, Foot.Columns.Count - 1)].Value = s;
                    break;
            }

            _owner.Table.TagFootDirty();
            Populate();
        }

        // 复核签名。
        public void CheckerSign()
        {
            // 填表人＋公章，比如填表人：张三
            var drec = new DataReferenceEvaluationContext { CurrentTreeNode = _owner.Table.TreeNode, Project = _owner.Table.Project };
            // Same steps as MakerSign, using the review-signature format, row and alignment
            // settings.
            var s = Program.MainForm.CurrentProject.DataReferenceManager.ReplaceString(UserSet.Config.SignatureStyle.ReviewSignFormat, drec);
            string sr = UserSet.Config.SignatureStyle.ReviewSignRow;
            SignAlign sa = UserSet.Config.SignatureStyle.ReviewSignAlign;

            var row = Foot.Rows[int.Parse(sr) - 1];
            switch (sa)
            {
                case SignAlign.Left:
                    row.Cells[0].Value = s;
                    break;
                case SignAlign.Middle:
                    row.Cells[Math.Min(1, Foot.Columns.Count - 1)].Value = s;
                    break;
                case SignAlign.Right:
                    row.Cells[Math.Min(2, Foot.Columns.Count - 1)].Value = s;
                    break;
            }
            _owner.Table.TagFootDirty();
            Populate();
        }

        // 显示表格底方工具提示框。
        public void ShowCommentTooltip(int row, int col, bool forceShow)
        {
            // 如果指向的位置变了，工具提示框隐藏。
            _ttpComment.LinkClicked -= _ttpComment_LinkClicked;
            // On every call the old tooltip is hidden and its link handler removed, so at most one
            // handler is attached when it is shown again. Unless forceShow is set, nothing more
            // happens while the helper-tooltip option is off.
            _ttpComment.Hide();

            if (!forceShow)
                if (!Program.MainForm.ShowHelperTooltip)
                    return;

            var cell = GetCell(row, col);
            var comment = cell.Comment;
            // The tooltip body is a tree of b, p, a and hr elements. Each section starts with a
            // bold heading and ends with an hr.
            var xBody = new XElement("div");

            bool hasComment = !string.IsNullOrWhiteSpace(comment);
            if (hasComment)
            {
                var drec = new DataReferenceEvaluationContext { CurrentTreeNode = Foot.Table.TreeNode, Project = Foot.Table.Project };
                xBody.Add(new XElement("b", "填表提示"));
                // The comment is split on Environment.NewLine into one red paragraph per line, and
                // each line has its data references replaced for this table's node. A two-line
                // comment gives two paragraphs.
                xBody.Add(comment.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Select(s => new XElement("p", new XAttribute("style", "color:red"), Foot.Table.Project.DataReferenceManager.ReplaceString(s, drec))));
                xBody.Add(new XElement("hr"));
            }

            var linkDic = new Dictionary<string, object>();
            bool hasValidation = false;
            // Validation results are keyed by tree node. In Foots, the second and third tuple
            // items are a 1-based row and column, so grid cell (0, 2) matches Item2 1 and Item3 3.
            if (Program.MainForm.TableValidationResults.TryGetValue(Foot.Table.TreeNode, out TableValidationInfo validationInfo))
            {
                var results = validationInfo.Foots.Where(t => t.Item2 == row + 1 && t.Item3 == col + 1);
                hasValidation = results.Any();
                if (hasValidation)
                {
                    xBody.Add(new XElement("b", "校验公式"));
                    try
                    {
                        var resolver = new FormulaReferenceModelResolver(Foot.Table.Project);
                        // Counts the results rendered so far; it goes into each href so that links
                        // from different results get different names.
                        int i = 0;
                        foreach (var vr in results)
                        {
                            // Each side of the equation is rendered as text with one link per
                            // reference. The href is l or r, then the prefix, the result counter
                            // and the segment's anchor number. linkDic maps each href to the
                            // referenced object, and Dictionary.Add throws on a repeated href,
                            // which the catch below reports.
                            void AppendValidationResult(ValidationResult vf, string anchorPrefix)
                            {
                                xBody.Add(new XElement("p", "公式说明：", vf.Source.Note));
                                var leftP = new XElement("p", "校验等式：");
                                FormulaEvaluator evaluator = new FormulaEvaluator(vf.Source.LeftExpr);
                                Tuple<List<Galtetro.Model.TooltipListener.FormulaTooltipSegment>, string> tooltipSegs = evaluator.GetFormulaTooltipSegments(resolver);
                                foreach (var seg in tooltipSegs.Item1)
                                {
                                    leftP.Add(seg.PreText);
                                    var href = $"l{anchorPrefix}{i}{seg.AnchorNumber}";
                                    leftP.Add(new XElement("a", new XAttribute("href", href), seg.Display));
                                    linkDic.Add(href, seg.Ref);
                                }
                                leftP.Add(tooltipSegs.Item2);
                                leftP.Add(vf.Source.Operator.Display);
                                evaluator = new FormulaEvaluator(vf.Source.RightExpr);
                                tooltipSegs = evaluator.GetFormulaTooltipSegments(resolver);
                                foreach (var seg in tooltipSegs.Item1)
                                {
                                    leftP.Add(seg.PreText);
                                    var href = $"r{anchorPrefix}{i}{seg.AnchorNumber}";
                                    leftP.Add(new XElement("a", new XAttribute("href", href), seg.Display));
                                    linkDic.Add(href, seg.Ref);
                                }
                                leftP.Add(tooltipSegs.Item2);
                                xBody.Add(leftP);
                                string leftStr = null;
                                string rightStr = null;
                                // A 0.0 compared with an empty string, in either order, is shown
                                // as 0 on both sides, so an empty cell against zero reads 0 = 0.
                                // Other values go through ValidationResult.ValueToString.
                                if ((vf.LeftValue.Equals(0.0) && vf.RightValue.Equals(string.Empty)) || (vf.LeftValue.Equals(string.Empty) && vf.RightValue.Equals(0.0)))
                                {
                                    leftStr = "0";
                                    rightStr = "0";
                                }
                                else
                                {
                                    leftStr = ValidationResult.ValueToString(vf.LeftValue);
                                    rightStr = ValidationResult.ValueToString(vf.RightValue);
                                }
                                xBody.Add(new XElement("p", new XAttribute("style", $"color:{(vf.Passed ? "green" : "red")}"), "校验" + (vf.Passed ? "正确" : "错误") + "：", leftStr, vf.Source.Operator.Display, rightStr));
                                xBody.Add(new XElement("hr"));
                                i++;
                            }
                            AppendValidationResult(vr.Item4, "c");
                        }
                    }
                    catch
                    {
                        // Any failure while building the validation part adds a single error
                        // paragraph. Content already added, such as the comment section, is kept.
                        xBody.Add(new XElement("p", new XAttribute("style", "color:red"), "生成校验公式提示时发生错误，请尝试重新校验。"));
                        xBody.Add(new XElement("hr"));
                    }
                }
            }

            if (hasComment || hasValidation)
            {
                // The trailing hr is removed. The first b element is then taken out and used as
                // the title, so the title is the comment heading when a comment exists and the
                // validation heading otherwise; the rest becomes the body.
                xBody.LastNode.Remove();

                var header = xBody.Element("b");
                header.Remove();
                _ttpComment.SetText(header.Value, xBody.ToString(), true);
                _ttpComment.SetTagDic(linkDic);

                // 设置提示框的信息。
                _ttpComment.LinkClicked += _ttpComment_LinkClicked;

                // The tooltip points at the centre of the rectangle GetCellRect returns for the
                // given row and column. Hover calls pass the top-left of the merged range.
                var rect = _grid.GetCellRect(row, col);
                _ttpComment.Show(_grid, new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2));
            }
        }
        /// <summary>
        /// Fits the foot to the main table. The width is the table grid's width capped at the panel
        /// width; the model resizes its columns to it, each grid column takes its model display
        /// width, and the grid is aligned with the table grid's left edge. It uses the main form's
        /// TableEditor rather than _owner.
        /// </summary>
        public void AdjustSize()
        {
            var tableEditor = Program.MainForm.TableEditor;
            var w = tableEditor.GetGridWidth();
            w = Math.Min(w, tableEditor.GetPanelWidth());
            Foot.Resize(w);
            _grid.Width = w;
            for (int i = 0; i < Foot.Columns.Count; i++)
            {
                _grid.Cols[i].Width = Foot.Columns[i].WidthDisplay;
            }

            _grid.Left = tableEditor._grid.Left;
        }

        /// <summary>
        /// Sums the display heights of the grid rows, so it reflects the last Populate rather than
        /// the model directly. It returns 0 when there are no rows.
        /// </summary>
        public int GetHeight()
        {
            int h = 0;
            for (int i = 0; i < _grid.Rows.Count; i++)
            {
                h += _grid.Rows[i].HeightDisplay;
            }
            return h;
        }

        #region DataFormat

        /// <summary>
        /// Replaces each selected cell's format with a new String format, which drops any decimal
        /// length and zero format. Cell values are not converted.
        /// </summary>
        public void SetDataFormatText()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    GetCell(row, col).DataFormat = new DataFormat(DataFormatType.String);
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        /// <summary>
        /// Each selected cell gets a new numeric format with two decimals, and its value is
        /// converted to double by Cell.ChangeDataTypeImpl.
        /// </summary>
        public void SetDataFormatNumeric(DataFormatType dft)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    cell.DataFormat = new DataFormat(dft) { DecimalLength = 2 };
                    cell.Value = Cell.ChangeDataTypeImpl(cell.Value, typeof(double));
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
            // All five types offered in the numeric menu are listed, so every numeric menu choice
            // also sets zeros to display. SetZeroFormat runs its own loop, conversion, Populate
            // and dirty mark.
            switch (dft)
            {
                case DataFormatType.Number:
                case DataFormatType.Dollar数值符号:
                case DataFormatType.Currency数值符号:
                case DataFormatType.Percent换算百分比:
                case DataFormatType.Number_千分符:
                    SetZeroFormat(ZeroFormat.Display);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets a date format and converts each selected value to DateTime. Editing then uses the
        /// shared date box with the format's pattern.
        /// </summary>
        public void SetDataFormatDate(DataFormatType dft)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    cell.DataFormat = new DataFormat(dft);
                    cell.Value = Cell.ChangeDataTypeImpl(cell.Value, typeof(DateTime));
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        /// <summary>
        /// Year-month formats convert values to DateYearMonth. _grid_ValidateEdit turns the date
        /// box's DateTime back into that type.
        /// </summary>
        public void SetDataFormatDateYearMonth(DataFormatType dft)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    cell.DataFormat = new DataFormat(dft);
                    cell.Value = Cell.ChangeDataTypeImpl(cell.Value, typeof(DTO.DateYearMonth));
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }


        /// <summary>
        /// Time formats convert values to TimeSpan. The time box then parses input against the edit
        /// format derived from this format.
        /// </summary>
        public void SetDataFormatTime(DataFormatType dft)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    cell.DataFormat = new DataFormat(dft);
                    cell.Value = Cell.ChangeDataTypeImpl(cell.Value, typeof(TimeSpan));
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        /// <summary>
        /// Values are converted to bool, and the cells are drawn as checkbox or switch images.
        /// DecimalLength is set to 2 as in the numeric formats.
        /// </summary>
        public void SetDataFormatBoolean(DataFormatType dft)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    cell.DataFormat = new DataFormat(dft) { DecimalLength = 2 };
                    cell.Value = Cell.ChangeDataTypeImpl(cell.Value, typeof(bool));
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        /// <summary>
        /// The format is read, its ZeroFormat changed and assigned back to the cell, so the cell's
        /// setter sees the new format. Each value is converted to double whatever the format type.
        /// </summary>
        public void SetZeroFormat(ZeroFormat zf)
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    var df = cell.DataFormat;
                    df.ZeroFormat = zf;
                    cell.DataFormat = df;
                    cell.Value = Cell.ChangeDataTypeImpl(cell.Value, typeof(Double));
                }
            }
            Populate();
            Foot.Table.TagFootDirty();
        }


        /// <summary>
        /// Only numeric formats gain a decimal; other cells are written back unchanged. The grid is
        /// only invalidated, because decimals affect just the drawn text, which
        /// _grid_BodyOwnerDrawCell takes from GetDisplayValue.
        /// </summary>
        public void MorePrecision()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    var df = cell.DataFormat;
                    if (df.IsNumericFormat())
                    {
                        df.DecimalLength += 1;
                    }
                    cell.DataFormat = df;
                }
            }
            _grid.Invalidate();
            Foot.Table.TagFootDirty();
        }


        /// <summary>
        /// Removes one decimal per call from numeric formats only, then invalidates the grid so the
        /// display text is redrawn.
        /// </summary>
        public void LessPrecision()
        {
            var sel = _grid.Selection;
            if (!sel.IsValid) return;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    var df = cell.DataFormat;
                    if (df.IsNumericFormat())
                    {
                        df.DecimalLength -= 1;
                    }
                    cell.DataFormat = df;
                }
            }
            _grid.Invalidate();
            Foot.Table.TagFootDirty();
        }
        #endregion

        // 追加表底行。
        public void AppendRow()
        {
            // Foot.AppendRow can throw InvalidOperationException; its message is shown in a box
            // and the remaining steps are skipped. On success the foot is marked dirty and
            // repopulated, and the owner is re-laid out for the taller foot.
            try
            {
                Foot.AppendRow(true);
                Foot.Table.TagFootDirty();
                Populate();
                _owner.DoLayout();
            }
            catch (InvalidOperationException ex)
            {
                Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, string.Empty, false);
            }
        }

        // 应用当前主题。
        public void SetTheme()
        {
            // Re-themes the list drop-down and takes the border colour from the grid's current
            // normal style, then repaints.
            Theme.SetCurrentObject(ListDropDown.DropDown);
            _penBorder.Color = _grid.Styles.Normal.Border.Color;
            _grid.Invalidate();
        }

        // 设置选中行的行高。
        public void SetRowHeight()
        {
            // Prefills the dialog with the top selected row's height. A cancelled dialog returns
            // null and changes nothing. The int cast truncates, so 20.9 becomes 20, and every
            // selected row receives it.
            int height = Foot.Rows[_grid.Selection.TopRow].Height;
            decimal? value = InputForm.Numeric("设置行高", "请输入行高：", height);
            if (value.HasValue)
            {
                int newHeight = (int)value.Value;
                int topRow = _grid.Selection.TopRow;
                int bottomRow = _grid.Selection.BottomRow;
                for (int row = topRow; row <= bottomRow; row++)
                {
                    Foot.Rows[row].Height = newHeight;
                }
                Populate();
                _owner.DoLayout();
            }
        }

        // 选择指定单元格。
        public void Select(int row, int col)
        {
            // Selecting through this method also updates the formula context, so the formula
            // editor follows the new cell.
            _grid.Select(row, col);
            SetFormulaContext();
        }

        #region Commands

        private void CmdHeight_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdHeight.Text = "设置行高...";
        }

        private void CmdHeight_Click(object sender, ClickEventArgs e)
        {
            SetRowHeight();
        }

        /// <summary>
        /// Structural commands share one pattern: they are hidden unless the licence allows
        /// changing table structure, then shown by a test on the grid state. Inserting a row needs
        /// a body selection whose top row is 0 or more.
        /// </summary>
        private void CmdInsertRow_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            e.Visible = _grid.BodySelection.TopRow >= 0;
        }

        /// <summary>
        /// Inserts at the top selected row, with the same error handling as AppendRow: a refused
        /// insert shows its message and skips the rest.
        /// </summary>
        private void CmdInsertRow_Click(object sender, ClickEventArgs e)
        {
            try
            {
                Foot.InsertRow(_grid.BodySelection.TopRow, true);
                Foot.Table.TagFootDirty();
                Populate();
                _owner.DoLayout();
            }
            catch (InvalidOperationException ex)
            {
                Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, string.Empty, false);
            }
        }

        /// <summary>
        /// Visibility follows a hit test at the current mouse position, and the hit row is stored
        /// in the command's UserData. The click handler removes the selected rows, not that stored
        /// row.
        /// </summary>
        private void CmdRemoveRow_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            cmdRemoveRow.Text = "删除表底行";
            cmdRemoveRow.Image = Properties.ContextResources.ctxDeleteRow;
            var hti = _grid.HitTest();
            if (hti.Row < 0)
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
            (sender as C1Command).UserData = hti.Row;
        }

        /// <summary>
        /// Removes the selected rows as one block: a selection from row 1 to row 3 removes 3 rows
        /// starting at row 1.
        /// </summary>
        private void CmdRemoveRow_Click(object sender, ClickEventArgs e)
        {
            var sel = _grid.BodySelection;
            if (sel.TopRow >= 0)
            {
                Foot.RemoveRow(sel.TopRow, sel.BottomRow - sel.TopRow + 1);
                Foot.Table.TagFootDirty();
                Populate();
                _owner.DoLayout();
            }
        }

        /// <summary>
        /// Hidden when only one column remains, so the menu cannot remove the foot's last column.
        /// </summary>
        private void CmdRemoveColumn_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            e.Visible = Foot.Columns.Count > 1;
        }

        /// <summary>
        /// Removal starts at the grid's current column, not the selection's left edge, and runs to
        /// the selection's right edge. Current column 2 with right column 4 removes 3 columns.
        /// </summary>
        private void CmdRemoveColumn_Click(object sender, ClickEventArgs e)
        {
            var sel = _grid.Selection;
            int currentColIndex = _grid.Col;
            if (currentColIndex >= 0 && currentColIndex < Foot.Columns.Count)
            {
                Foot.RemoveColumn(currentColIndex, sel.RightCol - currentColIndex + 1, _owner.GetPanelWidth(), _owner.Get1stColumnWidth());
                Foot.Table.TagFootDirty();
                _owner.pnlGrid.SuspendDrawing();
                Populate();
                _owner.PopulateColumns();
                _owner.pnlGrid.ResumeDrawing();
            }
        }

        private void CmdInsertColumn_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }

        private void CmdInsertColumn_Click(object sender, ClickEventArgs e)
        {
            // Inserts a new column at the selection's left column, bounded by the panel and
            // first-column widths, then repopulates both foot and owner columns with the panel
            // suspended.
            Foot.InsertColumn(_grid.Selection.LeftCol, _owner.GetPanelWidth(), _owner.Get1stColumnWidth());
            _owner.pnlGrid.SuspendDrawing();
            Populate();
            _owner.PopulateColumns();
            _owner.pnlGrid.ResumeDrawing();
            Foot.Table.TagFootDirty();
        }
        private void CmdAppendColumn_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }
        private void CmdAppendColumn_Click(object sender, ClickEventArgs e)
        {
            // Appending is an insert at index Columns.Count, which places the new column after the
            // last one.
            Foot.InsertColumn(Foot.Columns.Count, _owner.GetPanelWidth(), _owner.Get1stColumnWidth());
            Foot.Table.TagFootDirty();
            _owner.pnlGrid.SuspendDrawing();
            Populate();
            _owner.PopulateColumns();
            _owner.pnlGrid.ResumeDrawing();
        }

        /// <summary>
        /// Gives every model column the same width value, 1, then repopulates.
        /// </summary>
        private void CmdColumnSameWidth_Click(object sender, ClickEventArgs e)
        {
            for (int i = 0; i < Foot.Columns.Count; i++)
            {
                Foot.Columns[i].Width = 1;
            }

            Foot.Table.TagFootDirty();
            Populate();
        }

        /// <summary>
        /// Sets the command's own Visible property rather than e.Visible. It is shown only for a
        /// multi-cell selection when the licence allows structural changes.
        /// </summary>
        private void CmdSplitCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                cmdSplitCells.Visible = false;
                return;
            }
            cmdSplitCells.Visible = !_grid.Selection.IsSingleCell;
        }

        private void CmdSplitCells_Click(object sender, ClickEventArgs e)
        {
            SplitCells();
        }

        private void CmdMergeEveryHorizontalCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            e.Visible = !_grid.Selection.IsSingleCell;
        }

        /// <summary>
        /// Each selected row becomes its own one-row merge across the selected columns. A 3-by-4
        /// selection yields three merges of four cells, each keeping its row's first non-empty
        /// value.
        /// </summary>
        private void CmdMergeEveryHorizontalCells_Click(object sender, ClickEventArgs e)
        {
            var rg = _grid.Selection;
            for (int row = rg.TopRow; row <= rg.BottomRow; row++)
            {
                MergeRowCells(row, rg.LeftCol, rg.RightCol);
            }
            Populate();
            Foot.Table.TagFootDirty();
        }

        private void CmdMergeCells_Click(object sender, ClickEventArgs e)
        {
            MergeCells();
        }

        private void CmdMergeCells_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            e.Visible = !_grid.Selection.IsSingleCell;
        }

        /// <summary>
        /// All nine items are unticked first, then the one matching the current body cell's
        /// alignment is ticked. A value outside the nine falls back to top-left.
        /// </summary>
        private void CmdAlign_Popup(object sender, EventArgs e)
        {
            foreach (C1CommandLink lnk in cmdAlign.CommandLinks)
            {
                lnk.Command.Checked = false;
            }
            var a = GetCell(_grid.BodyRow, _grid.BodyCol).Align;
            (a == CellTextAlign.TopLeft ? cmdAlignTopLeft :
                a == CellTextAlign.TopCenter ? cmdAlignTopCenter :
                a == CellTextAlign.TopRight ? cmdAlignTopRight :
                a == CellTextAlign.MiddleLeft ? cmdAlignMiddleLeft :
                a == CellTextAlign.MiddleCenter ? cmdAlignMiddleCenter :
                a == CellTextAlign.MiddleRight ? cmdAlignMiddleRight :
                a == CellTextAlign.BottomLeft ? cmdAlignBottomLeft :
                a == CellTextAlign.BottomCenter ? cmdAlignBottomCenter :
                a == CellTextAlign.BottomRight ? cmdAlignBottomRight :
                cmdAlignTopLeft).Checked = true;
        }

        private void CmdAlignBottomRight_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.BottomRight);
        }

        private void CmdAlignBottomCenter_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.BottomCenter);
        }

        private void CmdAlignBottomLeft_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.BottomLeft);
        }

        private void CmdAlignMiddleRight_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.MiddleRight);
        }

        private void CmdAlignMiddleCenter_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.MiddleCenter);
        }

        private void CmdAlignMiddleLeft_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.MiddleLeft);
        }

        private void CmdAlignTopRight_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.TopRight);
        }

        private void CmdAlignTopCenter_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.TopCenter);
        }

        private void CmdAlignTopLeft_Click(object sender, ClickEventArgs e)
        {
            SetAlign(CellTextAlign.TopLeft);
        }

        // 删除单元格公式的命令，只是公式文本。
        private void CmdRemoveFormula_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            // Hidden without the structural licence, and also when the mouse is not over a row.
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            var hti = _grid.HitTest();
            if (hti.Row < 0)
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }

        private void CmdRemoveFormula_Click(object sender, ClickEventArgs e)
        {
            RemoveFormula();
        }

        // 设置补充信息的命令。
        private void CmdAuxEdit_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            var hti = _grid.HitTest();
            if (hti.Row < 0)
            {
                e.Visible = false;
                return;
            }
            e.Visible = true;
        }

        private void CmdAuxEdit_Click(object sender, ClickEventArgs e)
        {
            SetComboListDialog();
        }

        // 设置编辑注释的命令。
        private void CmdEditComment_Click(object sender, ClickEventArgs e)
        {
            SetEditCommentDialog();
        }
        #region 表单操作
        // 插入行的命令
        private void CmdAppendRow_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                e.Visible = false;
                return;
            }
            cmdAppendRow.Text = "新增表底行";
            cmdAppendRow.Image = Properties.ContextResources.ctxAppendRow;
            e.Enabled = Foot.CanAddRow;
            e.Visible = true;
        }

        private void CmdAppendRow_Click(object sender, ClickEventArgs e)
        {
            AppendRow();
        }

        private void CmdCheckerSign_Click(object sender, ClickEventArgs e)
        {
            CheckerSign();
        }

        /// <summary>
        /// Shown only when the grid's current row equals the configured review row number and the
        /// current column equals the numeric value of the configured review alignment.
        /// </summary>
        private void CmdCheckerSign_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdCheckerSign.Text = "复核签名";
            if ((_grid.Row == int.Parse(UserSet.Config.SignatureStyle.ReviewSignRow)) && ((int)UserSet.Config.SignatureStyle.ReviewSignAlign == _grid.Col))
            {
                e.Visible = true;
                return;
            }
            e.Visible = false;
        }

        private void CmdMakerSign_Click(object sender, ClickEventArgs e)
        {
            MakerSign();
        }

        /// <summary>
        /// Same test as the review-signature query, using the maker signature's row and alignment
        /// settings.
        /// </summary>
        private void CmdMakerSign_CommandStateQuery(object sender, CommandStateQueryEventArgs e)
        {
            cmdMakerSign.Text = "编制签名";
            if ((_grid.Row == int.Parse(UserSet.Config.SignatureStyle.SignatureRow)) && ((int)UserSet.Config.SignatureStyle.SignatureAlign == _grid.Col))
            {
                e.Visible = true;
                return;
            }
            e.Visible = false;
        }
        #endregion
        private void CmdDataTypeString_Click(object sender, ClickEventArgs e)
        {
            SetDataFormatText();
        }
        #endregion

        // 响应表格底方区域的单击操作。
        private void _grid_MouseClick(object sender, MouseEventArgs e)
        {
            // Ignored while any formula, list, ledger or chart editor is active, during format
            // brushing, with no table loaded, or mid-resize. Otherwise a right click opens the
            // context menu, and only for users with schema permission.
            if (IsEditingFormula()) return;
            if (_owner._isFormatBrushing) return;
            if (_owner.AuxEditor.IsEditing) return;
            if (_owner.LedgerCollectFormulaEditor.IsEditing) return;
            if (_owner.ChartEditor.IsEditingFormula) return;
            if (AuxEditor.IsEditing) return;
            if (_owner.TitleEditor.AuxEditor.IsEditing) return;
            if (_owner.Table == null) return;
            if (_gridResizingManager.IsResizing) return;
            if (e.Button == MouseButtons.Right)
            {
                var hti = _grid.HitTest(e.Location);
                if (_owner.HasSchemaPermission())
                {
                    ctxFoot.ShowContextMenu(_grid, e.Location);
                }
            }
        }

        // 响应表格底方区域的鼠标按下操作。
        private void _grid_MouseDown(object sender, MouseEventArgs e)
        {
            // Records this editor as the last clicked component. Paint_Formula checks this before
            // drawing the dashed frame on the last mouse-up cell.
            _owner.FormulaEditor.LastClickedComponent = this;
            MouseDown_Right(e);
        }

        /// <summary>
        /// In editing mode, a right click on a cell outside the selection selects that cell first,
        /// so the context commands act on it. Inside the selection the range is kept, so commands
        /// apply to the whole range.
        /// </summary>
        private void MouseDown_Right(MouseEventArgs e)
        {
            if (!IsEditing) return;
            if (e.Button == MouseButtons.Right)
            {
                var hti = _grid.HitTest(e.Location);
                if (hti.Type == HitTestTypeEnum.Cell)
                {
                    if (!_grid.Selection.Contains(hti.Row, hti.Column))
                        _grid.Select(hti.Row, hti.Column);
                }
            }
        }

        // 响应表格底方区域的进入操作。
        private void _grid_Enter(object sender, EventArgs e)
        {
            // Same guards as the click handler. When focus arrives and the foot is not yet being
            // edited, the title editor or column-header edit is closed first, so only one area
            // edits at a time, and then EnterEdit runs. NavPanel visibility is suspended around
            // the switch.
            if (IsEditingFormula()) return;
            if (_owner._isFormatBrushing) return;
            if (_owner.AuxEditor.IsEditing) return;
            if (_owner.LedgerCollectFormulaEditor.IsEditing) return;
            if (_owner.ChartEditor.IsEditingFormula) return;
            if (AuxEditor.IsEditing) return;
            if (_owner.TitleEditor.AuxEditor.IsEditing) return;
            if (_owner.Table == null) return;
            if (_gridResizingManager.IsResizing) return;
            if (!IsEditing)
            {
                Program.MainForm.SuspendNavPanelVisible();
                try
                {
                    if (_owner.TitleEditor.IsEditing)
                    {
                        _owner.TitleEditor.LeaveEdit();
                    }
                    else if (_owner._isEditingHeaders)
                    {
                        _owner.EndEditColHeaders();
                    }
                    EnterEdit();
                }
                finally
                {
                    Program.MainForm.ResumeNavPanelVisible();
                }
            }
        }

        // 响应表格底方区域的鼠标放开操作。
        private void _grid_MouseUp(object sender, MouseEventArgs e)
        {
            _grid_MouseUp_Formula(e);
        }

        // 更新表格底方区域的公式上下文。
        private void _grid_SelChange(object sender, EventArgs e)
        {
            // Every selection change retargets the formula editor to the newly selected cell,
            // though only while in editing mode.
            SetFormulaContext();
        }

        // 应用编辑结果。
        private void _grid_AfterEdit(object sender, RowColEventArgs e)
        {
            // Reads the edited value from the grid and turns null into an empty string. It stores
            // the value in the model cell, marks the foot dirty and has the owner recalculate the
            // current table. Keyboard list stepping and paste call it directly after writing the
            // grid.
            object newValue = _grid[e.Row, e.Col] ?? "";
            string newValueString = newValue == null ? String.Empty : newValue.ToString();

            GetCell(e.Row, e.Col).Value = newValue;
            Foot.Table.TagFootDirty();

            _owner.CalcCurrentTable();
        }

        // 默认的单元格绘制不做处理。
        private void _grid_OwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            return;
        }

        // 使用自己的方法绘制前景。
        private void _grid_BodyOwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            // An ArgumentOutOfRangeException anywhere in the body is dropped and other exceptions
            // are logged, so drawing never throws out of this handler.
            try
            {
                // 重绘表格单元格内容时，查看是否为公式编辑器引用单元格，
                // 若为公式编辑器引用单元格，执行取消绘制重新绘制
                if (IsEditingFormula() || AuxEditor.IsEditing)
                {
                    // When the shared formula context targets this foot's table at exactly this
                    // row and column, the cell is drawn at once with content and border. The style
                    // steps below still run for it.
                    var fc = Program.MainForm.FormulaEditor.Context;
                    if (fc.Kind == FormulaContextKind.TitleOrFoot || fc.Kind == FormulaContextKind.TitleOrFootAuxEdit)
                    {
                        if (fc.Table == Foot.Table)
                        {
                            if ((e.Row == fc.TitleOrFootRow) && (e.Col == fc.TitleOrFootCol))
                            {
                                e.DrawCell(DrawCellFlags.Content | DrawCellFlags.Border);
                            }
                        }
                    }
                }

                // The style is set on every draw: word wrap is on, and the data type comes from
                // the cell's format. A bool type is replaced by string so the grid does not handle
                // it as a boolean cell; the images below show the state instead.
                Galtetro.Model.TableTitleCell cell = Foot.GetCell(e.Row, e.Col);
                DataFormat df = cell.DataFormat;
                var style = _grid.GetCellRange(e.Row, e.Col).StyleNew;
                style.WordWrap = true;
                var dataType = df.GetDataType();
                if (dataType == typeof(bool))
                {
                    dataType = typeof(string);
                }
                style.DataType = dataType;
                // Checkbox and switch cells draw an image and no text. Only a value of true shows
                // the checked or on image; false, null or anything else shows unchecked or off.
                if (df.FormatType == DataFormatType.CheckBox)
                {
                    e.Text = string.Empty;
                    e.Image = true.Equals(cell.Value) ? _grid.Glyphs[GlyphEnum.Checked] : _grid.Glyphs[GlyphEnum.Unchecked];
                    style.ImageAlign = Galtetro.UI.Controls.C1FlexGridEx.ToImageAlign(cell.Align);
                }
                else if (df.FormatType == DataFormatType.SwitchButton)
                {
                    e.Text = string.Empty;
                    e.Image = true.Equals(cell.Value) ? Resources.On : Resources.Off;
                    style.ImageAlign = Galtetro.UI.Controls.C1FlexGridEx.ToImageAlign(cell.Align);
                }
                else
                    e.Text = cell.GetDisplayValue();
                // Background precedence, last one wins: the cell's own colour or else the normal
                // style's, then the formula colour when the cell has a formula, then the pass or
                // fail colour when helper tooltips are on and a validation result exists for the
                // cell.
                style.BackColor = cell.BackColor.IsEmpty ? _grid.Styles.Normal.BackColor : cell.BackColor;
                if (!string.IsNullOrEmpty(cell.Formula))
                {
                    style.BackColor = UserSet.Config.TableStyle.FormalaColor;
                }

                // 表格底方根据校验信息着色
                if (Program.MainForm.ShowHelperTooltip)
                {
                    if (Program.MainForm.TableValidationResults.TryGetValue(Foot.Table.TreeNode, out TableValidationInfo validationInfo))
                    {
                        // Validation positions are 1-based, hence the +1 on both grid indexes.
                        var t = validationInfo.Foots.FirstOrDefault(t2 => (t2.Item2 == e.Row + 1) && (t2.Item3 == e.Col + 1));
                        if (t != null)
                            style.BackColor = (t.Item4.Passed ? UserSet.Config.TableStyle.CheckPassColor : UserSet.Config.TableStyle.CheckFailColor);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
        }

        // 决定单元格是否能进入编辑状态。
        private void _grid_BodyBeforeEdit(object sender, RowColEventArgs e)
        {
            // Cancels editing during project sync, and for checkbox or switch cells, which toggle
            // by click or Space instead. Otherwise the model value is loaded into the grid and an
            // editor is chosen: a drop-down when ComboList is set, the date box for DateTime and
            // DateYearMonth, the time box for TimeSpan, or the grid default.
            if (Program.MainForm.IsInSyncingProject) { e.Cancel = true; return; }
            var cell = Foot.GetCell(e.Row, e.Col);
            DataFormat df = cell.DataFormat;
            if (df.FormatType == DataFormatType.CheckBox || df.FormatType == DataFormatType.SwitchButton)
            {
                e.Cancel = true;
                return;
            }
            _grid.BodySetData(e.Row, e.Col, cell.Value);
            C1.Win.C1FlexGrid.CellStyle style = _grid.BodyGetCell(e.Row, e.Col).StyleNew;
            System.Type dt = df.GetDataType();

            if (!string.IsNullOrEmpty(cell.ComboList))
            {
                // Both drop-downs' converters are reset before each edit, so one set for an
                // earlier year-month cell does not carry over. Only year-month cells get the
                // converter back.
                InputListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = null;
                ListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = null;
                var fe = new FormulaEvaluator(cell.ComboList);
                // A ComboList with an input list uses InputListDropDown; any other list uses
                // ListDropDown.
                if (fe.HasInputList())
                {
                    style.Editor = InputListDropDown.DropDown;
                }
                else
                {
                    style.Editor = ListDropDown.DropDown;
                }
                if (dt == typeof(DateYearMonth))
                {
                    InputListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = ConvertDropDownListValueToDateYearMonthValue;
                    ListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = ConvertDropDownListValueToDateYearMonthValue;
                }
            }
            else if (dt == typeof(DateTime) || dt == typeof(DateYearMonth))
            {
                style.Editor = _dateEdit;

                // The shared date box takes this cell's format string on each edit, because the
                // one box serves every date and year-month cell.
                _dateEdit.EditFormat.CustomFormat = df.GetFormatString();
            }
            else if (dt == typeof(TimeSpan))
            {
                style.Editor = _timeEdit;
                // The time editor parses in TimeSpan syntax: the cell's format with its hours as h
                // and the other characters escaped.
                TableEditor.ConvertCellTimeDisplayFormatToTimeEditorFormat(df.GetFormatString(), out _, out string editFormat);
                _timeEdit.EditFormat.CustomFormat = editFormat.Replace('H', 'h');
            }
            else
            {
                style.Editor = null;
            }
        }

        // 单元格表达式值转换为年月对象
        private object ConvertDropDownListValueToDateYearMonthValue(object value)
        {
            // A null or unparsable value gives a default DateYearMonth. Otherwise the text is
            // parsed with DateTime.TryParse under the current culture and the resulting date is
            // wrapped, so '2017-12-31' gives a DateYearMonth built from that date.
            if (value == null) { return new DTO.DateYearMonth(); }
            if (DateTime.TryParse(value.ToString(), out var y))
            {
                return new DTO.DateYearMonth(y);
            }
            return new DTO.DateYearMonth();
        }
        private void _grid_BeforeMouseDown(object sender, BeforeMouseDownEventArgs e)
        {
            // A left click inside the image area of a checkbox or switch cell is handled here: the
            // mouse-down is cancelled and the value flips. Inside the selection, every checkbox or
            // switch cell in it takes the new value; outside, only the clicked cell does. Errors
            // are swallowed.
            if (e.Button == MouseButtons.Left)
            {
                var hit = _grid.HitTest(e.X, e.Y);
                if (hit.Row >= 0)
                {
                    HitTestTypeEnum type = hit.Type;
                    if (type == HitTestTypeEnum.Cell)
                        try
                        {
                            var style = _grid.GetCellStyleDisplay(hit.Row, hit.Column);
                            var rct = _grid.GetCellRect(hit.Row, hit.Column);
                            if (style.GetImageRectangle(rct, _grid.Glyphs[GlyphEnum.Checked]).Contains(e.X, e.Y))
                            {
                                var cell = GetCell(hit.Row, hit.Column);
                                DataFormat df = cell.DataFormat;
                                if (df.FormatType == DataFormatType.CheckBox || df.FormatType == DataFormatType.SwitchButton)
                                {
                                    e.Cancel = true;
                                    // !true.Equals(value) treats anything other than true,
                                    // including null and false, as unchecked, so such a click sets
                                    // true.
                                    object newValue = !true.Equals(cell.Value);
                                    if (_grid.Selection.Contains(hit.Row, hit.Column))
                                        SetSelectionCheckState(newValue);
                                    else
                                    {
                                        cell.Value = newValue;
                                        Foot.Table.TagFootDirty();
                                        _grid.Invalidate();
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                }
            }
        }

        private void _grid_PaintBackground(object sender, PaintEventArgs e)
        {
            // With a hatch-background theme, the grid draws the part of the theme image that lies
            // beneath it. Its screen position is converted to coordinates relative to the main
            // panel, and the image is drawn from that offset to its right and bottom edges, so the
            // grid matches the panel behind it.
            if (Theme.SelectedJalrorioTheme.ThemeFlags.HasFlag(ThemeEnum.HatchBackground))
            {
                var scrP = _grid.Parent.PointToScreen(_grid.Location);
                var relativeToPnlMainP = Program.MainForm.PnlMainRelativePosition(scrP);
                var sourceImage = Theme.CurrentBackgroudImage;
                e.Graphics.DrawImage(sourceImage, 0, 0, new Rectangle(relativeToPnlMainP.X, relativeToPnlMainP.Y, sourceImage.Width - relativeToPnlMainP.X, sourceImage.Height - relativeToPnlMainP.Y), GraphicsUnit.Pixel);
            }
        }

        // 绘制界面。
        private void _grid_Paint(object sender, PaintEventArgs e)
        {
            // Paint errors of type ArgumentOutOfRangeException are ignored, so a paint against a
            // foot that changed size does not throw.
            try
            {
                Paint_Border(e);
                Paint_Formula(e);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        private void Paint_Border(PaintEventArgs e)
        {
            // 绘制表格边界线。
            if (Foot.Rows.Count > 0)
            {
                // Draws the left edge down to the last row's bottom and the top edge across to the
                // last column's right. Nothing is drawn when the foot has no rows.
                e.Graphics.DrawLine(_penBorder, 0, 0, 0, _grid.Rows[Foot.Rows.Count - 1].Bottom);
                e.Graphics.DrawLine(_penBorder, 0, 0, _grid.Cols[Foot.Columns.Count - 1].Right, 0);
            }
        }

        private void Paint_Formula(PaintEventArgs e)
        {
            // 绘制公式编辑器相关的单元格标记。
            e.Graphics.ResetClip();
            // Draws only while a formula, list, ledger or chart editor is active. The current
            // formula cell gets a solid frame when the context is this foot's table. If this foot
            // was last clicked, the last mouse-up cell gets a dashed frame. Every reference
            // pointing at this foot's cells gets a coloured frame with a faint fill.
            if (IsEditingFormula() || AuxEditor.IsEditing ||
                _owner.AuxEditor.IsEditing ||
                _owner.TitleEditor.AuxEditor.IsEditing ||
                _owner.LedgerCollectFormulaEditor.IsEditing
                || _owner.ChartEditor.IsEditingFormula
                )
            {
                var fc = Program.MainForm.FormulaEditor.Context;
                if (fc.Kind == FormulaContextKind.TitleOrFoot || fc.Kind == FormulaContextKind.TitleOrFootAuxEdit)
                {
                    if (fc.Table == Foot.Table)
                    {
                        TableEditor._penFormulaCell.Color = Theme.SelectedJalrorioTheme.ThemeContext.DarkColor;
                        var tmpRect = _grid.GetCellRect(fc.TitleOrFootRow, fc.TitleOrFootCol);
                        // Frames shift one pixel up and left to sit on the grid lines. A cell on
                        // the first row or column would then start at -1, so the frame is clipped
                        // to start at 0 and loses that pixel of size.
                        tmpRect.Offset(-1, -1);
                        if (tmpRect.Left < 0)
                        {
                            tmpRect = new Rectangle(0, tmpRect.Y, tmpRect.Width + tmpRect.Left, tmpRect.Height);
                        }
                        if (tmpRect.Top < 0)
                        {
                            tmpRect = new Rectangle(tmpRect.Left, 0, tmpRect.Width, tmpRect.Height + tmpRect.Top);
                        }
                        e.Graphics.DrawRectangle(TableEditor._penFormulaCell, tmpRect);
                    }
                }

                if (_owner.FormulaEditor.LastClickedComponent is TableFootEditor)
                {
                    if (_lastMouseUpCell != null)
                    {
                        var tmpRect = _grid.GetCellRect(_lastMouseUpCell.Value.TopRow, _lastMouseUpCell.Value.LeftCol);
                        tmpRect.Offset(-1, -1);
                        tmpRect.Inflate(-1, -1);
                        // The dash uses the theme's dark colour while the left button is held, and
                        // otherwise the colour the formula editor will give the next reference.
                        TableEditor._penAnimateDash.Color = Control.MouseButtons == MouseButtons.Left ? Theme.SelectedJalrorioTheme.ThemeContext.DarkColor : _owner.FormulaEditor.NextColor;
                        e.Graphics.DrawRectangle(TableEditor._penAnimateDash, tmpRect);
                    }
                }

                if (_owner.FormulaEditor.RefIntervals != null)
                {
                    foreach (var r in _owner.FormulaEditor.RefIntervals)
                    {
                        if (r.Kind == FormulaDisplayRefKind.TableTitleFootCells)
                        {
                            if (r.Table == Foot.Table)
                            {
                                TableEditor._penFormulaRefRect.Color = r.Color;
                                // Reference rows and columns are 1-based, hence the -1:
                                // Foot(table,1,1) frames grid cell (0,0).
                                var tmpRect = _grid.GetCellRect(r.TitleOrFootRow - 1, r.TitleOrFootCol - 1);
                                tmpRect.Offset(-1, -1);
                                if (tmpRect.Top < 0)
                                {
                                    tmpRect = new Rectangle(tmpRect.Left, 0, tmpRect.Width, tmpRect.Height + tmpRect.Top);
                                }
                                e.Graphics.DrawRectangle(TableEditor._penFormulaRefRect, tmpRect);
                                // The fill reuses the frame colour at alpha 20 of 255, so the cell
                                // stays readable under it.
                                TableEditor._brushFormulaRefRect.Color = Color.FromArgb(20, TableEditor._penFormulaRefRect.Color);
                                e.Graphics.FillRectangle(TableEditor._brushFormulaRefRect, tmpRect);
                            }
                        }
                    }
                }
            }
        }

        // 表格控件的单元格获取鼠标焦点，会调用此函数。
        private void _grid_MouseEnterCell(object sender, RowColEventArgs e)
        {
            // Comment tooltips appear on hover only outside editing and formula editing. They
            // always read the top-left cell of the merged range under the mouse.
            if (IsEditingFormula())
            {
                return;
            }

            if (IsEditing)
            {
                return;
            }
            var rg = _grid.GetMergedRange(e.Row, e.Col);
            if (rg.IsValid)
            {
                ShowCommentTooltip(rg.TopRow, rg.LeftCol, false);
            }
        }

        // 表格控件的单元格失去鼠标焦点，会调用此函数。
        private void _grid_MouseLeaveCell(object sender, RowColEventArgs e)
        {
            _ttpComment.Hide();
        }

        // 响应表格底方区域的键盘按下操作。
        private void _grid_KeyDown(object sender, KeyEventArgs e)
        {
            //非输入框按键
            if (e.KeyCode == Keys.Delete)
            {
                // Delete clears the value of every selected cell that has no formula; formula
                // cells keep their values. The foot is then marked dirty and repopulated, without
                // recalculating the table.
                var rg = _grid.Selection;
                if (rg.IsValid)
                {
                    for (int i = rg.TopRow; i <= rg.BottomRow; i++)
                    {
                        for (int j = rg.LeftCol; j <= rg.RightCol; j++)
                        {
                            var cell = GetCell(i, j);
                            if (string.IsNullOrEmpty(cell.Formula))
                            {
                                cell.Value = (object)string.Empty;
                            }
                        }
                    }
                    Foot.Table.TagFootDirty();
                    Populate();
                }
            }
            else if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Down)
            {
                // Steps to the next item of a value-set list: the display value is looked up and
                // the following item is written through the grid and _grid_AfterEdit. A value not
                // in the list jumps to the first item, and the last item stays. For A, B, C: B
                // becomes C, X becomes A, and C is unchanged.
                if (_grid.IsIndexOutOfRange(_grid.Row, _grid.Col))
                    return;
                var cell = GetCell(_grid.Row, _grid.Col);
                if (!string.IsNullOrWhiteSpace(cell.ComboList))
                {
                    var op = _owner.GetList(cell.ComboList);
                    if (op is ValueSetOperand vs)
                    {
                        e.Handled = true;
                        var list = vs.Set.Select(tup => tup.Item2.ToString()).ToList();
                        int index = list.IndexOf(cell.GetDisplayValue());
                        if (index < list.Count - 1)
                        {
                            if (index > -1)
                            {
                                _grid[_grid.Row, _grid.Col] = list[index + 1];
                                _grid_AfterEdit(_grid, new RowColEventArgs(_grid.Row, _grid.Col));
                            }
                            else
                            {
                                if (list.Count > 0)
                                {
                                    _grid[_grid.Row, _grid.Col] = list[0];
                                    _grid_AfterEdit(_grid, new RowColEventArgs(_grid.Row, _grid.Col));
                                }
                            }
                        }
                    }
                }
            }
            else if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Up)
            {
                // Steps back one item. At the first item, or with a value not in the list, nothing
                // changes.
                if (_grid.IsIndexOutOfRange(_grid.Row, _grid.Col))
                    return;
                var cell = GetCell(_grid.Row, _grid.Col);
                if (!string.IsNullOrWhiteSpace(cell.ComboList))
                {
                    var op = _owner.GetList(cell.ComboList);
                    if (op is ValueSetOperand vs)
                    {
                        e.Handled = true;
                        var list = vs.Set.Select(tup => tup.Item2.ToString()).ToList();
                        int index = list.IndexOf(cell.GetDisplayValue());
                        if (index > 0)
                        {
                            _grid[_grid.Row, _grid.Col] = list[index - 1];
                            _grid_AfterEdit(_grid, new RowColEventArgs(_grid.Row, _grid.Col));
                        }
                    }
                }
            }
            else if (e.KeyCode == Keys.Space)
            {
                // The new value is the opposite of the current cell's truth value. It is applied
                // only to checkbox or switch cells in the selection, and the foot is marked dirty
                // even if none were changed.
                if (_grid.IsIndexOutOfRange(_grid.Row, _grid.Col))
                    return;
                var cell = GetCell(_grid.Row, _grid.Col);
                object newValue = !true.Equals(cell.Value);
                SetSelectionCheckState(newValue);
            }
        }

        // 响应表格底方区域的编辑前操作。
        private void _grid_BeforeEdit(object sender, RowColEventArgs e)
        {
            // Skipped while the owner edits column headers. A cell with a formula cannot be
            // edited. Unless a formula is being edited, the toolbar's font family, size, bold and
            // italic controls are synced to the cell; an ArgumentException from an unknown family
            // is ignored.
            if (_owner._isEditingHeaders) return;
            var cell = GetCell(e.Row, e.Col);
            // 不是公式区才可编辑
            if (!string.IsNullOrEmpty(cell.Formula))
            {
                e.Cancel = true;
            }
            if (IsEditingFormula()) return;

            // 判断：解决无法重命名工程页名称问题
            try
            {
                AppCommands.TableFont.FontSelector.SelectFontFamily(cell.FontFamily);
            }
            catch (ArgumentException) { }

            AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(cell.FontSize);
            AppCommands.Bold.IsPressed = cell.Bold;
            AppCommands.Italic.IsPressed = cell.Italic;
        }

        // 响应表格底方区域的开始编辑操作。
        private void _grid_StartEdit(object sender, RowColEventArgs e)
        {
            // Finishes configuring the drop-down chosen in _grid_BodyBeforeEdit. The owner
            // resolves the ComboList to an operand, and for ListDropDown the view follows the
            // operand type and the cell's multi-select flag, with checked views for multi-select.
            // Only the simple-check and table-check views receive the current value as their
            // starting choice.
            var cell = GetCell(e.Row, e.Col);
            if (!string.IsNullOrWhiteSpace(cell.ComboList))
            {
                var op = _owner.GetList(cell.ComboList);
                if (_grid.Editor == ListDropDown.DropDown)
                {
                    // The list font follows the cell's family and size, but not its bold or italic
                    // flags.
                    ListDropDown.DropDown.Font = new Font(cell.FontFamily, cell.FontSize);
                    if (op is TreeListOperand tl)
                    {
                        if (cell.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TreeCheckList;
                            ListDropDown.TreeCheckedList.Op = tl;
                            ListDropDown.TreeCheckedList.Populate();
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TreeList;
                            ListDropDown.TreeList.Op = tl;
                            ListDropDown.TreeList.Populate();
                        }
                    }
                    else if (op is ValueSetOperand vs)
                    {
                        if (cell.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.SimpleCheckList;
                            ListDropDown.SimpleCheckedList.Op = vs;
                            ListDropDown.SimpleCheckedList.Populate();
                            ListDropDown.SimpleCheckedList.SetInitValue(cell.GetDisplayValue());
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.SimpleList;
                            ListDropDown.SimpleList.Op = vs;
                            ListDropDown.SimpleList.Populate();
                        }
                    }
                    else if (op is TableListOperand tbl)
                    {
                        if (cell.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TableCheckList;
                            ListDropDown.TableCheckedList.Op = tbl;
                            ListDropDown.TableCheckedList.Populate();
                            ListDropDown.TableCheckedList.SetInitValue(cell.GetDisplayValue());
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TableList;
                            ListDropDown.TableList.Op = tbl;
                            ListDropDown.TableList.Populate();
                        }
                    }
                    else if (op is MultiListOperand ml)
                    {
                        if (cell.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.MultiCheckList;
                            ListDropDown.MultiCheckedList.Op = ml;
                            ListDropDown.MultiCheckedList.Populate();
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.MultiList;
                            ListDropDown.MultiList.Op = ml;
                            ListDropDown.MultiList.Populate();
                        }
                    }
                }
                else if (_grid.Editor == InputListDropDown.DropDown)
                {
                    // The input list works on strings. Date, year-month and time cells start from
                    // their display text. The textbox is enabled by the format's IgnoreComboList
                    // flag. An input-list operand fills the list, and the empty value set shows
                    // the error view.
                    InputListDropDown.DropDown.EditorDataType = typeof(string);
                    InputListDropDown.DropDown.EditorInitValue = null;
                    var dataType = cell.DataFormat.GetDataType();
                    if (dataType == typeof(DateTime) || dataType == typeof(DateYearMonth) || dataType == typeof(TimeSpan))
                    {
                        InputListDropDown.DropDown.EditorInitValue = cell.GetDisplayValue();
                    }
                    InputListDropDown.Clear();
                    InputListDropDown.CanInputTextbox = cell.DataFormat.IgnoreComboList;
                    if (op is InputListOperand il)
                    {
                        InputListDropDown.Op = il;
                        InputListDropDown.Populate();
                        InputListDropDown.SetInitValue(cell.GetDisplayValue());
                    }
                    else if (op == ValueSetOperand.Empty)
                    {
                        InputListDropDown.PopulateError();
                    }
                }
            }
        }

        // 响应表格底方区域的编辑校验操作。
        private void _grid_ValidateEdit(object sender, ValidateEditEventArgs e)
        {
            // Converts the shared editors' raw values before the grid stores them. A DateTime from
            // the date box becomes a DateYearMonth formatted with the cell's format string. A
            // DateTime from the time box becomes a TimeSpan of its hours, minutes and seconds,
            // assigned while DataType is object and then restored to TimeSpan.
            var cell = GetCell(e.Row, e.Col);
            if (cell.DataFormat.GetDataType() == typeof(DateYearMonth))
            {
                if (_dateEdit.Value is DateTime d)
                {
                    _dateEdit.DataType = typeof(DateYearMonth);
                    _dateEdit.Value = new DTO.DateYearMonth(d) { ToStringFormat = cell.DataFormat.GetFormatString() };
                }
            }
            else if (cell.DataFormat.GetDataType() == typeof(TimeSpan))
            {
                if (_timeEdit.Value is DateTime d)
                {
                    _timeEdit.DataType = typeof(object);
                    _timeEdit.Value = new TimeSpan(d.Hour, d.Minute, d.Second);
                    _timeEdit.DataType = typeof(TimeSpan);
                }
            }
            // For ListDropDown cells that allow only list values, a value failing
            // ListDropDown.Validate cancels the edit and keeps the old value. Input-list cells
            // return early, which also skips setting SkipTextChanged.
            if (!string.IsNullOrWhiteSpace(cell.ComboList))
            {
                if (_grid.Editor == InputListDropDown.DropDown) { return; }
                if (_grid.Editor == ListDropDown.DropDown)
                {
                    // 判断可否输入非列表值
                    if (!cell.IgnoreComboList)
                    {
                        if (!ListDropDown.Validate())
                        {
                            _grid.FinishEditing(true);
                        }
                    }
                }
            }
            ListDropDown.SkipTextChanged = true;
        }

        private void ValidationEditor_FinishedEditing(object sender, EventArgs e)
        {
            // Reverses ValidationEditor_BeganEditing: the reference-inserting handler is removed
            // and the hover and click handlers are restored. The two calls must alternate, because
            // a C# event handler subscribed twice runs twice.
            _grid.MouseUp -= _grid_MouseUp_Validation;
            _grid.MouseEnterCell += _grid_MouseEnterCell;
            _grid.MouseClick += _grid_MouseClick;
        }

        private void ValidationEditor_BeganEditing(object sender, EventArgs e)
        {
            // Removes hover tooltips and the context menu while the validation editor is open, and
            // routes mouse-ups to reference insertion.
            _grid.MouseEnterCell -= _grid_MouseEnterCell;
            _grid.MouseClick -= _grid_MouseClick;
            _grid.MouseUp += _grid_MouseUp_Validation;
        }

        private void _grid_MouseUp_Validation(object sender, MouseEventArgs e)
        {
            // Inserts a reference to the top-left of the merged range as Foot({canonical
            // name},row,col) with 1-based numbers, replacing any reference at the cursor. Clicking
            // cell (2,0) of table T gives Foot({T},3,1).
            var hti = _grid.HitTest(e.Location);
            var rg = _grid.GetMergedRange(hti.Row, hti.Column);
            if (rg.IsValid)
            {
                var s = $"Foot({{{Foot.Table.GetCanonicalName()}}},{rg.TopRow + 1},{rg.LeftCol + 1})";
                _owner.ValidationEditor.RemoveRefAtPos();
                _owner.ValidationEditor.InsertRefTextAndFocus(s);
            }
        }

        // 表格底方区域的 MouseUp 处理（处理公式编辑器引用单元格的插入操作）。
        private void _grid_MouseUp_Formula(MouseEventArgs e)
        {
            // Runs on every mouse-up. A hit on a cell records its merged range for Paint_Formula
            // and builds the Foot reference, which goes to the first active editor in this order:
            // formula, owner list, this foot's list, title list, ledger collect, chart. With none
            // active, only the frame position is recorded.
            var hti = _grid.HitTest(e.Location);
            if (hti.Row >= 0 && hti.Column >= 0)
            {
                var rg = _grid.GetMergedRange(hti.Row, hti.Column);
                if (rg.IsValid)
                {
                    _lastMouseUpCell = rg;
                    var s = $"Foot({{{Foot.Table.GetCanonicalName()}}},{rg.TopRow + 1},{rg.LeftCol + 1})";

                    if (IsEditingFormula())
                    {
                        _owner.FormulaEditor.RemoveRefAtPos();
                        _owner.FormulaEditor.InsertRefText(s);
                    }
                    else if (_owner.AuxEditor.IsEditing)
                    {
                        _owner.AuxEditor.RemoveRefAtPos();
                        _owner.AuxEditor.InsertRefTextAndFocus(s);
                    }
                    else if (AuxEditor.IsEditing)
                    {
                        AuxEditor.RemoveRefAtPos();
                        AuxEditor.InsertRefTextAndFocus(s);
                    }
                    else if (_owner.TitleEditor.AuxEditor.IsEditing)
                    {
                        _owner.TitleEditor.AuxEditor.RemoveRefAtPos();
                        _owner.TitleEditor.AuxEditor.InsertRefTextAndFocus(s);
                    }
                    else if (_owner.LedgerCollectFormulaEditor.IsEditing)
                    {
                        _owner.LedgerCollectFormulaEditor.RemoveRefAtPos();
                        _owner.LedgerCollectFormulaEditor.InsertRefTextAndFocus(s);
                    }
                    else if (_owner.ChartEditor.IsEditingFormula)
                    {
                        _owner.ChartEditor.FormulaEditing_ReplaceRefAtPos(s);
                    }
                }
            }
        }

        // 键盘命令
        private void _grid_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Attached only while editing, by EnterEdit, and removed by LeaveEdit. It returns
            // early unless the foot, the grid and the selection all have content, then handles
            // Ctrl+C, Ctrl+V and Ctrl+X.
            if (Foot == null || Foot.Columns == null || Foot.Rows == null || Foot.Columns.Count == 0 || Foot.Columns.Count == 0) return;
            if (_grid.Rows.Count == 0 || _grid.Cols.Count == 0) return;
            if (!_grid.Selection.IsValid) return;
            switch (e.KeyData)
            {
                case Keys.Control | Keys.C:
                    // Copies the selection using the grid's own clipboard support.
                    _grid.Copy();
                    break;
                case Keys.Control | Keys.V:
                    try
                    {
                        // Pasting writes to the grid only and raises no AfterEdit, so the grid is
                        // loaded with the foot values first and the edit handler is called for
                        // every cell the paste changes; Populate then redraws it from the model.
                        for (int r = 0; r < _grid.Rows.Count; r++)
                            for (int c = 0; c < _grid.Cols.Count; c++)
                                _grid.SetData(r, c, GetCell(r, c).Value, false);
                        _grid.Paste();
                        for (int r = 0; r < _grid.Rows.Count; r++)
                            for (int c = 0; c < _grid.Cols.Count; c++)
                                if (!Equals(_grid[r, c], GetCell(r, c).Value))
                                    _grid_AfterEdit(_grid, new RowColEventArgs(r, c));
                    }
                    catch (Exception ex)
                    {
                        LogWriter.Log(ex, "向表底区粘贴数据时发生了未预期的异常");
                    }
                    // Runs after a paste even if the paste threw, so the grid is redrawn from the
                    // model either way.
                    Populate();
                    break;
                case Keys.Control | Keys.X:
                    Cut();
                    break;
            }
        }

        private void Cut()
        {
            try
            {
                // The grid's cut puts the selection on the clipboard. Every selected model cell is
                // then emptied, formula cells included, and the table is recalculated. changed is
                // true whenever the selection contains a cell. Errors are logged and shown.
                _grid.Cut();
                bool changed = false;
                var sel = _grid.BodySelection;
                for (int r = sel.TopRow; r <= sel.BottomRow; r++)
                    for (int c = sel.LeftCol; c <= sel.RightCol; c++)
                    {
                        GetCell(r, c).Value = string.Empty;
                        changed = true;
                    }
                if (changed)
                {
                    Foot.Table.TagFootDirty();
                    Populate();
                    _owner.CalcCurrentTable();
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, "表格的表底区进行剪切时发生了未预期的异常");
                Galtetro.UI.Controls.MessageBox.Show(MessageBoxIcon.None, ex.Message, MessageBoxButtons.OK, string.Empty, false);
            }
        }
        private async void _ttpComment_LinkClicked(object sender, object e)
        {
            // e is the object stored for the clicked href in the tooltip's tag dictionary. A
            // column selects its table node and then the column; a cell selects its table and then
            // the cell; a tree node is selected directly. Consolidation attributes open or switch
            // to the source project asynchronously and select the table with a matching Id, or
            // show a message if none exists.
            if (e is Galtetro.Model.Column col)
            {
                Program.MainForm.ProjectHierarchy.FindAndSelectNode(col.Table.TreeNode);
                _owner.SelectColumn(col.Index);
            }
            else if (e is Galtetro.Model.Cell cell)
            {
                Program.MainForm.ProjectHierarchy.FindAndSelectNode(cell.Column.Table.TreeNode);
                _owner.Select(cell.Row.Index, cell.Column.Index);
            }
            else if (e is TreeNodeBase node)
            {
                Program.MainForm.ProjectHierarchy.FindAndSelectNode(node);
            }
            else if (e is ConsolidateAttributes attr)
            {
                var dataSourceProject = await Program.MainForm.OpenOrSwitchToProject(attr.ProjectId);
                if (dataSourceProject != null)
                {
                    var srcTable = dataSourceProject.GetAllTableNodes().FirstOrDefault(t => t.Id == attr.TableId);
                    if (srcTable == null)
                    {
                        System.Windows.Forms.MessageBox.Show("数据源表格不存在");
                    }
                    else
                    {
                        Program.MainForm.ProjectHierarchy.FindAndSelectNode(srcTable);
                    }
                }
            }
        }

        /// <summary>
        /// Grows or shrinks the table by value pixels, with a total of at least 1. The foot fits
        /// the total capped at the panel width, while the owner's columns take the uncapped total.
        /// With grid 800, value 50 and panel 820, the foot gets 820 and the table columns 850.
        /// </summary>
        protected void IncreaseWidth(int value)
        {
            var tableEditor = Program.MainForm.TableEditor;
            var oldW = tableEditor.GetGridWidth();
            var newW = Math.Max(oldW + value, 1);
            var w = Math.Min(newW, tableEditor.GetPanelWidth());
            Foot.Resize(w);
            _grid.Width = w;
            for (int i = 0; i < Foot.Columns.Count; i++)
            {
                _grid.Cols[i].Width = Foot.Columns[i].WidthDisplay;
            }

            _grid.Left = tableEditor._grid.Left;
            _owner.Table.Columns.Resize(newW);
            _owner.PopulateColumns();
        }

        // 调整列宽的事件方法。
        private void _gridResizingManager_ResizeColumn(object sender, ResizeEventArgs e)
        {
            // Marks dirty, then handles three cases. With Shift held, the dragged column alone
            // changes: if the table already fills the panel, the model column is resized and the
            // table widened by the change; otherwise the model resizes within the panel and
            // AdjustSize refits. Without Shift, the last column resizes the whole table and any
            // other column trades width with its right neighbour.
            Foot.Table.TagFootDirty();
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                _owner.pnlGrid.SuspendDrawing();
                try
                {
                    var tableEditor = Program.MainForm.TableEditor;
                    if (tableEditor.GetGridWidth() >= tableEditor.GetPanelWidth())
                    {
                        // delta is the requested width minus the current display width: dragging a
                        // 100-pixel column to 130 gives 30.
                        var delta = e.HeightWidth - _grid.Cols[e.RowCol].WidthDisplay;
                        Foot.ResizeColumn(e.RowCol, 1, e.HeightWidth, _owner.GetPanelWidth(), _owner.Get1stColumnWidth());
                        IncreaseWidth(delta);
                    }
                    else
                    {
                        if (Foot.ResizeColumn(e.RowCol, 1, e.HeightWidth, _owner.GetPanelWidth(), _owner.Get1stColumnWidth()))
                        {
                            _owner.PopulateColumns();
                        }
                        AdjustSize();
                    }
                }
                finally
                {
                    _owner.pnlGrid.ResumeDrawing();
                }
            }
            else
            {
                if (e.RowCol == _grid.Cols.Count - 1)
                {
                    var delta = e.HeightWidth - _grid.Cols[e.RowCol].WidthDisplay;
                    _owner.pnlGrid.SuspendDrawing();
                    try
                    {
                        IncreaseWidth(delta);
                    }
                    finally
                    {
                        _owner.pnlGrid.ResumeDrawing();
                    }
                }
                else
                {
                    _owner.pnlGrid.SuspendDrawing();
                    try
                    {
                        // The pair's total stays fixed. The dragged column is held between its
                        // minimum (2 for the first column, 1 elsewhere) and the total minus 1, and
                        // the neighbour gets the rest. Widths 100 and 60 dragged to 170 end as 159
                        // and 1.
                        var curW = _grid.Cols[e.RowCol].WidthDisplay;
                        var nextW = _grid.Cols[e.RowCol + 1].WidthDisplay;
                        var delta = e.HeightWidth - _grid.Cols[e.RowCol].WidthDisplay;
                        var newOneW = _grid.Cols[e.RowCol].WidthDisplay + delta;
                        var minW = e.RowCol == 0 ? 2 : 1;
                        newOneW = Math.Max(minW, newOneW);
                        newOneW = Math.Min(curW + nextW - 1, newOneW);
                        var newNextW = curW + nextW - newOneW;
                        // Grid columns and model columns, both Width and WidthDisplay, receive the
                        // same values, so grid and model agree after the drag.
                        _grid.Cols[e.RowCol].Width = newOneW;
                        _grid.Cols[e.RowCol + 1].Width = newNextW;
                        Foot.Columns[e.RowCol].Width = newOneW;
                        Foot.Columns[e.RowCol].WidthDisplay = newOneW;
                        Foot.Columns[e.RowCol + 1].Width = newNextW;
                        Foot.Columns[e.RowCol + 1].WidthDisplay = newNextW;
                    }
                    finally
                    {
                        _owner.pnlGrid.ResumeDrawing();
                    }
                }
            }
        }

        // 调整行高的事件方法。
        private void _gridResizingManager_ResizeRow(object sender, ResizeEventArgs e)
        {
            // The dragged height goes straight to the model row. The foot is then repopulated and
            // the owner re-laid out for the new height.
            Foot.Rows[e.RowCol].Height = e.HeightWidth;
            Foot.Table.TagFootDirty();
            Populate();
            _owner.DoLayout();
        }

        // 解析时间格式。
        private static void _timeEdit_Parsing(object sender, ParseEventArgs e)
        {
            // Reads the static _timeEdit's CustomFormat, which is set per cell in
            // _grid_BodyBeforeEdit, with a null provider, so the current culture applies. Success
            // hands back the TimeSpan; failure only sets Succeeded to false, and no message
            // appears because the static constructor turned them off.
            if (TimeSpan.TryParseExact(e.Text, _timeEdit.EditFormat.CustomFormat, null, out TimeSpan result))
            {
                e.Succeeded = true;
                e.Value = result;
            }
            else
            {
                e.Succeeded = false;
            }
        }

        // 填充单元格内容。
        private void PopulateCell(int row, int col, Galtetro.Model.TableTitleCell cell)
        {
            // Builds the cell style from the model: a font combining bold, italic, strikeout and
            // underline flags, the fore colour only when one is set, the text alignment, a left
            // margin from the indent, and word wrap.
            var style = _grid.GetCellRange(row, col).StyleNew;

            var fs = FontStyle.Regular;
            if (cell.Bold) fs |= FontStyle.Bold;
            if (cell.Italic) fs |= FontStyle.Italic;
            if (cell.Strikeout) fs |= FontStyle.Strikeout;
            if (cell.Underline) fs |= FontStyle.Underline;
            style.Font = new Font(cell.FontFamily, cell.FontSize, fs);
            if (!cell.ForeColor.IsEmpty) style.ForeColor = cell.ForeColor;
            style.TextAlign = Galtetro.UI.Controls.C1FlexGridEx.ToTextAlign(cell.Align);
            style.Margins = new System.Drawing.Printing.Margins(cell.Margin, 0, 0, 0);
            style.WordWrap = true;
        }

        // 删除单元格公式。
        private void RemoveFormula()
        {
            // Each selected cell's formula becomes an empty string while its value stays, so the
            // cell becomes a plain value cell and loses the formula background on the next draw.
            // SetFormulaContext then refreshes the formula editor.
            var rg = _grid.Selection;
            if (rg.IsValid)
            {
                for (int row = rg.TopRow; row <= rg.BottomRow; row++)
                {
                    for (int col = rg.LeftCol; col <= rg.RightCol; col++)
                    {
                        var cell = GetCell(row, col);
                        cell.Formula = string.Empty;
                    }
                }
                Populate();

                Foot.Table.TagFootDirty();

                SetFormulaContext();
            }
        }

        private Galtetro.Model.TableTitleCell GetCell(int row, int col)
        {
            // Grid and model share indexes, so a grid position maps straight to its model cell.
            // Merged areas are not resolved here; callers pass the top-left cell themselves when
            // they need it.
            return Foot.GetCell(row, col);
        }

        #region 设置数据格式相关方法

        /// <summary>
        /// Creates a submenu with one command per tuple, whose click passes the tuple's format to
        /// action; it then attaches the submenu to cmdDataType and returns it. Since C# 5 the
        /// foreach variable is scoped per iteration, so each lambda keeps its own tuple.
        /// </summary>
        private C1CommandMenu AddCommandMenu(string text, Action<DataFormatType> action,
          params Tuple<string, DataFormatType>[] commands)
        {
            var menu = new C1CommandMenu { Text = text };
            foreach (var tup in commands)
            {
                var cmd = new C1Command { Text = tup.Item1 };
                cmd.Click += new ClickEventHandler((object s, ClickEventArgs e1) => { action(tup.Item2); });
                menu.CommandLinks.Add(new C1CommandLink(cmd));
            }
            cmdDataType.CommandLinks.Add(new C1CommandLink(menu));
            return menu;
        }

        /// <summary>
        /// Adds more items to an existing submenu without attaching it again. Only the first new
        /// item gets a delimiter, which sets the group apart.
        /// </summary>
        private void AppendCommandMenu(C1CommandMenu menu, Action<DataFormatType> action,
        params Tuple<string, DataFormatType>[] commands)
        {
            bool first = true;
            foreach (var tup in commands)
            {
                var cmd = new C1Command { Text = tup.Item1 };
                cmd.Click += new ClickEventHandler((object s, ClickEventArgs e1) => { action(tup.Item2); });
                menu.CommandLinks.Add(new C1CommandLink(cmd) { Delimiter = first });
                first = false;
            }
        }
        #endregion

        #region 有关编辑公式的部分

        // 指示是否正在编辑公式。
        private bool IsEditingFormula()
        {
            // Reads the main form's formula editor state. Many handlers here return early or
            // change behaviour when it is true.
            return Program.MainForm.FormulaEditor.IsEditing;
        }

        // 设置公式编辑器可能的编辑对象。
        private void SetFormulaContext()
        {
            // Acts only in editing mode. The target is the top-left of the merged range at the
            // selection's top-left; with no valid range, the formula view is disabled. When no
            // formula is being edited, the shared context points at that cell, row and column, and
            // the editor is refilled and enabled only with schema permission.
            if (!IsEditing) return;
            var rg = _grid.GetMergedRange(_grid.Selection.TopRow, _grid.Selection.LeftCol);
            if (!rg.IsValid)
            {
                _owner.FormulaEditor.View.Enabled = false;  // 防止点击区域报错
                return;
            }
            var cell = GetCell(rg.TopRow, rg.LeftCol);
            if (!IsEditingFormula())
            {
                var fc = Program.MainForm.FormulaEditor.Context;
                fc.TitleOrFoot = cell;
                fc.Kind = FormulaContextKind.TitleOrFoot;
                fc.TitleOrFootRow = rg.TopRow;
                fc.TitleOrFootCol = rg.LeftCol;
                _owner.FormulaEditor.Populate();
                _owner.FormulaEditor.View.Enabled = _owner.HasSchemaPermission();
            }
        }

        // 设置选中单元格的勾选状态。
        private void SetSelectionCheckState(object newValue)
        {
            // The body selection range is normalized, so it is covered whichever way it was made.
            var sel = _grid.BodySelection;
            // Only checkbox and switch cells in the range change; other cells are skipped.
            for (int rowIndex = sel.TopRow; rowIndex <= sel.BottomRow; rowIndex++)
            {
                for (int colIndex = sel.LeftCol; colIndex <= sel.RightCol; colIndex++)
                {
                    var cell = GetCell(rowIndex, colIndex);
                    DataFormat df = cell.DataFormat;
                    if ((df.FormatType == DataFormatType.CheckBox) || (df.FormatType == DataFormatType.SwitchButton))
                    {
                        cell.Value = newValue;
                    }
                }
            }
            // This marks the foot as dirty, like the other foot edits.
            Foot.Table.TagFootDirty();
            // Invalidate is enough here because the draw handler reads cell values from the model
            // on each paint.
            _grid.Invalidate();
        }

        #endregion
    }
}
