/*
 * Handles the table grid's mouse-up, double-click, focus, owner-draw, cell-edit and
 * selection-change events. On mouse-up, _grid_MouseUp first finishes any row-height or
 * column-width drag by writing the new size into the table model and rebuilding the grid. It then
 * passes the event to at most one mode handler, chosen by whichever flag or editor is active
 * first: format brush, fill, formula, validation, auxiliary, control formula, ledger-collect
 * formula or chart formula. Most reference handlers follow one pattern: remove the reference at
 * the editor's caret, hit-test e.Location, build text such as "{table}[column,row]" from the
 * grid's body indices, and insert it. While _isEditingHeaders is set, edits and selection changes
 * apply to column captions instead.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1SplitContainer;
using Galtetro;
using Galtetro.Model;
using Galtetro.UI.Controls;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        #region 事件处理

        /// <summary>
        /// 表格双击的事件
        /// </summary>
        /// <param name="e"></param>
        private void MouseDoubleClick_EditingValidation(MouseEventArgs e)
        {
            // Does anything only while the validation editor is editing, and then only for a
            // double-click on a cell in a row whose role is Header.
            if (ValidationEditor.IsEditing)
            {
                // HitTest is called with no point here, whereas the mouse-up handlers pass
                // e.Location.
                var hitTestInfo = _grid.HitTest();

                var type = hitTestInfo.Type;
                if (type == HitTestTypeEnum.Cell)
                {
                    var table = Table;
                    // Grid row numbers include the fixed header rows, so Rows.Fixed is subtracted
                    // to get the model row. For example, with 1 fixed row, grid row 3 is
                    // Table.Rows[2].
                    var rowIndex = hitTestInfo.Row - _grid.Rows.Fixed;
                    var bodyRow = table.Rows[rowIndex];
                    if (bodyRow.Role == RowRole.Header)
                    {
                        // 单元格被选中
                        if (!_isSelectingHeaderCell)
                        {
                            // _skipBeforeSelChange is raised only for the length of this
                            // programmatic Select, so any code that reads it during the selection
                            // change can tell it apart from a user selection.
                            // _isSelectingHeaderCell ensures the cell is selected only once.
                            _skipBeforeSelChange = true;
                            Select(hitTestInfo.Row - _grid.Rows.Fixed, hitTestInfo.Column - _grid.Cols.Fixed);
                            _isSelectingHeaderCell = true;
                            _skipBeforeSelChange = false;
                        }

                        // Removes whatever reference sits at the caret, so the new reference
                        // replaces it instead of being appended after it.
                        ValidationEditor.RemoveRefAtPos();

                        var text = new StringBuilder();
                        // Adds the table's canonical name in braces only when the clicked table is
                        // not the formula context's table, so references to the same table stay
                        // short.
                        if (!ReferenceEquals(Table, FormulaContext.Table))
                        {
                            text.Append("{" + Table.GetCanonicalName() + "}");
                        }

                        // Uses the current selection cursor (BodyCol, BodyRow), not the hit-tested
                        // cell. The row number is 1-based, so model row index 4 becomes
                        // "[name,5]".
                        var bodyColumn = table.Columns[_grid.BodyCol];
                        var selectedRow = table.Rows[_grid.BodyRow];
                        text.Append($"[{bodyColumn.GetUniqueFormulaName()},{selectedRow.Index + 1}]");

                        ValidationEditor.InsertRefTextAndFocus(text.ToString());
                        // Tells MouseUp_Validation, which runs on the mouse-up after this
                        // double-click, to skip inserting a second reference and just clear the
                        // flag.
                        _hasDoubleClicked_EditingValidation = true;
                    }
                }
            }
        }

        /// <summary>
        /// 获得焦点的时候表格工具栏勾选对应的边框选择按钮
        /// 并且结束标题和表尾的编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grid_Enter(object sender, EventArgs e)
        {
            // 表格获得焦点的时候
            // 将表格所属工具栏中对应的边框按钮选中
            if (TitleEditor.IsEditing)
            {
                // Focusing the grid ends title editing, or else foot editing. The else-if ends at
                // most one of them.
                TitleEditor.LeaveEdit();
            }
            else if (FootEditor.IsEditing)
            {
                FootEditor.LeaveEdit();
            }

            // Syncs the border-style toolbar buttons with this table, then points the formula
            // context at this table.
            SelectTableStyle();

            SetFormulaContext();
        }

        /// <summary>
        /// 表格工具栏勾选对应的边框选择按钮
        /// </summary>
        private void SelectTableStyle()
        {
            if (Table != null)
            {
                // Maps border style numbers 0 to 3 to the four style buttons and 4 to the no-line
                // button. Any other value selects no button and leaves the toolbar as it was.
                switch (Table.BorderStyle.InternalNumber)
                {
                    case 0:
                        AppCommands.TableStyle0.Select();
                        break;

                    case 1:
                        AppCommands.TableStyle1.Select();
                        break;

                    case 2:
                        AppCommands.TableStyle2.Select();
                        break;

                    case 3:
                        AppCommands.TableStyle3.Select();
                        break;

                    case 4:
                        AppCommands.TableStyleNoLine.Select();
                        break;
                }
            }
        }

        /// <summary>
        /// 表格渲染的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grid_OwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            // 接管绘制
            try
            {
                // The drawing helpers run in this fixed order on the same event args, so each one
                // sees whatever the earlier ones set on e.
                OwnerDrawCell_Number(e);
                OwnerDrawCell_Shield(e);
                OwnerDrawCell_ColHeaderFormula(e);
                OwnerDrawCell_ColHeader(e);
                OwnerDrawCell_Border(e);
                OwnerDrawCell_Warning(e);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (Exception ex)
            {
                // An ArgumentOutOfRangeException is dropped without logging. Any other exception
                // is logged and also swallowed, so a failure while drawing one cell does not leave
                // the paint event.
                LogWriter.Log(ex, null);
            }
        }

        #region 行高调整

        /// <summary>
        /// 鼠标在表格上松开的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grid_MouseUp(object sender, MouseEventArgs e)
        {
            #region 行高调整

            // Runs only if a row drag actually started. A plain click without a drag skips this
            // block, but the mouse-down flag is still cleared below.
            if (_isRowResizingStartedDragging)
            {
                // 结束行高调整
                var row = _grid.Rows[_resizingRow];
                // 新高度
                var newHeight = e.Location.Y - (row.Top + _grid.ScrollPosition.Y);
                // The new height is the mouse Y minus the row's on-screen top, where the on-screen
                // top is row.Top plus ScrollPosition.Y. For example, Top 100, ScrollPosition.Y -40
                // and mouse Y 90 give 90 - 60 = 30. Dragging above the row's top gives a negative
                // value, which is clamped to 0.
                if (newHeight < 0)
                {
                    newHeight = 0;
                }

                // 如果出来的这行是在选区内
                // 那么将选区内的行都进行调整
                if (_grid.Selection.TopRow <= _resizingRow && _resizingRow <= _grid.Selection.BottomRow)
                {
                    // 全部调一遍
                    try
                    {
                        // The dragged row is compared with the selection in grid rows. If it falls
                        // inside, every row of BodySelection gets the same height, and
                        // BodySelection indices go straight into Table.Rows. An out-of-range index
                        // is logged and shown in an error box, and rows already updated keep their
                        // new height.
                        for (var bodyHSelOne = _grid.BodySelection.TopRow;
                            bodyHSelOne <= _grid.BodySelection.BottomRow;
                            bodyHSelOne++)
                        {
                            Table.Rows[bodyHSelOne].UpdateHeight(newHeight);
                        }
                    }
                    catch (ArgumentOutOfRangeException ax)
                    {
                        LogWriter.Log(ax);
                        MessageBox.Show(MessageBoxIcon.Error, ax.ToString());
                    }
                }
                else
                {
                    // 如果出来的这行不能选区内
                    // 那么就将这一行调一把
                    Table.Rows[_resizingRow - _grid.Rows.Fixed].UpdateHeight(newHeight);
                }

                // 从这里开始刷新

                PopulateRowsHeight();
                // After the model heights change, PopulateRowsHeight and DoLayout rebuild the grid
                // from the model. The drag flag is cleared and the grid repainted only after that.
                DoLayout();
                _isRowResizingStartedDragging = false;
                _grid.Invalidate();
            }
            // Cleared every time, so the next mouse-down starts a fresh resize detection even if
            // no drag happened.
            _isRowResizingMouseDown = false;

            #endregion 行高调整

            #region 列宽调整

            // Mirrors the row logic for columns, using X, column.Left and ScrollPosition.X.
            if (_isColumnResizingStartedDragging)
            {
                // 结束列宽调整
                var column = _grid.Cols[_resizingColumn];
                // 新宽度
                var newWidth = e.Location.X - (column.Left + _grid.ScrollPosition.X);
                // For example, Left 200, ScrollPosition.X -50 and mouse X 230 give 230 - 150 = 80.
                // Widths below 0 are clamped to 0.
                if (newWidth < 0)
                {
                    newWidth = 0;
                }

                // 如果出来的这列是在选区内
                // 那么将选区内的列都进行调整
                if (_grid.Selection.LeftCol <= _resizingColumn && _resizingColumn <= _grid.Selection.RightCol)
                {
                    // 全部调一遍
                    try
                    {
                        // If the dragged grid column is inside the selection, every column of
                        // BodySelection gets the same width. Out-of-range errors are logged and
                        // shown, just as for rows.
                        for (var bodyWSelAll = _grid.BodySelection.LeftCol;
                            bodyWSelAll <= _grid.BodySelection.RightCol;
                            bodyWSelAll++)
                        {
                            Table.Columns[bodyWSelAll].UpdateWidth(newWidth);
                        }
                    }
                    catch (ArgumentOutOfRangeException ax)
                    {
                        LogWriter.Log(ax);
                        MessageBox.Show(MessageBoxIcon.Error, ax.ToString());
                    }
                }
                else
                {
                    // A column outside the selection is resized alone, after converting its grid
                    // index to a model index by subtracting the fixed columns.
                    Table.Columns[_resizingColumn - _grid.Cols.Fixed].UpdateWidth(newWidth);
                }

                // Saves the scroll offset before PopulateColumns and DoLayout rebuild the grid,
                // and restores it afterwards, so the view stays where the user was.
                var scrollPos = _grid.ScrollPosition;
                // Panel drawing is suspended around the rebuild and resumed only after Invalidate,
                // so the intermediate layouts are not painted. Keep SuspendDrawing and
                // ResumeDrawing paired when changing this block.
                pnlGrid.SuspendDrawing();

                // 从这里开始，列宽调整操作全部做完了
                // 需要刷新界面了
                PopulateColumns();
                DoLayout();

                _grid.ScrollPosition = scrollPos;
                _isColumnResizingStartedDragging = false;
                _grid.Invalidate();
                pnlGrid.ResumeDrawing();
            }
            // Cleared every time, like the row mouse-down flag.
            _isColumnResizingMouseDown = false;

            #endregion 列宽调整

            // Only the first matching mode is handled. Format brushing and filling take priority
            // over all the editors, and one aux handler serves the table, title and foot aux
            // editors.
            if (_isFormatBrushing)
            {
                MouseUp_FormatBrush(e);
            }
            else if (_isFilling)
            {
                MouseUp_Fill(e);
            }
            else if (FormulaEditor.IsEditing)
            {
                MouseUp_Formula(e);
            }
            else if (ValidationEditor.IsEditing)
            {
                MouseUp_Validation(e);
            }
            else if (AuxEditor.IsEditing || TitleEditor.AuxEditor.IsEditing || FootEditor.AuxEditor.IsEditing)
            {
                MouseUp_AuxEdit(e);
            }
            else if (FormControlFormula.IsEditing)
            {
                MouseUp_ControlFormula(e);
            }
            else if (LedgerCollectFormulaEditor.IsEditing)
            {
                MouseUp_LedgerCollectFormulaEdit(e);
            }
            else if (ChartEditor.IsEditingFormula)
            {
                MouseUp_ChartFormulaEdit(e);
            }
        }

        /*
         * 
         * 添加新的窗口
         * 怎么判断鼠标当前状态处于
         *   正在刷格式状态
         *   正在单元格填充状态
         *   正在编辑公式状态
         * 在_grid_MouseUp处理
         * 
         */

        private void MouseUp_FormatBrush(MouseEventArgs e)
        {
            // Applies the previously copied format to the current selection.
            PasteFormat();
        }

        private void MouseUp_Fill(MouseEventArgs e)
        {
#pragma warning disable ET126
            // If the fill source cell holds a formula, it is copied and pasted as a formula over
            // the fill area. Otherwise _isSingleCellFill chooses between repeating the single
            // value and inferring a sequence. The finally block ends fill mode even if an
            // exception occurs.
            try
            {
                // The table indexer takes a body row and a body column, here the current selection
                // cursor.
                var bodyCell = Table[_grid.BodyRow, _grid.BodyCol];
                if (bodyCell.HasFormula)
                {
                    // 拖拽公式触发的填充
                    SetClipboard();
                    PasteFormula();
                }
                else
                {
                    if (_isSingleCellFill)
                    {
                        // 仅复制当前值
                        CopyFill();
                    }
                    else
                    {
                        // 使用默认尝试的方式：序列推断
                        SequenceFill();
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            finally
            {
                // Resetting here ensures a failed fill does not leave the grid stuck in fill mode
                // on later mouse-ups.
                _isFilling = false;
            }
#pragma warning restore ET126
        }

        private void MouseUp_Formula(MouseEventArgs e)
        {
            // When a double-click already inserted a reference, this call only clears the flag.
            // The early returns inside the block can run only while the flag is already false, so
            // skipping the reset there changes nothing.
            if (!_hasDoubleClicked_EditingFormula)
            {
                var text = new StringBuilder();
                if (!ReferenceEquals(Table, FormulaContext.Table))
                {
                    text.Append("{" + Table.GetCanonicalName() + "}");
                }

                // Inside an INDEX call, only the table prefix (possibly empty) is inserted. The
                // reference at the caret is not removed and no cell reference is added.
                if (FormulaEditor.IsInsideINDEX())
                {
                    FormulaEditor.InsertRefText(text.ToString());
                    return;
                }

                FormulaEditor.RemoveRefAtPos();

                // Only Cell and Header hits add a reference. Any other hit type still inserts just
                // the table prefix.
                var hitTestInfo = _grid.HitTest(e.Location);

                try
                {
                    var type = hitTestInfo.Type;
                    if (type == HitTestTypeEnum.Cell)
                    {
                        var bodyColumn = Table.Columns[_grid.BodyCol];
                        var bodyRow = Table.Rows[_grid.BodyRow];
                        // In a Header-role row, the reference uses the cell's own unique formula
                        // name rather than column and row. It becomes "[name,*]" when the editor
                        // has a star.
                        if (bodyRow.Role == RowRole.Header)
                        {
                            if (FormulaEditor.HasStar)
                            {
                                text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()},*]");
                            }
                            else
                            {
                                text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()}]");
                            }
                        }
                        else
                        {
                            // A single cell, or a selection that exactly matches a merged range,
                            // gives one reference. Otherwise the text spans from (BodyCol,
                            // BodyRow) to (BodyColSel, BodyRowSel); for example, columns A and B
                            // with body rows 0 and 2 give "[A,1:B,3]".
                            if (_grid.Selection.IsSingleCell || _grid.MergedRanges.Contains(_grid.Selection))
                            {
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}]");
                            }
                            else
                            {
                                var bodyColumn2 = Table.Columns[_grid.BodyColSel];
                                var bodyRow2 = Table.Rows[_grid.BodyRowSel];
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}:{bodyColumn2.GetUniqueFormulaName()},{bodyRow2.Index + 1}]");
                            }
                        }
                    }
                    else if (type == HitTestTypeEnum.Header)
                    {
                        // A click on the header of grid column 0 inserts nothing. The reference at
                        // the caret has already been removed by this point.
                        if (hitTestInfo.Column == 0)
                        {
                            return;
                        }

                        // Table, Work and TaskItem contexts get a column reference, starred when
                        // HasStar is set. Dimension_ColName gets a ColName wrapper. Any other kind
                        // adds nothing beyond the prefix.
                        switch (FormulaEditor.Context.Kind)
                        {
                            case FormulaContextKind.Table:
                            case FormulaContextKind.Work_AfterCompute:
                            case FormulaContextKind.Work_BeforeCompute: 
                            case FormulaContextKind.Work_Edit:
                            case FormulaContextKind.TaskItem_BeforeCompute:
                            case FormulaContextKind.TaskItem_AbouAction:
                            case FormulaContextKind.TaskItem_BeforeSave:
                                if (FormulaEditor.HasStar)
                                {
                                    text.Append(
                                        $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()},*]");
                                }
                                else
                                {
                                    text.Append(
                                        $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}]");
                                }
                                break;

                            case FormulaContextKind.Dimension_ColName:
                                // Selects the fixed header rows (0 to Fixed-1) of the clicked
                                // column, so the header cells the reference points to are
                                // highlighted.
                                _grid.Select(0, hitTestInfo.Column, _grid.Rows.Fixed - 1, hitTestInfo.Column);
                                // Inserting at position 0 puts "ColName(" before any table prefix,
                                // giving text such as "ColName({T}[col])".
                                text.Insert(0, "ColName(");
                                text.Append(
                                    $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}])");
                                break;
                        }
                    }

                    FormulaEditor.InsertRefText(text.ToString());
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
            // Reached on every path that did not return early.
            _hasDoubleClicked_EditingFormula = false;
        }

        /// <summary>
        /// 验证器中的处理单元格被双击和鼠标左键松开的公共操作
        /// </summary>
        /// <param name="e"></param>
        private void MouseUp_Validation(MouseEventArgs e)
        {
            // Unlike the formula handler, this always prefixes the table name and does not treat a
            // merged selection as a single cell.
            if (!_hasDoubleClicked_EditingValidation)
            {
                var text = new StringBuilder();
                text.Append("{" + Table.GetCanonicalName() + "}");
                ValidationEditor.RemoveRefAtPos();
                var hitTestInfo = _grid.HitTest(e.Location);
                switch (hitTestInfo.Type)
                {
                    case HitTestTypeEnum.Cell:
                        var bodyColumn = Table.Columns[_grid.BodyCol];
                        var bodyRow = Table.Rows[_grid.BodyRow];
                        if (bodyRow.Role == RowRole.Header)
                        {
                            if (ValidationEditor.HasStar)
                            {
                                text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()},*]");
                            }
                            else
                            {
                                text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()}]");
                            }
                        }
                        else
                        {
                            if (_grid.Selection.IsSingleCell)
                            {
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}]");
                            }
                            else
                            {
                                var bodyColumn2 = Table.Columns[_grid.BodyColSel];
                                var bodyRow2 = Table.Rows[_grid.BodyRowSel];
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}:{bodyColumn2.GetUniqueFormulaName()},{bodyRow2.Index + 1}]");
                            }
                        }

                        break;

                    case HitTestTypeEnum.Header:
                        // Returns before inserting anything and before the flag reset. That is
                        // harmless, because this branch runs only while the flag is false.
                        if (hitTestInfo.Column == 0)
                        {
                            return;
                        }

                        if (ValidationEditor.HasStar)
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()},*]");
                        }
                        else
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}]");
                        }

                        break;
                }

                ValidationEditor.InsertRefTextAndFocus(text.ToString());
            }
            // Clears the flag set by MouseDoubleClick_EditingValidation, so the next plain click
            // inserts a reference again.
            _hasDoubleClicked_EditingValidation = false;
        }

        /// <summary>
        /// 辅助编辑器中处理单元格被双击和鼠标左键松开的公共操作
        /// 辅助编辑器有时指“命令提示”，有时指“报表标题”
        /// </summary>
        /// <param name="e"></param>
        private void MouseUp_AuxEdit(MouseEventArgs e)
        {
            // The prefix follows the same rule as in the formula handler: it is added only for a
            // table other than the formula context's table.
            var text = new StringBuilder();
            if (!ReferenceEquals(Table, FormulaContext.Table))
            {
                text.Append("{" + Table.GetCanonicalName() + "}");
            }

            // Picks the first editing aux editor in the order table, title, foot. _grid_MouseUp
            // calls this only when one of the three is editing, which guarantees auxEditor is set.
            AuxEditor auxEditor = null;
            if (AuxEditor.IsEditing)
            {
                auxEditor = AuxEditor;
            }
            else if (TitleEditor.AuxEditor.IsEditing)
            {
                auxEditor = TitleEditor.AuxEditor;
            }
            else if (FootEditor.AuxEditor.IsEditing)
            {
                auxEditor = FootEditor.AuxEditor;
            }

            auxEditor.RemoveRefAtPos();
            var hitTestInfo = _grid.HitTest(e.Location);

            try
            {
                switch (hitTestInfo.Type)
                {
                    case HitTestTypeEnum.Cell:
                        var bodyColumn = Table.Columns[_grid.BodyCol];
                        var bodyRow = Table.Rows[_grid.BodyRow];
                        if (bodyRow.Role == RowRole.Header)
                        {
                            // Header-role rows never get the wildcard here. Only clicks on column
                            // headers consult UseWildcard.
                            text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()}]");
                        }
                        else
                        {
                            if (_grid.Selection.IsSingleCell)
                            {
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}]");
                            }
                            else
                            {
                                var bodyColumn2 = Table.Columns[_grid.BodyColSel];
                                var bodyRow2 = Table.Rows[_grid.BodyRowSel];
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}:{bodyColumn2.GetUniqueFormulaName()},{bodyRow2.Index + 1}]");
                            }
                        }

                        break;

                    case HitTestTypeEnum.Header:
                        if (hitTestInfo.Column == 0)
                        {
                            return;
                        }

                        // The editor decides through UseWildcard whether a column header click
                        // produces "[col,*]" or "[col]".
                        if (auxEditor.UseWildcard())
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()},*]");
                        }
                        else
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}]");
                        }

                        break;
                }

                auxEditor.InsertRefTextAndFocus(text.ToString());
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// 报表控制公式编辑器中处理单元格被双击和鼠标左键松开的公共操作
        /// </summary>
        /// <param name="e"></param>
        private void MouseUp_ControlFormula(MouseEventArgs e)
        {
            // Same reference-building pattern as the aux handler, aimed at the report control
            // formula editor.
            var text = new StringBuilder();
            if (!ReferenceEquals(Table, FormulaContext.Table))
            {
                text.Append("{" + Table.GetCanonicalName() + "}");
            }

            FormControlFormula.RemoveRefAtPos();
            var hitTestInfo = _grid.HitTest(e.Location);

            try
            {
                switch (hitTestInfo.Type)
                {
                    case HitTestTypeEnum.Cell:
                        var bodyColumn = Table.Columns[_grid.BodyCol];
                        var bodyRow = Table.Rows[_grid.BodyRow];
                        if (bodyRow.Role == RowRole.Header)
                        {
                            text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()}]");
                        }
                        else
                        {
                            if (_grid.Selection.IsSingleCell)
                            {
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}]");
                            }
                            else
                            {
                                var bodyColumn2 = Table.Columns[_grid.BodyColSel];
                                var bodyRow2 = Table.Rows[_grid.BodyRowSel];
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}:{bodyColumn2.GetUniqueFormulaName()},{bodyRow2.Index + 1}]");
                            }
                        }

                        break;

                    case HitTestTypeEnum.Header:
                        if (hitTestInfo.Column == 0)
                        {
                            return;
                        }

                        // The wildcard choice comes from the control formula editor itself.
                        if (FormControlFormula.UseWildcard())
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()},*]");
                        }
                        else
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}]");
                        }

                        break;
                }

                FormControlFormula.InsertRefTextAndFocus(text.ToString());
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// 账套采集公式编辑器中处理单元格被双击和鼠标左键松开的公共操作
        /// </summary>
        /// <param name="e"></param>
        private void MouseUp_LedgerCollectFormulaEdit(MouseEventArgs e)
        {
            // Same pattern again for the ledger-collect formula editor. Unexpected exceptions are
            // logged instead of escaping the mouse-up event.
            var text = new StringBuilder();
            if (!ReferenceEquals(Table, FormulaContext.Table))
            {
                text.Append("{" + Table.GetCanonicalName() + "}");
            }

            LedgerCollectFormulaEditor.RemoveRefAtPos();
            var hitTestInfo = _grid.HitTest(e.Location);

            try
            {
                switch (hitTestInfo.Type)
                {
                    case HitTestTypeEnum.Cell:
                        var bodyColumn = Table.Columns[_grid.BodyCol];
                        var bodyRow = Table.Rows[_grid.BodyRow];
                        if (bodyRow.Role == RowRole.Header)
                        {
                            text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()}]");
                        }
                        else
                        {
                            if (_grid.Selection.IsSingleCell)
                            {
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}]");
                            }
                            else
                            {
                                var bodyColumn2 = Table.Columns[_grid.BodyColSel];
                                var bodyRow2 = Table.Rows[_grid.BodyRowSel];
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}:{bodyColumn2.GetUniqueFormulaName()},{bodyRow2.Index + 1}]");
                            }
                        }

                        break;

                    case HitTestTypeEnum.Header:
                        if (hitTestInfo.Column == 0)
                        {
                            return;
                        }

                        if (LedgerCollectFormulaEditor.UseWildcard())
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()},*]");
                        }
                        else
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}]");
                        }

                        break;
                }

                LedgerCollectFormulaEditor.InsertRefTextAndFocus(text.ToString());
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (Exception exception)
            {
                LogWriter.Log(exception, "编辑账套采集公式时发生了未预期的异常");
            }
        }

        private void MouseUp_ChartFormulaEdit(MouseEventArgs e)
        {
            var text = new StringBuilder();
            // The chart editor always gets the table-qualified name, whatever the formula context.
            text.Append("{" + Table.GetCanonicalName() + "}");

            var hitTestInfo = _grid.HitTest(e.Location);
            try
            {
                switch (hitTestInfo.Type)
                {
                    case HitTestTypeEnum.Cell:
                        var bodyColumn = Table.Columns[_grid.BodyCol];
                        var bodyRow = Table.Rows[_grid.BodyRow];
                        if (bodyRow.Role == RowRole.Header)
                        {
                            text.Append($"[{Table[bodyRow.Index, bodyColumn.Index].GetUniqueFormulaName()}]");
                        }
                        else
                        {
                            if (_grid.Selection.IsSingleCell)
                            {
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}]");
                            }
                            else
                            {
                                var bodyColumn2 = Table.Columns[_grid.BodyColSel];
                                var bodyRow2 = Table.Rows[_grid.BodyRowSel];
                                text.Append(
                                    $"[{bodyColumn.GetUniqueFormulaName()},{bodyRow.Index + 1}:{bodyColumn2.GetUniqueFormulaName()},{bodyRow2.Index + 1}]");
                            }
                        }
                        break;
                    case HitTestTypeEnum.Header:
                        if (hitTestInfo.Column == 0)
                        {
                            return;
                        }

                        if (ChartEditor.FormulaEditing_UseWildcard())
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()},*]");
                        }
                        else
                        {
                            text.Append(
                                $"[{Table.Columns[hitTestInfo.Column - _grid.Cols.Fixed].GetUniqueFormulaName()}]");
                        }

                        break;
                }

                // There is no separate RemoveRefAtPos call here. The chart editor replaces the
                // reference at its caret in one step.
                ChartEditor.FormulaEditing_ReplaceRefAtPos(text.ToString());
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (Exception exception)
            {
                // Logged and swallowed, as in the ledger handler, so chart formula editing cannot
                // break the grid's mouse-up.
                LogWriter.Log(exception, "编辑图表的公式时发生了未预期的异常");
            }
        }

        #endregion 行高调整

        #endregion 事件处理

        #region 表头编辑

        /// <summary>
        /// During header editing, cancels editing of a column whose caption comes from a caption
        /// formula. Fixed columns are not checked.
        /// </summary>
        private void _grid_BeforeEdit(object sender, RowColEventArgs e)
        {
            if (_isEditingHeaders)
            {
                if (e.Col >= _grid.Cols.Fixed)
                {
                    var column = Table.Columns[e.Col - _grid.Cols.Fixed];
                    if (!string.IsNullOrEmpty(column.CaptionFormula))
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private void _grid_AfterEdit(object sender, RowColEventArgs e)
        {
            if (_isEditingHeaders)
            {
                // 输入修改编辑之后
                // 需要对表格的内容做一定的设置
                var text = (_grid[e.Row, e.Col])?.ToString() ?? "";
                // A null cell value becomes an empty caption. The grid column index is converted
                // to a model column by subtracting the fixed columns.
                Table.Columns[e.Col - _grid.Cols.Fixed].UpdateCaption(text);
                // Refreshes the validation editor's grid so it shows the changed caption.
                ValidationEditor.PopulateGrid();
            }
        }

        /// <summary>
        /// 选择范围改变后更新列头公式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _grid_AfterSelChange(object sender, RangeEventArgs e)
        {
            // Runs after every selection change, but AfterSelChange_ColHeaderFormula acts only
            // during header editing.
            AfterSelChange_ColHeaderFormula();
        }

        private void AfterSelChange_ColHeaderFormula()
        {
            if (_isEditingHeaders)
            {
                // The context kind is set before the column lookup. If the lookup throws, the
                // context is left as Dimension_ColName without a new column.
                FormulaEditor.Context.Kind = FormulaContextKind.Dimension_ColName;
                try
                {
                    var column = Table.Columns[_grid.Col - _grid.Cols.Fixed];
                    FormulaEditor.Context.Column = column;
                    // Disables the formula editor for columns that CanEditColumn rejects. The
                    // editor is then repopulated and the font toolbar synced to the column's
                    // caption style.
                    FormulaEditor.View.Enabled = CanEditColumn(
                        Table.Columns[_grid.Col - _grid.Cols.Fixed]);

                    FormulaEditor.Populate();
                    AppCommands.TableFont.FontSelector.SelectFontFamily(column.CaptionStyle.FontFamily);
                    AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(column.CaptionStyle.FontSize.Value);
                    AppCommands.Bold.IsPressed = column.CaptionStyle.Bold.Value;
                    AppCommands.Italic.IsPressed = column.CaptionStyle.Italic.Value;
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        #region 处理选格的变化

        private void _grid_BeforeSelChange(object sender, RangeEventArgs e)
        {
            // Checks run in priority order: a drag-fill start cancels every selection change,
            // header editing limits selection to row 0, and all other changes go to the
            // header-cell handler.
            if (_isStartingMouseDownFill)
            {
                // 拖拽填充中
                BeforeSelChange_StartingMouseDownFill(e);
            }
            else if (_isEditingHeaders)
            {
                // 如果是表头编辑状态
                BeforeSelChange_ColHeader(e);
            }
            else
            {
                // 表格内操作
                BeforeSelChange_HeaderCell(e);
            }
        }

        /// <summary>
        /// 编辑列头的时候不能选中数据区
        /// </summary>
        /// <param name="e"></param>
        private void BeforeSelChange_ColHeader(RangeEventArgs e)
        {
            var newRange = e.NewRange;
            // Cancels any new range that reaches grid row 1 or below. For example, dragging from
            // row 0 to row 2 is refused, which keeps header editing on the column header row.
            if (newRange.BottomRow >= 1) // 当选中的行超出首行时
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 拖拽填充中
        /// </summary>
        /// <param name="e"></param>
        private void BeforeSelChange_StartingMouseDownFill(RangeEventArgs e)
        {
            // 禁止填充界面内拖拽
            e.Cancel = true;
        }

        #endregion 处理选格的变化

        #endregion 表头编辑
    }
}
