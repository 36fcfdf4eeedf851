/*
 * Event handlers that connect the C1FlexGrid to the table model, covering both editing and custom
 * painting. When a body cell starts editing, the handler prepares whichever list drop-down the
 * grid already chose as its editor. The choice of list comes from the cell's format and the kind
 * of operand the combo list resolves to. Validation turns date and time picker values into the
 * cell's display type and checks list membership. The paint handlers draw the theme background,
 * then a fixed stack of overlays on top of the grid: resize guide lines, table borders, formula
 * reference boxes, the formula target outline and column-header icons. The handlers share the
 * grid, the Table model, the _isEditingHeaders mode and the formula editors' static state.
 */
using C1.Win.C1FlexGrid;
using C1.Win.C1Input;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Column = Galtetro.Model.Column;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// Runs when the grid starts editing a body cell. It only acts when the format has a combo
        /// list, and then it configures whichever of the two drop-downs is already _grid.Editor. If
        /// the editor is neither drop-down, nothing is configured.
        /// </summary>
        void _grid_BodyStartEdit(object sender, RowColEventArgs e)
        {
            // In header-editing mode, body editing setup is skipped entirely.
            if (_isEditingHeaders)
            {
                return;
            }
            // Out-of-range indices return here, before Table[e.Row, e.Col] is read with them.
            if (e.Row < 0 || e.Row >= _grid.Rows.Count || e.Col < 0 || e.Col >= _grid.Cols.Count)
            {
                return;
            }

            // The comment tooltip is hidden before any editor setup, even for cells without a
            // combo list.
            _ttpComment.Hide();

            Cell cell = Table[e.Row, e.Col];
            DataFormat df;
            // Header rows take their format from the cell's own style, falling back to the table
            // default style. Other rows use the computed DisplayFormat.
            if (Table.HeaderRowCache.Contains(cell.Row))
            {
                df = (DataFormat)(cell.Style?.Format ?? Table.DefaultStyle.Format);
            }
            else
            {
                df = cell.DisplayFormat;
            }
            // Cells without a combo list keep whatever editor the grid assigned, with no extra
            // setup.
            if (df.HasComboList)
            {
                Operand op = GetList(df.ComboList);
                // The branch is chosen by which editor object the grid is already using, not by
                // the operand kind.
                if (_grid.Editor == ListDropDown.DropDown)
                {
                    // The editor is reset to a string type with no initial value, so a previous
                    // edit's value is not carried into this one.
                    ListDropDown.DropDown.EditorDataType = typeof(string);
                    ListDropDown.DropDown.EditorInitValue = null;

                    Type type = cell.DisplayDataType;
                    // Only date, year-month and time cells seed the editor with the cell's display
                    // value.
                    if (type == typeof(DateTime) || type == typeof(DateYearMonth) || type == typeof(TimeSpan))
                    {
                        ListDropDown.DropDown.EditorInitValue = cell.GetDisplayValue(true);
                    }
                    ListDropDown.DropDown.Font = cell.GetFont();
                    // Each operand kind maps to a pair of views: a single-choice list, or a check
                    // list when MultiComboList is set. An operand of any other kind leaves
                    // ViewKind unchanged.
                    if (op is TreeListOperand listOp)
                    {
                        if (df.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TreeCheckList;
                            ListDropDown.TreeCheckedList.Op = listOp;
                            ListDropDown.TreeCheckedList.Populate();
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TreeList;
                            ListDropDown.TreeList.Op = listOp;
                            ListDropDown.TreeList.Populate();
                        }
                    }
                    else if (op is ValueSetOperand vOp)
                    {
                        if (df.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.SimpleCheckList;
                            ListDropDown.SimpleCheckedList.Op = vOp;
                            ListDropDown.SimpleCheckedList.Populate();
                            // For value-set and table check lists, the current cell value is
                            // applied after Populate, so the values are matched against the filled
                            // list.
                            ListDropDown.SimpleCheckedList.SetInitValue(cell.GetDisplayValue(true));
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.SimpleList;
                            ListDropDown.SimpleList.Op = vOp;
                            ListDropDown.SimpleList.Populate();
                        }
                    }
                    else if (op is TableListOperand tOp)
                    {
                        if (df.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TableCheckList;
                            ListDropDown.TableCheckedList.Op = tOp;
                            ListDropDown.TableCheckedList.Populate();
                            ListDropDown.TableCheckedList.SetInitValue(cell.GetDisplayValue(true));
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.TableList;
                            ListDropDown.TableList.Op = tOp;
                            ListDropDown.TableList.Populate();
                        }
                    }
                    else if (op is MultiListOperand muOp)
                    {
                        if (df.MultiComboList)
                        {
                            ListDropDown.ViewKind = DropDownViewKind.MultiCheckList;
                            ListDropDown.MultiCheckedList.Op = muOp;
                            ListDropDown.MultiCheckedList.Populate();
                        }
                        else
                        {
                            ListDropDown.ViewKind = DropDownViewKind.MultiList;
                            ListDropDown.MultiList.Op = muOp;
                            ListDropDown.MultiList.Populate();
                        }
                    }
                }
                else if (_grid.Editor == InputListDropDown.DropDown)
                {
                    InputListDropDown.DropDown.EditorDataType = typeof(string);
                    InputListDropDown.DropDown.EditorInitValue = null;

                    Type type = cell.DisplayDataType;
                    if (type == typeof(DateTime) || type == typeof(DateYearMonth) || type == typeof(TimeSpan))
                    {
                        InputListDropDown.DropDown.EditorInitValue = cell.GetDisplayValue(true);
                    }
                    // Free text typing is allowed only when the format's IgnoreComboList flag is
                    // set.
                    InputListDropDown.Clear();
                    InputListDropDown.CanInputTextbox = df.IgnoreComboList;
                    // An InputListOperand fills the list and seeds it with the cell's value. The
                    // ValueSetOperand.Empty sentinel shows the error state instead. Any other
                    // operand leaves the list cleared.
                    if (op is InputListOperand inputListOp)
                    {
                        InputListDropDown.Op = inputListOp;
                        InputListDropDown.Populate();
                        InputListDropDown.SetInitValue(cell.GetDisplayValue(true));
                    }
                    else if (op == ValueSetOperand.Empty)
                    {
                        InputListDropDown.PopulateError();
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a body edit is being committed. It first converts picker values into the
        /// cell's display type, then, for the fixed list drop-down, rejects values the list does
        /// not accept.
        /// </summary>
        void _grid_BodyValidateEdit(object sender, ValidateEditEventArgs e)
        {
            if (_isEditingHeaders)
            {
                return;
            }

            Cell cell = Table[e.Row, e.Col];
            DataFormat df = cell.DisplayFormat; //去row覆盖属性
            // The year-month picker yields a plain DateTime. It is wrapped as a DateYearMonth that
            // carries the display format's format string.
            if (cell.DisplayDataType == typeof(DateYearMonth) && _dateEdit.Value is DateTime dt)
            {
                _dateEdit.DataType = typeof(DateYearMonth);
                _dateEdit.Value = new DateYearMonth(dt) { ToStringFormat = df.GetFormatString() }; // 要在赋值DataType后，不然会导致赋值dt时么没有按指定格式转换
            }
            else if (cell.DisplayDataType == typeof(TimeSpan))
            {
                // The time editor may hold a DateTime. DataType is switched to object so a
                // TimeSpan can be assigned, then restored to TimeSpan. Only hours, minutes and
                // seconds are kept; for example, a DateTime at 14:05:30.250 becomes 14:05:30.
                object o = _timeEdit.Value;
                if (o is DateTime t)
                {
                    _timeEdit.DataType = typeof(object);
                    _timeEdit.Value = new TimeSpan(t.Hour, t.Minute, t.Second);
                    _timeEdit.DataType = typeof(TimeSpan);
                }
            }
            if (df.HasComboList)
            {
                // Only the fixed list drop-down is checked, and only when the format does not
                // ignore its combo list. FinishEditing(true) cancels the edit, so a value that
                // fails Validate is discarded.
                if (_grid.Editor != InputListDropDown.DropDown && _grid.Editor == ListDropDown.DropDown)
                {
                    if (!df.IgnoreComboList)
                    {
                        if (!ListDropDown.Validate())
                        {
                            _grid.FinishEditing(true);
                        }
                    }
                }
            }
            // Set after every body validation, whether or not a combo list was involved. The
            // header-editing early return skips it.
            ListDropDown.SkipTextChanged = true;
        }

        /// <summary>
        /// Only resizing grid column 0 triggers a relayout; other column resizes are ignored here.
        /// </summary>
        void _grid_AfterResizeColumn(object sender, RowColEventArgs e)
        {
            if (e.Col == 0)
            {
                DoLayout();
            }
        }

        /// <summary>
        /// Under the DesktopLogin theme, paints the slice of the theme background image that lies
        /// under the grid. The grid's location is mapped to screen and then to main-panel
        /// coordinates. The source rectangle starts at that offset. For example, a grid at (120,
        /// 40) over an 800x600 image draws source (120, 40, 680, 560) at the grid origin.
        /// </summary>
        void _grid_PaintBackground(object sender, PaintEventArgs e)
        {
            if (Theme.SelectedJalrorioTheme.ThemeFlags.HasFlag(ThemeEnum.DesktopLogin))
            {
                // 绘制背景图片
                Point p2 = _grid.Parent.PointToScreen(_grid.Location);
                Point p = _owner.PnlMainRelativePosition(p2);
                Bitmap b = Theme.CurrentBackgroudImage;
                e.Graphics.DrawImage(b, 0, 0,
                    new Rectangle(p.X, p.Y, b.Width - p.X, b.Height - p.Y),
                    GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Paints overlays after the grid itself. Each local function draws one layer, and they run
        /// in a fixed order at the end, so later layers appear over earlier ones.
        /// </summary>
        void _grid_Paint(object sender, PaintEventArgs e)
        {
            // Draws the row-height drag guide. The mouse's screen Y is turned into grid client
            // coordinates by subtracting the grid's screen origin; for example, a grid origin at y
            // = 300 and the mouse at 345 gives a line at y = 45.
            void DrawRowResizing(PaintEventArgs paintArgs)
            {
                if (_isRowResizingStartedDragging)
                {
                    // 行高拖拽指示线
                    Point p = _grid.PointToScreen(Point.Empty);
                    int y = Control.MousePosition.Y - p.Y;
                    paintArgs.Graphics.DrawLine(PenResizeDragging, 0, y, _grid.ClientSize.Width, y);
                }
            }

            // Draws the column-width drag guide, converting the mouse X the same way as the row
            // guide.
            void DrawColumnResizing(PaintEventArgs paintArgs)
            {
                if (_isColumnResizingStartedDragging)
                {
                    // 列宽拖拽指示线
                    Point p = _grid.PointToScreen(Point.Empty);
                    int x = Control.MousePosition.X - p.X;
                    paintArgs.Graphics.DrawLine(PenResizeDragging, x, 0, x, _grid.ClientSize.Height);
                }
            }

            // Draws the table's configured border lines, if it has a border style. right and
            // bottom add the scroll offset to the edge of the last column and row. fixedY is the
            // bottom of the last fixed row, or 0 when there are no fixed rows.
            void DrawBorderStyle(PaintEventArgs paintArgs)
            {
                TableBorderStyle style = Table.BorderStyle;
                if (style == null)
                {
                    return;
                }
                int right = _grid.Cols[_grid.Cols.Count - 1].Right + _grid.ScrollPosition.X;
                int fixedX = _grid.Cols[_grid.Cols.Fixed - 1].Right;
                int fixedY = _grid.Rows.Fixed > 0 ? _grid.Rows[_grid.Rows.Fixed - 1].Bottom : 0;
                int bottom = _grid.Rows[_grid.Rows.Count - 1].Bottom + _grid.ScrollPosition.Y;
                Color gridLineColor = Theme.SelectedJalrorioTheme.GetC1Theme().GetColor(@"C1FlexGrid\Styles\Normal\Border\Color");

                // SecondLine
                if (style.SecondLine != LineStyle.None)
                {
                    // SecondLine runs along the bottom of the fixed header rows. It is drawn at
                    // one pixel less than each edge so it stays inside.
                    paintArgs.Graphics.DrawLine(GetPen(style.SecondLine),
                         0, fixedY - 1, right - 1, fixedY - 1);
                }

                // UpDownLine
                if (style.UpDownLine != LineStyle.None)
                {
                    // The top border is drawn only for the Thick style. The bottom border is drawn
                    // for any style other than None.
                    if (style.UpDownLine == LineStyle.Thick)
                    {
                        paintArgs.Graphics.DrawLine(GetPen(style.UpDownLine),
                            0, 0, right - 1, 0);
                    }
                    if (Table.BorderStyle.UpDownLine != LineStyle.None)
                    {
                        paintArgs.Graphics.DrawLine(GetPen(style.UpDownLine),
                            0, bottom - 1, right - 1, bottom - 1);
                    }
                }

                // LeftRightLine
                if (style.LeftRightLine != LineStyle.None)
                {
                    Pen p = GetPen(style.LeftRightLine);
                    // The left line is placed at pen width minus one, which moves it in from the
                    // left edge as the pen gets wider. The right line is placed at right minus
                    // one.
                    paintArgs.Graphics.DrawLine(p, p.Width - 1, 0, p.Width - 1, bottom - 1);
                    paintArgs.Graphics.DrawLine(GetPen(style.LeftRightLine),
                        right - 1, 0, right - 1, bottom - 1);
                }
            }

            // Outlines every formula reference that targets this table. Model indices are mapped
            // to grid indices: rows add 1 in header-editing mode and Rows.Fixed otherwise, and
            // columns always add Cols.Fixed. For example, with 3 fixed rows, model row 4 is grid
            // row 7, or row 5 while editing headers.
            void DrawRefIntervals(PaintEventArgs paintArgs)
            {
                void DrawARefRectangle(Rectangle rect, bool isFilled,
                    PaintEventArgs refPaintArgs, FormulaDisplayRef rf)
                {
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(134, 188, 188, 235)))
                    using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(250, 250, 250)))
                    using (Pen p = new Pen(Color.RoyalBlue, 2))
                    using (TextFormat tf = new TextFormat
                    {
                        LineAlignment = StringAlignment.Center,
                        Alignment = StringAlignment.Center,
                        WordWrap = false,
                    })
                    {
                        // The box is grown by one pixel on each side around the cell rectangle. An
                        // optional translucent fill and the centered Source label come next, and a
                        // 2-pixel royal blue border is drawn last, on top. All brushes and pens
                        // are disposed on every call.
                        Rectangle outlineRect = new Rectangle(rect.X - 1, rect.Y - 1, rect.Width + 2, rect.Height + 2);
                        if (isFilled)
                        {
                            refPaintArgs.Graphics.FillRectangle(b, outlineRect);
                        }
                        refPaintArgs.Graphics.DrawString(Resources.Source, textBrush, outlineRect, tf);
                        refPaintArgs.Graphics.DrawRectangle(p, outlineRect);
                    }
                }

                // With no reference list, nothing is drawn. References belonging to other tables
                // are skipped in each case below.
                if (FormulaEditor.RefIntervals != null)
                {
                    foreach (FormulaDisplayRef ri in FormulaEditor.RefIntervals)
                    {
                        switch (ri.Kind)
                        {
                            case FormulaDisplayRefKind.Cell:
                                if (ri.Table == Table)
                                {
                                    int row1;
                                    if (_isEditingHeaders)
                                    {
                                        row1 = ri.Cell.Row.Index + 1;
                                    }
                                    else
                                    {
                                        row1 = ri.Cell.Row.Index + _grid.Rows.Fixed;
                                    }
                                    int col1 = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                    Rectangle rect = _grid.GetCellRectUnclipped(row1, col1);
                                    DrawARefRectangle(rect, true, paintArgs, ri);
                                }
                                break;
                            case FormulaDisplayRefKind.Column:
                                if (ri.Table == Table)
                                {
                                    int col1 = ri.Column.Index + _grid.Cols.Fixed;
                                    Rectangle rect = _grid.GetColumnRectUnclipped(col1);
                                    DrawARefRectangle(rect, true, paintArgs, ri);
                                }
                                break;
                            // The shape of a Data reference depends on the formula context. A Cell
                            // context marks the context cell's row in the referenced column. A
                            // Column or DataTable context marks the whole column, header included.
                            // A GenerateCellFormula context marks the rows under the context cell.
                            case FormulaDisplayRefKind.Data:
                                if (ri.Table == Table)
                                {
                                    if (FormulaEditor.Context.Kind == FormulaContextKind.Cell)
                                    {
                                        int ri_c = ri.Column.Index + _grid.Cols.Fixed;
                                        int row0;
                                        if (_isEditingHeaders)
                                        {
                                            row0 = FormulaEditor.Context.Cell.Row.Index + 1;
                                        }
                                        else
                                        {
                                            row0 = FormulaEditor.Context.Cell.Row.Index + _grid.Rows.Fixed;
                                        }
                                        // The context row is bounds-checked against the grid's row
                                        // count before a cell rectangle is requested.
                                        if (row0 < _grid.Rows.Count)
                                        {
                                            Rectangle rect = _grid.GetCellRectUnclipped(row0, ri_c);
                                            DrawARefRectangle(rect, true, paintArgs, ri);
                                        }
                                    }
                                    else if (FormulaEditor.Context.Kind == FormulaContextKind.Column)
                                    {
                                        int ri_c = ri.Column.Index + _grid.Cols.Fixed;
                                        Rectangle rect = _grid.GetColumnRectUnclipped(ri_c);
                                        // 要加上表头，属于查选单元格区域时，在表头也显示选择去区域
                                        DrawARefRectangle(rect, true, paintArgs, ri);
                                    }
                                    else if (FormulaEditor.Context.Kind == FormulaContextKind.DataTable)
                                    {
                                        int ri_c = ri.Column.Index + _grid.Cols.Fixed;
                                        Rectangle rect = _grid.GetColumnRectUnclipped(ri_c);
                                        // 要加上表头，属于查选单元格区域时，在表头也显示选择去区域
                                        DrawARefRectangle(rect, true, paintArgs, ri);
                                    }
                                    else if (FormulaEditor.Context.Kind == FormulaContextKind.GenerateCellFormula)
                                    {
                                        Cell gc = FormulaEditor.Context.Cell;
                                        // The range spans from the row after the context cell to
                                        // its header last row. For example, with 3 fixed rows, a
                                        // cell at model row 2 with header last row 5 spans grid
                                        // rows 6 to 8.
                                        int row0 = gc.Row.Index + 1 + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        int row1 = gc.GetHeaderLastRow() + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        int ri_c = ri.Column.Index + _grid.Cols.Fixed;
                                        Rectangle rect = _grid.GetCellRangeRectUnclipped(row0, ri_c, row1, ri_c);
                                        DrawARefRectangle(rect, true, paintArgs, ri);
                                    }
                                }
                                break;
                            case FormulaDisplayRefKind.HeaderCellData:
                                if (ri.Table == Table)
                                {
                                    // A HeaderCellData reference uses the column of the referenced
                                    // cell. In a Cell context it marks the context cell's row,
                                    // with the same bounds check as above.
                                    if (FormulaEditor.Context.Kind == FormulaContextKind.Cell)
                                    {
                                        int row0 = FormulaEditor.Context.Cell.Row.Index + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        int ri_c = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                        if (row0 < _grid.Rows.Count)
                                        {
                                            Rectangle rect = _grid.GetCellRectUnclipped(row0, ri_c);
                                            DrawARefRectangle(rect, true, paintArgs, ri);
                                        }
                                    }
                                    else if (FormulaEditor.Context.Kind == FormulaContextKind.Column)
                                    {
                                        int ri_c = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                        Rectangle rect = _grid.GetColumnRectUnclipped(ri_c);
                                        DrawARefRectangle(rect, true, paintArgs, ri);
                                    }
                                    else if (FormulaEditor.Context.Kind == FormulaContextKind.DataTable)
                                    {
                                        // In a DataTable context, the range runs from the row
                                        // after the referenced cell through its header last row.
                                        int ri_c = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                        int row0 = ri.Cell.Row.Index + 1 + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        int row1 = ri.Cell.GetHeaderLastRow() + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        Rectangle rect = _grid.GetCellRangeRectUnclipped(row0, ri_c, row1, ri_c);
                                        DrawARefRectangle(rect, true, paintArgs, ri);
                                    }
                                    else if (FormulaEditor.Context.Kind == FormulaContextKind.GenerateCellFormula)
                                    {
                                        Cell gc = FormulaEditor.Context.Cell;
                                        int row0 = gc.Row.Index + 1 + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        int row1 = gc.GetHeaderLastRow() + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                        int ri_c = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                        Rectangle rect = _grid.GetCellRangeRectUnclipped(row0, ri_c, row1, ri_c);
                                        DrawARefRectangle(rect, true, paintArgs, ri);
                                    }
                                }
                                break;
                            case FormulaDisplayRefKind.Set:
                                if (ri.Table == Table)
                                {
                                    // A Set reference spans from Cell to Cell2. The four values
                                    // are passed, in order, as start row, start column, end row
                                    // and end column.
                                    int ri_c = ri.Cell.Row.Index + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                    int row1 = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                    int row2 = ri.Cell2.Row.Index + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                    int col2 = ri.Cell2.Column.Index + _grid.Cols.Fixed;
                                    Rectangle rect = _grid.GetCellRangeRectUnclipped(ri_c, row1, row2, col2);
                                    DrawARefRectangle(rect, true, paintArgs, ri);
                                }
                                break;
                            case FormulaDisplayRefKind.Contain:
                                if (ri.Table == Table)
                                {
                                    int ri_c = ri.Column.Index + _grid.Cols.Fixed;
                                    // A Contain reference is outlined without fill on the header
                                    // area of its column. While an aggregate-formula-tree context
                                    // on this table is still editing, only grid row 0 is outlined;
                                    // otherwise rows 0 through the last fixed row are.
                                    bool isRightCell = FormulaEditor.Context.Kind == FormulaContextKind.AggregateFormulaTree
                                        && !FormulaEditor.IsFinishingEditing && FormulaEditor.Context.Table == Table;
                                    if (isRightCell)
                                    {
                                        Rectangle rect = _grid.GetCellRectUnclipped(0, ri_c);
                                        DrawARefRectangle(rect, false, paintArgs, ri);
                                    }
                                    else
                                    {
                                        Rectangle rect = _grid.GetCellRangeRectUnclipped(0, ri_c, _grid.Rows.Fixed - 1, ri_c);
                                        DrawARefRectangle(rect, false, paintArgs, ri);
                                    }
                                }
                                break;
                            case FormulaDisplayRefKind.ColumnTable:
                                if (ri.Table == Table)
                                {
                                    // A ColumnTable reference covers the referenced cell's column,
                                    // from the row after the cell through its header last row.
                                    int row0 = ri.Cell.Row.Index + 1 + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                    int row1 = ri.Cell.GetHeaderLastRow() + (_isEditingHeaders ? 1 : _grid.Rows.Fixed);
                                    int ri_c = ri.Cell.Column.Index + _grid.Cols.Fixed;
                                    Rectangle rect = _grid.GetCellRangeRectUnclipped(row0, ri_c, row1, ri_c);
                                    DrawARefRectangle(rect, true, paintArgs, ri);
                                }
                                break;
                        }
                    }
                }
            }

            // Runs while any formula-related editor is editing. It outlines the formula's target
            // in the theme's dark color, then dashes the current selection when a TableEditor was
            // the last component clicked.
            void DrawEditingFormula(PaintEventArgs paintArgs)
            {
                if (FormulaEditor.IsEditing || ValidationEditor.IsEditing || AuxEditor.IsEditing
                || TitleEditor.AuxEditor.IsEditing || FootEditor.AuxEditor.IsEditing ||
                LedgerCollectFormulaEditor.IsEditing || ChartEditor.IsEditingFormula)
                {
                    // The target outline uses FormulaContext but switches on
                    // FormulaEditor.Context.Kind. Rows here always add Rows.Fixed, and the -1, -1
                    // offset shifts the box onto the grid lines.
                    if (FormulaContext.Table == Table)
                    {
                        _penFormulaCell.Color = Theme.SelectedJalrorioTheme.ThemeContext.DarkColor;
                        switch (FormulaEditor.Context.Kind)
                        {
                            case FormulaContextKind.Cell:
                                int row0 = FormulaContext.Cell.Row.Index + _grid.Rows.Fixed;
                                int col0 = FormulaContext.Cell.Column.Index + _grid.Cols.Fixed;
                                Rectangle rect = _grid.GetCellRangeRectUnclipped(row0, col0, row0, col0);
                                rect.Offset(-1, -1);
                                paintArgs.Graphics.DrawRectangle(_penFormulaCell, rect);
                                break;
                            case FormulaContextKind.Column:
                                int col1 = FormulaContext.Column.Index + _grid.Cols.Fixed;
                                // A Column target spans from the first non-fixed row to the last
                                // grid row of that column.
                                Rectangle rect2 = GetCellRangeRectUnclippedJustContainsViewport(
                                    _grid, _grid.Rows.Fixed, col1, _grid.Rows.Count - 1, col1);
                                rect2.Offset(-1, -1);
                                paintArgs.Graphics.DrawRectangle(_penFormulaCell, rect2);
                                break;
                            case FormulaContextKind.GenerateCellFormula:
                                // A GenerateCellFormula target spans from the row after the cell
                                // to its header last row.
                                int row = FormulaContext.Cell.Row.Index + 1 + _grid.Rows.Fixed;
                                int col = FormulaContext.Cell.Column.Index + _grid.Cols.Fixed;
                                int rowe = FormulaContext.Cell.GetHeaderLastRow() + _grid.Rows.Fixed;
                                Rectangle r2 = GetCellRangeRectUnclippedJustContainsViewport(
                                    _grid, row, col, rowe, col);
                                r2.Offset(-1, -1);
                                paintArgs.Graphics.DrawRectangle(_penFormulaCell, r2);
                                break;
                        }
                    }
                    if (FormulaEditor.LastClickedComponent is TableEditor)
                    {
                        if (_grid.Selection.TopRow >= 0)
                        {
                            if (_grid.Selection.LeftCol >= 0)
                            {
                                // t minus Rows.Fixed is the model row. When that row is a Comment
                                // row, the dash starts one row lower. The box is shifted and then
                                // shrunk by one pixel. The pen uses the dark color while the left
                                // button is held, and FormulaEditor.NextColor otherwise. Only
                                // ArgumentOutOfRangeException is caught here; anything else
                                // reaches the outer catch.
                                try
                                {
                                    int t = _grid.Selection.TopRow;
                                    if (Table.Rows[t - _grid.Rows.Fixed].Role == RowRole.Comment)
                                    {
                                        t++;
                                    }
                                    Rectangle rect = GetCellRangeRectUnclippedJustContainsViewport(
                                        _grid, t, _grid.Selection.LeftCol,
                                        _grid.Selection.BottomRow, _grid.Selection.RightCol);
                                    rect.Offset(-1, -1);
                                    rect.Inflate(-1, -1);
                                    _penAnimateDash.Color = Control.MouseButtons == MouseButtons.Left
                                        ? Theme.SelectedJalrorioTheme.ThemeContext.DarkColor
                                        : FormulaEditor.NextColor;
                                    paintArgs.Graphics.DrawRectangle(_penAnimateDash, rect);
                                }
                                catch (ArgumentOutOfRangeException)
                                {
                                    //忽略移动表、调整行高等操作的异常
                                }
                            }
                        }
                    }
                }
            }

            // Draws the edit and more-menu icons in the hovered column header. This happens only
            // in table view, when no resize is in progress, the table is unlocked, no auxiliary or
            // formula editor is active, schema permission exists and a header column above 0 is
            // hovered.
            void DrawBeginEditingColHeader(PaintEventArgs paintArgs)
            {
                if (Program.MainForm.State.ViewKind == MainFormView.Table
                    && !_grid.IsResizingColumn && !_grid.IsResizingRow && !IsTableLocked
                    && !AuxEditor.IsEditing && !TitleEditor.AuxEditor.IsEditing && !FootEditor.AuxEditor.IsEditing
                    && !FormControlFormula.IsEditing && !LedgerCollectFormulaEditor.IsEditing
                    && !ChartEditor.IsEditingFormula
                    && HasSchemaPermission() && _mouseHeaderCol > 0)
                {
                    // _mouseHeaderCol is a grid column index, so subtracting Cols.Fixed gives the
                    // model column.
                    Column c = Table.Columns[_mouseHeaderCol - _grid.Cols.Fixed];
                    // The edit icon needs an editable, unlocked column at least the minimum icon
                    // width wide. On hover, its rectangle is first filled with the selected-header
                    // back color darkened by 0.1.
                    if (CanEditColumn(c) && !c.IsLocked && c.Width >= GetColumnMinWidthForShowColumnHeaderIcon())
                    {
                        Rectangle r = GetEditColHeaderImageRectangle(_mouseHeaderCol);
                        if (_isMouseInStartEditingColHeaderImageRect)
                        {
                            _brushStartEditingColHeaderBackground.Color
                                = Util.DarkenColor(_grid.Styles.SelectedColumnHeader.BackColor, 0.1);
                            paintArgs.Graphics.FillRectangle(_brushStartEditingColHeaderBackground, r);
                        }
                        paintArgs.Graphics.DrawImage(Resources.EditColHeader, r.Location);
                    }
                    // The more-menu icon needs only the minimum width and a column that is not
                    // being filtered. Its hover shadow uses a separate rectangle from the icon
                    // itself.
                    if (c.Width >= GetColumnMinWidthForShowColumnHeaderIcon() &&
                        !_grid.FilterManager.IsColumnInFilting(_mouseHeaderCol))
                    {
                        Rectangle r = GetColHeaderShowMoreMenuImageRectangle(_mouseHeaderCol);
                        if (_isMouseInColHeaderShowMoreMenuImageRect)
                        {
                            Rectangle br = GetColHeaderShowMoreMenuImageShadowRectangle(_mouseHeaderCol);
                            _brushStartEditingColHeaderBackground.Color
                                = Util.DarkenColor(_grid.Styles.SelectedColumnHeader.BackColor, 0.1);
                            paintArgs.Graphics.FillRectangle(_brushStartEditingColHeaderBackground, br);
                        }
                        paintArgs.Graphics.DrawImage(Resources.menuMoreOperation, r.Location);
                    }
                }
            }

            // With no Table, no overlay is drawn. Exceptions from any layer are swallowed, so a
            // failing layer stops the layers after it without breaking the paint.
            try
            {
                if (Table == null)
                {
                    return;
                }
                DrawRowResizing(e);
                DrawColumnResizing(e);
                DrawBorderStyle(e);
                DrawRefIntervals(e);
                DrawEditingFormula(e);
                DrawBeginEditingColHeader(e);
            }
            catch
            {
                // 避免在设计视图中发生异常
            }
        }
    }
}
