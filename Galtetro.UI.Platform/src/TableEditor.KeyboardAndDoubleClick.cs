/*
 * Handles keyboard shortcuts, double-clicks, committed cell edits and theme changes for the table
 * editor's grid, and turns them into commands on the bound Table. A key press goes either to the
 * header-editing handler or to the normal handler. The normal handler clears, toggles or cycles
 * cell values through the table's command manager after it checks the table lock and CanEditCell.
 * SetFormulaContext uses the grid selection to decide whether the bottom formula editor targets
 * one cell, a selected cell or a column, and it leaves the context alone while another editor is
 * busy. A double-click runs the idle-state handler, then formula-reference insertion, then
 * validation handling, in that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Linq;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;

using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform {
    /// <summary>
    /// 表编辑控件类
    /// </summary>
    public partial class TableEditor : ISetTheme {
        /// <summary>
        /// Raises the "user stayed cell changed" flag on both the main form's table editor and its
        /// ticket input editor, then repaints this control so the change shows.
        /// </summary>
        void TableEditor_TableCellChanged(object sender, long e) {
            Program.MainForm.TableEditor.FlagSomeUserStayedCellChanged();
            Program.MainForm.TicketInputEditor.FlagSomeUserStayedCellChanged();
            Invalidate();
        }

        #region  SetTheme
        /// <summary>
        /// Grid styling, pen colours, nav-tree title colour and the image strategy change only when
        /// a theme is selected. The sub-editors and drop-downs are re-themed in every case.
        /// </summary>
        public void SetTheme() {
            var _theme = Theme.SelectedJalrorioTheme;
            if(_theme != null) {
                pnlGrid.BackColor = System.Drawing.Color.White;

                // Removing ForeColor from the defined elements makes the selected column header
                // take its text colour from the styles it inherits from, not from its own style.
                _grid.Styles[CellStyleEnum.SelectedColumnHeader].DefinedElements &= ~StyleElementFlags.ForeColor;
                _grid.Styles.EmptyArea.Border.Style = BorderStyleEnum.None;
                _grid.Styles.EmptyArea.BackColor = Color.Transparent;

                // The thick and thin pens share the theme's grid border colour, so lines drawn
                // with them match the grid's own borders.
                var _themeColor = Theme.SelectedJalrorioTheme.GetC1Theme().GetColor("C1FlexGrid\\Styles\\Normal\\Border\\Color");
                _penThick.Color = _themeColor;
                _penThin.Color = _themeColor;

                _navTreeTitleBackgroundColor = Theme.SelectedJalrorioTheme.GetBackgroundSolidColor("C1Command\\C1OutBar\\Page\\Title\\Hot\\Background");

                // Charts are re-rendered with the white strategy only when the theme carries the
                // WhiteChart flag. ProcessImage then runs once with whichever strategy was chosen.
                if(Theme.SelectedJalrorioTheme.ThemeFlags.HasFlag(ThemeEnum.WhiteChart)) {
                    MainForm.ImageProcess.SetImageStrategy(new WhiteImageStrategy());
                } else {
                    MainForm.ImageProcess.SetImageStrategy(new DefaultImageStrategy());
                }
                MainForm.ImageProcess.ProcessImage();
            }
            this.TitleEditor.SetTheme();
            this.ValidationEditor.SetTheme();
            this.FootEditor.SetTheme();
            Theme.SetCurrentObject(ListDropDown.DropDown);
            Theme.SetCurrentObject(InputListDropDown.DropDown);

            SetNavTreeTitlePanelBackgroundBrush();

        }
        #endregion

        #region  SetFormulaContext
        /// <summary>
        /// Each guard below returns before FormulaContext is touched. This keeps the context, and
        /// the formula text being edited, fixed while another editor, header editing, a view update
        /// or the format brush is active.
        /// </summary>
        public void SetFormulaContext() {
            if(Table == null) {
                return;
            }
            if(_isUpdatingView) {//If set formula context when updating view, data binding will be stagnant!
                return;
            }
            if(_isEditingHeaders) {
                return;
            }

            if(FormulaEditor.IsEditing && !FormulaEditor.IsFinishingEditing) {//正在编辑插入公式
                return;
            }

            if(ValidationEditor.IsEditing) {
                return;
            }

            if(AuxEditor.IsEditing) {
                return;
            }

            if(TitleEditor.AuxEditor.IsEditing) {
                return;
            }

            if(FootEditor.AuxEditor.IsEditing) {
                return;
            }

            if(LedgerCollectFormulaEditor.IsEditing) {
                return;
            }

            if(ChartEditor.IsEditingFormula) {
                return;
            }

            if(_isFormatBrushing) {
                return;
            }

            if(FormControlFormula.IsEditing) {
                return;
            }

            // A negative body row or column means the current position is not in the body, for
            // example only fixed cells are selected. The formula bar is then disabled and given no
            // target.
            if(_grid.BodyRow < 0 || _grid.BodyCol < 0) {
                FormulaContext.Kind = FormulaContextKind.None;
                FormulaEditor.View.Enabled = false;
            } else {
                switch(_grid.SelectionType) {
                    case SelectionType.CellRange:
                    case SelectionType.CellRangeEntireColumn:
                        // When IsCellRangeHeaderCellEntireColumn holds, the current cell becomes
                        // the formula target. Editing is enabled only if schema permission, the
                        // table lock, the cell's display lock and the row and column edit rights
                        // all allow it.
                        if(IsCellRangeHeaderCellEntireColumn(_grid.BodySelection)) {//整列
                            FormulaContext.Kind = FormulaContextKind.Cell;
                            Cell cell = Table[_grid.BodyRow, _grid.BodyCol];
                            FormulaContext.Cell = cell;
                            FormulaEditor.View.Enabled = HasSchemaPermission() && !IsTableLocked && (cell.DisplayLocked == 0) && CanEditColumn(cell.Column) && CanEditRow(cell.Row);
                        } else {
                            // Otherwise the target is a column: the first visible column at or to
                            // the right of the current body column. For example, if columns 3 and
                            // 4 are hidden and the cursor is on 3, column 5 is chosen.
                            Galtetro.Model.Column column = null;
                            for(int j = _grid.BodyCol; j < _grid.BodyColsCount; j++) {
                                Galtetro.Model.Column col = Table.Columns[j];
                                if(col.Visible) {
                                    column = col;
                                    break;
                                }
                            }
                            // No visible column remains to the right, so the formula bar is given
                            // no target.
                            if(column == null) {
                                FormulaContext.Kind = FormulaContextKind.None;
                                FormulaEditor.View.Enabled = false;
                            } else {
                                FormulaContext.Kind = FormulaContextKind.ColumnData;
                                FormulaContext.Column = column;
                                FormulaEditor.View.Enabled = !IsTableLocked && (HasSchemaPermission() && CanEditColumn(column));
                            }
                        }
                        break;
                    case SelectionType.CellRangeEntireRow:
                    case SelectionType.CellRangeEntireTable:
                        // Entire-row and entire-table selections target the current cell, as a
                        // Cell or SelectiveCell context. An ArgumentOutOfRangeException from
                        // indexing the Table is discarded. By that point Kind has already been
                        // assigned, while Cell and the enabled state keep their earlier values.
                        try {
                            Cell cell;
                            if(IsCellRangeHeaderCellEntireColumn(_grid.BodySelection)) {//整列
                                FormulaContext.Kind = FormulaContextKind.Cell;
                                cell = Table[_grid.BodyRow, _grid.BodyCol];
                            } else {
                                FormulaContext.Kind = FormulaContextKind.SelectiveCell;
                                cell = Table[_grid.BodyRow, _grid.BodyCol];
                            }
                            FormulaContext.Cell = cell;
                            FormulaEditor.View.Enabled = HasSchemaPermission() && !IsTableLocked && (cell.DisplayLocked == 0) && CanEditColumn(cell.Column) && CanEditRow(cell.Row);
                        } catch(System.ArgumentOutOfRangeException) {
                        }
                        break;
                }
            }

            // Runs on every path that got past the guards, so the bottom editor always reloads to
            // match the context just set.
            FormulaEditor.Populate();//底部公式编辑框Document更新
        }
        #endregion

        private void NoteEditor_Entered(object sender, EventArgs e) {
        }

        #region  _grid_KeyDown
        /// <summary>
        /// Dispatches by mode: while headers are being edited, only the clipboard keys of
        /// KeyDown_ColHeader apply. Otherwise the normal handler runs and is awaited, because paste
        /// is asynchronous.
        /// </summary>
        private async void _grid_KeyDown(object sender, KeyEventArgs e) {
            if(_isEditingHeaders) {
                KeyDown_ColHeader(e);
            } else {
                await this.KeyDown_Normal(e);
            }
        }

        /// <summary>
        /// 单元格范围 是否超出 表范围
        /// </summary>
        /// <param name="range">单元格范围选择</param>
        bool IsCellRangeOutOfTableRange(CellRange range) {
            // Checks all four corners against the model's row and column counts. For example, with
            // 10 rows, r2 = 10 or r1 = -1 returns true. Callers test this before indexing the
            // Table with a body selection.
            if(range.r1 >= this.Table.Rows.Count || range.r1 < 0) {
                return true;
            }
            if(range.r2 >= this.Table.Rows.Count || range.r2 < 0) {
                return true;
            }
            if(range.c1 >= this.Table.Columns.Count || range.c1 < 0) {
                return true;
            }
            if(range.c2 >= this.Table.Columns.Count || range.c2 < 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 坐标 是否超出 表范围
        /// </summary>
        /// <param name="row">坐标行</param>
        /// <param name="col">坐标列</param>
        bool IsCellIndexOutOfTableRange(int row, int col) {
            // Same bounds test for a single body position. Both indices must lie in [0, count).
            if(row >= this.Table.Rows.Count || row < 0) {
                return true;
            }
            if(col >= this.Table.Columns.Count || col < 0) {
                return true;
            }
            return false;
        }

        async System.Threading.Tasks.Task KeyDown_Normal(KeyEventArgs e) {
            // Matches the whole KeyData value, so the modifiers must be exact. Ctrl+V matches, but
            // Ctrl+Shift+V reaches no case and is left to the grid.
            switch(e.KeyData) {
                case Keys.Control | Keys.V:
                    await this.PasteValue();
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Oemplus:
                    // The key press is suppressed before the formula editor opens, so the typed
                    // character is not also passed on to the grid as input.
                    e.SuppressKeyPress = true;
                    EnterFormula();
                    break;

                case Keys.Control | Keys.Z:
                    Undo();
                    break;
                case Keys.Control | Keys.Y:
                    Redo();
                    break;
                case Keys.Enter:
                    e.SuppressKeyPress = true;
                    // At the last grid row with AutoRowAdd on, a row is appended first. If that
                    // adds a grid row, the next check lets the cursor move into it. Otherwise the
                    // cursor stays on the last row.
                    if(_grid.Row == _grid.Rows.Count - 1 && UserSet.Config.AutoRowAdd) {
                        AppendRow();
                    }
                    if(_grid.Row < _grid.Rows.Count - 1) {
                        _grid.Row++;
                    }
                    break;
                case Keys.Back:
                case Keys.Delete:
                    // Clearing does nothing on a locked table or when the body selection falls
                    // outside the model, for example while the grid and Table are out of step.
                    if(IsTableLocked) {
                        return;
                    }
                    CellRange range = _grid.BodySelection;
                    if(IsCellRangeOutOfTableRange(range)) {
                        return;
                    }
                    if(range.IsSingleCell) {
                        Cell cell = this.Table[range.TopRow, range.LeftCol];
                        // A single cell is cleared by writing an empty string. The manual-input
                        // flag is copied from whether the cell allows manual input over its
                        // formula.
                        if(CanEditCell(cell, IsTableExistFillFormula(), false)) {
                            CellUpdateValueCommand cmd = new CellUpdateValueCommand(cell, string.Empty) {
                                IsExistManualInputValue = cell.IsAllowManualInputOnFormula
                            };
                            this.Table.CommandsManager.ExecuteCommand(cmd);
                            _grid.Invalidate();
                        }
                    } else {
                        // For a multi-cell range, hidden rows and columns and cells CanEditCell
                        // rejects are skipped. Formula cells are cleared only when the selection
                        // lies wholly in a formula area. Total, subtotal and column-role rows are
                        // skipped when the selection includes such rows.
                        bool isOnlyContainsFormulaArea = IsSelectedRangeOnlyContainsFormulaArea(_grid.Selection);
                        bool skipSubTotal = IsSelectedRangeContainsSunTotalRow(out CellRange covertedSelection, export: false, includeOverlappingBoundary: false);
                        this._grid.BeginUpdate();
                        List<Tuple<Cell, object>> tuples = new List<Tuple<Cell, object>>();
                        bool isTableExistFillFormula = IsTableExistFillFormula();
                        foreach(Cell cell in this.Table.EnumerateCellRange(range.TopRow, range.LeftCol, range.BottomRow, range.RightCol)) {
                            if(skipSubTotal) {
                                Galtetro.Model.Row row = cell.Row;
                                if(row.Role == RowRole.Total || row.Role == RowRole.SubTotal || row.Role == RowRole.Column) {
                                    continue;
                                }
                            }
                            if(CanEditCell(cell, isTableExistFillFormula, false) && _grid.BodyGetRow(cell.Row.Index).Visible && _grid.BodyGetCol(cell.Column.Index).Visible) {
                                if(!cell.HasCellFormulaOrColumnFormula || isOnlyContainsFormulaArea) {
                                    tuples.Add(Tuple.Create(cell, (object)string.Empty));
                                }
                            }
                        }
                        // All collected cells are cleared through one batch command.
                        // BeginUpdate/EndUpdate surround the loop and execution so the grid
                        // repaints once.
                        BatchCellUpdateValueCommand cmd = new BatchCellUpdateValueCommand(this.Table, tuples) {
                            IsExistManualInputValue = true
                        };
                        this.Table.CommandsManager.ExecuteCommand(cmd);
                        this._grid.EndUpdate();
                    }

                    break;
                case Keys.Control | Keys.X:
                    Cut();
                    break;
                case Keys.Control | Keys.C:
                    Copy();
                    break;
                case Keys.Control | Keys.A:
                    // Selects every body cell from (0,0) to the last body row and column, leaving
                    // the fixed header rows and columns out.
                    _grid.BodySelect(0, 0, _grid.BodyRowsCount - 1, _grid.BodyColsCount - 1);
                    break;
                case Keys.Control | Keys.F:
                    Find();
                    break;
                case Keys.Control | Keys.H:
                    Replace();
                    break;
                case Keys.Space:
                    KeyDown_Space();
                    break;
                case Keys.Alt | Keys.Down:
                    #region 下一个选项
                    // Moves a combo-list cell to the next entry in the list's value set. Example
                    // with list [A,B,C]: B becomes C; C stays C; a value not in the list (index
                    // -1) becomes A. An empty list leaves the cell unchanged.
                    if(this.IsCellIndexOutOfTableRange(_grid.BodyRow, _grid.BodyCol)) {
                        return;
                    }
                    var _cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    if(_cell.DisplayFormat.HasComboList) {
                        var _op = GetList(_cell.DisplayFormat.ComboList);
                        if(_op is ValueSetOperand set) {
                            // Handled is set as soon as the cell has a value-set list, even when
                            // the value does not change. This keeps the grid from also acting on
                            // the key.
                            e.Handled = true;
                            var _list = set.Set.Select(tup => tup.Item2.ToString()).ToList();
                            var _index = _list.IndexOf(_cell.Value.ToString());
                            if(_index < _list.Count - 1) {
                                if(_index > -1) {
                                    _cell.UpdateValue(_list[_index + 1]);
                                    Invalidate();
                                } else {
                                    if(_list.Count > 0) {
                                        _cell.UpdateValue(_list[0]);
                                        Invalidate();
                                    }
                                }
                            }
                        }
                    }
                    #endregion 下一个选项
                    break;
                case Keys.Alt | Keys.Space | Keys.XButton2:
                    #region 上一个选项
                    // Moves a combo-list cell to the previous entry. Example with [A,B,C]: C
                    // becomes B; A, or a value not in the list, stays as it is.
                    if(this.IsCellIndexOutOfTableRange(_grid.BodyRow, _grid.BodyCol)) {
                        return;
                    }
                    _cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    if(_cell.DisplayFormat.HasComboList) {
                        var _op = GetList(_cell.DisplayFormat.ComboList);
                        if(_op is ValueSetOperand set) {
                            e.Handled = true;
                            var _list = set.Set.Select(tup => tup.Item2.ToString()).ToList();
                            var _index = _list.IndexOf(_cell.Value.ToString());
                            if(_index > 0) {
                                // The value is written with UpdateValue directly, not through
                                // CommandsManager as the other edits in this handler are.
                                _cell.UpdateValue(_list[_index - 1]);
                                Invalidate();
                            }
                        }
                    }
                    #endregion 上一个选项
                    break;
            }
        }

        /// <summary>
        /// Space键快捷操作
        /// </summary>
        void KeyDown_Space() {
            // Space acts only when the current cell is a Boolean or Boolean2 format and the table
            // is not locked. Every other format is left unchanged.
            if(IsCellIndexOutOfTableRange(_grid.BodyRow, _grid.BodyCol)) {
                return;
            }
            Cell cell = this.Table[_grid.BodyRow, _grid.BodyCol];
            DataFormat dataFormat = cell.DisplayFormat;
            if(dataFormat.FormatType == DataFormatType.Boolean || dataFormat.FormatType == DataFormatType.Boolean2) {
                if(IsTableLocked) {
                    return;
                }
                bool isOnlyContainsFormulaArea = IsSelectedRangeOnlyContainsFormulaArea(_grid.Selection);
                bool skipSubTotal = false;
                // The new value comes from the current cell alone: true becomes false, and
                // anything else (false, null, text) becomes true. Every affected cell in the
                // selection receives that same value.
                object val = !true.Equals(cell.Value);
                List<Tuple<Cell, object>> tuples = new List<Tuple<Cell, object>>();
                bool isTableExistFillFormula = IsTableExistFillFormula();
                // The loop walks the normalized selection, so it is covered whichever way it was
                // made.
                CellRange selection = this._grid.BodySelection;
                // Hidden rows are skipped. Within the visible rows, only editable cells of a
                // Boolean format are collected.
                for(int i = selection.TopRow; i <= selection.BottomRow; i++) {
                    C1.Win.C1FlexGrid.Row row = this._grid.BodyGetRow(i);
                    if(!row.Visible) {
                        continue;
                    }
                    for(int j = selection.LeftCol; j <= selection.RightCol; j++) {
                        Cell _cell = this.Table[i, j];
                        if(CanEditCell(_cell, isTableExistFillFormula, false)) {
                            dataFormat = _cell.DisplayFormat;
                            if(dataFormat.FormatType == DataFormatType.Boolean || dataFormat.FormatType == DataFormatType.Boolean2) {
                                // A formula cell is changed only when the selection lies wholly in
                                // a formula area. Including one sets the flag that later becomes
                                // the command's IsExistManualInputValue.
                                if(_cell.HasCellFormulaOrColumnFormula) {
                                    if(!isOnlyContainsFormulaArea) {
                                        continue;
                                    }
                                    skipSubTotal = true;
                                }
                                tuples.Add(Tuple.Create(_cell, val));
                            }
                        }
                    }
                }
                BatchCellUpdateValueCommand cmd = new BatchCellUpdateValueCommand(this.Table, tuples) {
                    IsExistManualInputValue = skipSubTotal
                };
                this.Table.CommandsManager.ExecuteCommand(cmd);
                this._grid.Invalidate();
            }
        }

        /// <summary>
        /// ColumnHeader快捷键操作
        /// </summary>
        void KeyDown_ColHeader(KeyEventArgs e) {
            // Only the grid's own clipboard operations run during header editing. Any exception
            // from Paste is discarded, so a failed paste leaves header editing in progress.
            switch(e.KeyData) {
                case Keys.Control | Keys.C:
                    _grid.Copy();
                    return;
                case Keys.Control | Keys.V:
                    try {
                        _grid.Paste();
                    } catch {

                    }
                    break;
                case Keys.Control | Keys.X:
                    _grid.Cut();
                    return;
            }
        }
        #endregion

        #region  _grid_BodyAfterEdit
        private void _grid_BodyAfterEdit(object sender, RowColEventArgs e) {
            // Edits made in header mode are not written back as cell values here. The bounds check
            // skips positions that do not map to a Table cell.
            if(_isEditingHeaders) {
                return;
            }
            //显示表格行列合并后，触发Bug
            if(IsCellIndexOutOfTableRange(e.Row, e.Col)) {
                return;
            }
            _grid.BeginUpdate();
            // Takes the value the grid editor committed and wraps it in an update command for the
            // matching model cell.
            var _displayValue = _grid.BodyGetData(e.Row, e.Col);
            var _cell = Table[e.Row, e.Col];
            var _cmd = new CellUpdateValueCommand(_cell, _displayValue);
            if(_cell.HasCellFormulaOrColumnFormula) {//资产负债表期末一列，直接输入

                // For a formula cell, the typed value counts as a manual override unless the cell
                // is not yet overridden and the typed value displays the same as the current
                // result. Example: the formula shows "100.00" and the user types 100, which
                // formats to "100.00". The flag stays false, so the cell keeps following its
                // formula.
                var _isExistManualInputValue_Override = true;
                if(_cell.IsExistManualInputValue == false) {//规则：仅允许，通过输入动作覆写，计算结果 与 公式计算 不符的结果。
                    if(_cell.GetDisplayValue(view: true) == Cell.GetDisplayValueImpl(_displayValue, _cell.DisplayFormat, true)) {
                        _isExistManualInputValue_Override = false;
                    }
                }
                _cmd.IsExistManualInputValue = _isExistManualInputValue_Override;
            }
            Table.CommandsManager.ExecuteCommand(_cmd);
            // The evaluator cache is cleared after the command runs, so later formula results are
            // computed from the new value.
            FormulaEvaluator.ClearCache();
            _grid.EndUpdate();

        }
        #endregion

        #region  _grid_MouseDoubleClick
        /// <summary>
        /// Order matters: the idle-state handler runs first, and its awaited work (such as opening
        /// an attachment) finishes before the formula and validation handlers look at the editors'
        /// state.
        /// </summary>
        private async void _grid_MouseDoubleClick(object sender, MouseEventArgs e) {
            await MouseDoubleClick_Normal(e);
            MouseDoubleClick_EditingFormula(e);
            MouseDoubleClick_EditingValidation(e);
        }

        /// <summary>
        /// MouseDoubleClick 编辑状态之外的操作
        /// </summary>
        private async System.Threading.Tasks.Task MouseDoubleClick_Normal(MouseEventArgs e) {
            // Nothing happens here while any editor is active, the format brush is in use or the
            // table is locked. Those states are handled by the other double-click handlers or not
            // at all.
            if(this.FormulaEditor.IsEditing) {
                return;
            }
            if(this.ValidationEditor.IsEditing) {
                return;
            }
            if(this.AuxEditor.IsEditing) {
                return;
            }
            if(this.TitleEditor.AuxEditor.IsEditing) {
                return;
            }
            if(this.FootEditor.AuxEditor.IsEditing) {
                return;
            }
            if(this.LedgerCollectFormulaEditor.IsEditing) {
                return;
            }
            if(this.ChartEditor.IsEditingFormula) {
                return;
            }
            if(_isFormatBrushing) {
                return;
            }
            if(IsTableLocked) {
                return;
            }
            try {
                HitTestInfo hitTestInfo = _grid.HitTest();
                switch(hitTestInfo.Type) {
                    case HitTestTypeEnum.ColumnHeader:
                        // Double-clicking a non-fixed column header starts header editing at the
                        // body column index. This needs the licence to allow structure changes.
                        if(!SoftwareLicenseManager.IsAllowModifyTableStruct()) {
                            return;
                        }
                        if(hitTestInfo.Column < _grid.Cols.Fixed) {
                            return;
                        }
                        this.BeginEditColHeaders(hitTestInfo.Column - _grid.Cols.Fixed);
                        this._grid.Cursor = TableEditor.CursorTable;
                        break;
                    case HitTestTypeEnum.RowResize:
                        if(_isEditingHeaders) {
                            return;
                        }
                        if(hitTestInfo.Row < _grid.Rows.Fixed) {
                            return;
                        }
                        // Auto-sizing is skipped when the selection spans more than 1000 body
                        // rows, because sizing that many rows could freeze the UI.
                        if(_grid.BodyRowSel - _grid.BodyRow > 1000) {//防止卡死
                            return;
                        }
                        // If the resized row lies inside the current selection, every selected row
                        // is auto-sized. Each positive height is then saved to its model row;
                        // hidden rows report 0 and are left out.
                        if(_grid.Row <= _resizingRow && _resizingRow <= _grid.RowSel) {
                            _grid.BeginUpdate();
                            _grid.AutoSizeRows(_grid.Row, 0, _grid.RowSel, _grid.Cols.Count - 1, 0, AutoSizeFlags.None);
                            PopulateMerges();
                            _grid.EndUpdate();

                            for(int i = _grid.BodyRow; i <= _grid.BodyRowSel; i++) {
                                int _height = _grid.BodyGetRow(i).HeightDisplay;
                                if(_height > 0) {
                                    Table.Rows[i].UpdateHeight(_height);
                                }
                            }
                        } else {
                            // Otherwise only the resized row is sized. Its grid index minus
                            // Rows.Fixed gives the model row. For example, with one fixed row,
                            // grid row 5 maps to Table.Rows[4].
                            _grid.AutoSizeRow(_resizingRow);
                            Table.Rows[_resizingRow - _grid.Rows.Fixed].UpdateHeight(_grid.Rows[_resizingRow].HeightDisplay);
                            PopulateMerges();
                        }
                        DoLayout();
                        break;
                    case HitTestTypeEnum.ColumnResize:
                        if(_isEditingHeaders) {
                            return;
                        }
                        if(hitTestInfo.Column < _grid.Cols.Fixed) {
                            return;
                        }
                        // Unlike the row case, this limit counts all body rows, because column
                        // auto-sizing measures every row.
                        if(_grid.Rows.Count - _grid.Rows.Fixed > 1000) {//防止卡死
                            return;
                        }
                        // Same pattern as the rows: the whole selected column span is sized when
                        // the resized column lies in it, otherwise only that column. Widths are
                        // then written back to the model columns.
                        if(_grid.Col <= _resizingColumn && _resizingColumn <= _grid.ColSel) {
                            _grid.BeginUpdate();
                            _grid.AutoSizeCols(0, _grid.Col, _grid.Rows.Count - 1, _grid.ColSel, 0, AutoSizeFlags.None);
                            PopulateMerges();
                            _grid.EndUpdate();

                            for(int i = _grid.BodyCol; i <= _grid.BodyColSel; i++) {
                                int _width = _grid.BodyGetCol(i).WidthDisplay;
                                if(_width > 0) {
                                    Table.Columns[i].UpdateWidth(_width);
                                }
                            }
                        } else {
                            _grid.AutoSizeCol(_resizingColumn);
                            Table.Columns[_resizingColumn - _grid.Cols.Fixed].UpdateWidth(_grid.Cols[_resizingColumn].WidthDisplay);
                            PopulateMerges();
                        }
                        DoLayout();
                        break;
                    case HitTestTypeEnum.Cell:
                        // On a column-role row the header cell is selected once.
                        // _skipBeforeSelChange is raised only for the duration of the Select call,
                        // and _isSelectingHeaderCell stops repeat selection.
                        if(Table.Rows[hitTestInfo.Row - _grid.Rows.Fixed].Role == RowRole.Column) {
                            if(!_isSelectingHeaderCell) {
                                _skipBeforeSelChange = true;
                                Select(hitTestInfo.Row - _grid.Rows.Fixed, hitTestInfo.Column - _grid.Cols.Fixed);
                                _grid.Cursor = TableEditor.CursorTable;
                                _isSelectingHeaderCell = true;
                                _skipBeforeSelChange = false;
                            }
                        } else {

                            // On any other cell, the first attachment is opened if the cell has
                            // attachments.
                            if(Table.CellPropManager.TryGetAttachments(Table[hitTestInfo.Row - _grid.Rows.Fixed, hitTestInfo.Column - _grid.Cols.Fixed], out CellAttachments cas)) {
                                await OpenAttachment(cas.Attachments[0]);
                            }
                        }
                        break;

                }
            } catch(ArgumentOutOfRangeException) {

            }

        }

        /// <summary>
        /// MouseDoubleClick 编辑状态下的公式操作
        /// </summary>
        private void MouseDoubleClick_EditingFormula(MouseEventArgs e) {
            // Acts only while the formula editor is open. Double-clicking a column-role cell
            // replaces the reference at the caret with a reference to the current body cell.
            if(this.FormulaEditor.IsEditing) {
                HitTestInfo hitTestInfo = _grid.HitTest();
                switch(hitTestInfo.Type) {
                    case HitTestTypeEnum.Cell:
                        if(Table.Rows[hitTestInfo.Row - _grid.Rows.Fixed].Role == RowRole.Column) {
                            if(!_isSelectingHeaderCell) {
                                _skipBeforeSelChange = true;
                                Select(hitTestInfo.Row - _grid.Rows.Fixed, hitTestInfo.Column - _grid.Cols.Fixed);
                                _isSelectingHeaderCell = true;
                                _skipBeforeSelChange = false;
                            }
                            FormulaEditor.RemoveRefAtPos();
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            // The table name in braces is added only when the clicked table
                            // differs from the formula's own table. Row numbers are 1-based, so
                            // Index 0 gives "[name,1]". Example for another table: "{T}[name,1]".
                            if(this.Table != FormulaContext.Table) {
                                sb.Append("{" + this.Table.GetCanonicalName() + "}");
                            }
                            Galtetro.Model.Column column = this.Table.Columns[_grid.BodyCol];
                            Galtetro.Model.Row row = this.Table.Rows[_grid.BodyRow];
                            sb.Append(string.Format("[{0},{1}]", column.GetUniqueFormulaName(), row.Index + 1));
                            FormulaEditor.InsertRefText(sb.ToString());
                            // Records that a reference was inserted by this double-click. Other
                            // handlers read the flag.
                            _hasDoubleClicked_EditingFormula = true;
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
