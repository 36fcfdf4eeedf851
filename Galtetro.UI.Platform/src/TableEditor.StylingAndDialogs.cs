/*
 * Applies formatting and dialog-driven edits to the selected part of the table grid, sending each
 * request to whichever surface is active: the title editor, the foot editor, column captions while
 * header editing is on, or body cells. Body changes go through MutateCellStyle, while caption
 * changes rewrite each selected column's caption style and then rebuild the header cells. The
 * combo-list and ledger-collect dialogs follow one sequence: save the grid selection in
 * AuxEditSelectionPreserve, subscribe a Closed handler, disable the ribbon, clear the grid
 * selection, and on close restore table, view and selection before writing formats. The styling,
 * sorting and dialog-opening methods return at once while IsTableLocked is set.
 */
using C1.Win.C1FlexGrid;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Linq;
using System.Windows.Forms;
namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 编辑指定表文档对象的控制器
    /// 处理表格的网格显示及表格编辑
    /// </summary>
    public partial class TableEditor : Galtetro.UI.Controls.ISetTheme
    {
        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetBackColor(System.Drawing.Color color)
        {
            // Locked tables ignore styling. The checks that follow pick the target: column
            // captions while _isEditingHeaders is set, otherwise body cells, which need a
            // non-negative BodyRow and BodyCol.
            if (IsTableLocked) return;
            if (_isEditingHeaders)
            {
                // Walks the selected columns BodyCol..BodyColSel inclusive. Columns refused by
                // CanEditColumn keep their caption style. If BodyColSel is below BodyCol nothing
                // changes, but the headers are still repopulated.
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    // The caption style is read, altered and passed back through
                    // UpdateCaptionStyle so the column records it. PopulateEditingColumnHeaders
                    // then redraws the header cells from the model.
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.BackColor = color;
                    col.UpdateCaptionStyle(capStyle);
                }
                PopulateEditingColumnHeaders();
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            // Both flags are true here, as in the other font and colour setters. Format changes
            // pass false, true and the comment change passes false, false.
            this.MutateCellStyle(cs => cs.BackColor, color, true, true);
        }

        public void SetAlign(Galtetro.Model.CellTextAlign align)
        {
            if (IsTableLocked) return;
            // Same routing as SetBackColor: captions when editing headers, otherwise the selected
            // body cells. The title and foot editors are not consulted.
            if (_isEditingHeaders)
            {
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.Align = align;
                    col.UpdateCaptionStyle(capStyle);
                }
                PopulateEditingColumnHeaders();
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            this.MutateCellStyle(cs => cs.Align, align, true, true);
        }

        public void SetFontSize(float fontSize)
        {
            if (IsTableLocked) return;
            // Normalised once up front, so the title, foot, caption and cell paths and the size
            // selector all receive the same value.
            fontSize = FontSizeComboHost.ToNearestHalf(fontSize);
            // The title and foot editors take precedence over header and cell editing. Only one
            // target is changed per call.
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetFontSize(fontSize);
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetFontSize(fontSize);
                return;
            }
            if (_isEditingHeaders)
            {
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.FontSize = fontSize;
                    col.UpdateCaptionStyle(capStyle);
                }
                PopulateEditingColumnHeaders();
                // The selector is updated so the toolbar shows the size actually applied. The cell
                // path below does the same.
                AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(fontSize);
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            this.MutateCellStyle(cs => cs.FontSize, fontSize, true, true);
            AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(fontSize);
        }

        public void GrowFont()
        {
            if (IsTableLocked) return;
            if (TitleEditor.IsEditing)
            {
                TitleEditor.GrowFont();
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.GrowFont();
                return;
            }
            if (_isEditingHeaders)
            {
                // The new caption size comes from the first selected column only and is applied to
                // all of them. For example, with captions of 9 and 12 points, the 12-point column
                // also becomes Grow(9). Value requires that first caption to carry a font size.
                float size = this.Table.Columns[_grid.BodyCol].CaptionStyle.FontSize.Value;
                size = FontSize.Grow(size);
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.FontSize = size;
                    col.UpdateCaptionStyle(capStyle);
                }
                AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(size);
                PopulateEditingColumnHeaders();
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            // BodyRow is a body index. When it points at a header row and no header cell is being
            // selected, the next row is used, so growth starts from the row under the header.
            int row = _grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            bool rowOk = false;
            // Scans downward for the first visible row, converting to grid rows by adding
            // Rows.Fixed. With two fixed rows, body row 1 maps to grid row 3; if that row is
            // hidden it is skipped and body row 2 (grid row 4) is tried. Reaching the grid's end,
            // or passing BodyBottomRow without a visible row, ends the call with nothing changed.
            while (row <= _grid.BodyBottomRow)
            {
                int r = _grid.Rows.Fixed + row;
                if (r >= _grid.Rows.Count)
                {
                    return;
                }
                if (!_grid.Rows[r].Visible) row++;
                else
                {
                    rowOk = true;
                    break;
                }
            }
            if (!rowOk) return;
            // The base size is that cell's DisplayFontSize, so the whole selection gets one grown
            // size rather than each cell growing from its own.
            float fontSize = this.Table[row, _grid.BodyCol].DisplayFontSize;
            fontSize = FontSize.Grow(fontSize);
            this.MutateCellStyle(cs => cs.FontSize, (float?)fontSize, true, true);
            AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(fontSize);
        }

        public void ShrinkFont()
        {
            if (IsTableLocked) return;
            if (_isEditingHeaders)
            {
                // As in GrowFont, the size comes from the first selected column. It is clamped to
                // at least 1, so if Shrink returns 0.5 the captions get 1.
                float size = this.Table.Columns[_grid.BodyCol].CaptionStyle.FontSize.Value;
                size = FontSize.Shrink(size);
                if (size < 1) size = 1;
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.FontSize = size;
                    col.UpdateCaptionStyle(capStyle);
                }
                AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(size);
                PopulateEditingColumnHeaders();
                return;
            }
            // Here header editing is checked before the title and foot editors, the reverse of
            // GrowFont's order.
            if (TitleEditor.IsEditing)
            {
                TitleEditor.ShrinkFont();
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.ShrinkFont();
                return;
            }
            if (this._grid.BodyRow < 0) return;
            if (this._grid.BodyCol < 0) return;
            int row = this._grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            bool rowOk = false;
            while (row <= this._grid.BodyBottomRow)
            {
                int r = this._grid.Rows.Fixed + row;
                if (r >= this._grid.Rows.Count) return;
                if (!this._grid.Rows[r].Visible) row++;
                else
                {
                    rowOk = true;
                    break;
                }
            }
            if (!rowOk) return;

            // Uses the same visible-row lookup as GrowFont. The shrunk size from that cell is
            // applied to the whole selection.
            float fontSize = this.Table[row, _grid.BodyCol].DisplayFontSize;
            fontSize = FontSize.Shrink(fontSize);
            this.MutateCellStyle(cs => cs.FontSize, fontSize, true, true);
            AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(fontSize);
        }

        public void SetFontFamily(string ff)
        {
            // Caption editing is checked first here, then the title and foot editors, then body
            // cells.
            if (IsTableLocked) return;
            if (_isEditingHeaders)
            {
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.FontFamily = ff;
                    col.UpdateCaptionStyle(capStyle);
                }
                PopulateEditingColumnHeaders();
                return;
            }
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetFontFamily(ff);
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetFontFamily(ff);
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            this.MutateCellStyle(cs => cs.FontFamily, ff, true, true);
        }

        public void MorePrecision()
        {
            // Precision and zero-format changes touch body cells only; these methods have no
            // caption, title or foot path.
            if (IsTableLocked) return;
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            // The base format comes from the first visible row at or below the selection, found by
            // the same scan as GrowFont.
            int row = _grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            bool rowOk = false;
            while (row <= _grid.BodyBottomRow)
            {
                int r = _grid.Rows.Fixed + row;
                if (r >= _grid.Rows.Count) return;
                if (!_grid.Rows[r].Visible) row++;
                else
                {
                    rowOk = true;
                    break;
                }
            }
            if (!rowOk) return;
            DataFormat currentFormat = this.Table[row, _grid.BodyCol].DisplayFormat;
            // The increment is made on the clone; the object returned by DisplayFormat is left
            // alone.
            DataFormat fmt = currentFormat.Clone();
            // A Default format is replaced by a Number format with DecimalLength 1. Any other type
            // keeps its type and gains one decimal, e.g. 2 becomes 3.
            if (fmt.FormatType == DataFormatType.Default)
            {
                currentFormat = new DataFormat(DataFormatType.Number);
                currentFormat.DecimalLength = 1;
                fmt = currentFormat;
            }
            else
            {
                fmt.DecimalLength++;
            }
            this.MutateCellStyle(cs => cs.Format, fmt, false, true);
            // Forces a redraw so the cells show the new decimal count.
            ForceRefresh();
        }

        public void LessPrecision()
        {
            if (IsTableLocked) return;
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            int row = _grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;

            bool rowOk = false;
            while (row <= _grid.BodyBottomRow)
            {
                int r = _grid.Rows.Fixed + row;
                if (r >= _grid.Rows.Count) return;
                if (!_grid.Rows[r].Visible) row++;
                else
                {
                    rowOk = true;
                    break;
                }
            }
            if (!rowOk) return;
            DataFormat currentFormat = this.Table[row, _grid.BodyCol].DisplayFormat;
            DataFormat fmt = currentFormat.Clone();
            if (fmt.FormatType == DataFormatType.Default)
            {
                currentFormat = new DataFormat(DataFormatType.Number);
                currentFormat.DecimalLength = 1;
                fmt = currentFormat;
            }
            else
            {
                // Lowers the decimal count by one per call, e.g. 3 becomes 2.
                fmt.DecimalLength--;
            }
            this.MutateCellStyle(cs => cs.Format, fmt, false, true);
            ForceRefresh();
        }

        public void SetZeroFormat(ZeroFormat zf)
        {
            if (IsTableLocked) return;
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            int row = _grid.BodyRow;
            // Hidden rows are not skipped here, unlike the precision methods. The format is taken
            // from BodyRow, or from the row after it when that row is a header.
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            DataFormat currentFormat = this.Table[row, _grid.BodyCol].DisplayFormat;
            DataFormat fmt = currentFormat.Clone();
            // Only ZeroFormat changes on the clone; type and decimals are kept.
            fmt.ZeroFormat = zf;
            this.MutateCellStyle(cs => cs.Format, fmt, false, true);
            ForceRefresh();
        }

        /// <summary>
        /// 设置编辑批注
        /// </summary>
        public void SetEditCommentDialog()
        {
            if (IsTableLocked) return;
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetEditCommentDialog();
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetEditCommentDialog();
                return;
            }

            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            int row = _grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            var currentCell = this.Table[row, _grid.BodyCol];
            // Returns without opening the dialog if the cell's column or row may not be edited.
            if (!CanEditColumn(currentCell.Column) || !CanEditRow(currentCell.Row)) return;
            // AuxEditor.New resets the editor before it is filled. When a whole column is
            // selected, the dialog starts from the column style's comment, or empty if there is
            // none. Otherwise it starts from the cell's displayed comment.
            this.AuxEditor.New();

            if (_grid.IsEntireColumnSelected) // 整列
            {
                var col = Table.Columns[_grid.BodyCol];
                this.AuxEditor.View.CommentValue = col.Style?.Comment ?? string.Empty;
            }
            else
            {
                this.AuxEditor.View.CommentValue = currentCell.DisplayComment;
            }
            // The comment is written only on OK and only if the dialog reports a change.
            // Cancelling, or closing with no change, leaves the styles untouched.
            if (this.AuxEditor.ShowComment() == DialogResult.OK)
            {
                if (this.AuxEditor.View.QueryCommentValueChanged)
                {
                    this.MutateCellStyle(cs => cs.Comment, this.AuxEditor.View.CommentValue, false, false);
                }
            }
        }

        public void SetComboListDialog()
        {
            if (IsTableLocked) return;
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetComboListDialog();
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetComboListDialog();
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            int row = _grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            var currentCell = this.Table[row, _grid.BodyCol];
            if (!CanEditColumn(currentCell.Column) || !CanEditRow(currentCell.Row)) return;
            // The toolbar is disabled while the list dialog is open.
            this.ToolBar.Enabled = false;
            this.AuxEditor.New();

            // The free-input and multi-select switches start from the cell's current format.
            var dataFormat = currentCell.DisplayFormat;
            this.AuxEditor.View.AllowFreeInput = dataFormat.IgnoreComboList;
            this.AuxEditor.View.AllowMultiSelect = dataFormat.MultiComboList;
            this.AuxEditor.View.Value = "";
            // A stored combo list is evaluated as a formula and shown as its display string. If it
            // does not parse, the raw text is shown so it can still be edited.
            if (dataFormat.HasComboList)
            {
                try
                {
                    var evaluator = new FormulaEvaluator(dataFormat.ComboList);
                    var resolver = new FormulaReferenceModelResolver(Table.Project);
                    this.AuxEditor.View.Value = evaluator.GetDisplayString(resolver, Table);
                }
                catch (FormulaSyntaxException)
                {
                    this.AuxEditor.View.Value = dataFormat.ComboList;
                }
            }

            // Sets the formula context to EditFormat for this table and project.
            // AuxFormulaCloseRestoreState later takes the table back from a clone of this context.
            this.BeginFormula();
            this.FormulaEditor.Context.Kind = FormulaContextKind.EditFormat;
            this.FormulaEditor.Context.Table = this.Table;
            this.FormulaEditor.Context.Project = this.Table.Project;
            this.FormulaEditor.View.Enabled = false; // 屏蔽编辑器公式
            // The selection is saved before Select(-1, -1) clears the grid at the end, so the
            // closing handler can put it back.
            AuxEditSelectionPreserve = _grid.BodySelection;
            // Subscribed on each opening and removed inside AuxEditor_Closed, so the handler runs
            // once per dialog.
            this.AuxEditor.Closed += this.AuxEditor_Closed;
            this.AuxEditor.ShowList(_owner.View);
            Program.MainForm.CurrentEdition.Ribbon.Enabled = false;
            _grid.Select(-1, -1);
        }

        private void AuxEditor_Closed(object sender, EventArgs e)
        {
            // Navigation panel and grid drawing are suspended during restoration and resumed in
            // finally, so an exception does not leave them suspended.
            Program.MainForm.SuspendNavPanelDrawing();
            Program.MainForm.SuspendNavPanelVisible();
            this.pnlGrid.SuspendDrawing();
            try
            {
                this.AuxEditor.Closed -= this.AuxEditor_Closed;
                // State is restored before the target cell is looked up. Restoring reselects the
                // saved range, which gives BodyRow and BodyCol values again after the grid was
                // cleared when the dialog opened.
                this.AuxFormulaCloseRestoreState();
                if (this.AuxEditor.View.DialogResult == DialogResult.OK)
                {
                    if (this.AuxEditor.View.QueryValueChanged)
                    {
                        var value = this.AuxEditor.View.Value;
                        int row = _grid.BodyRow;
                        if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
                        var currentCell = this.Table[row, _grid.BodyCol];
                        var currentFormat = currentCell.DisplayFormat;
                        // The new format keeps everything from the cell's current format except
                        // the combo-list text and the multi-select and free-input switches taken
                        // from the dialog.
                        var newFormat = currentFormat.Clone();
                        newFormat.ComboList = value;
                        newFormat.MultiComboList = this.AuxEditor.View.AllowMultiSelect;
                        newFormat.IgnoreComboList = this.AuxEditor.View.AllowFreeInput; // 忽略从列表选择
                        this.MutateCellStyle(cs => cs.Format, newFormat, false, true);
                    }
                    // Refresh and invalidate run on every OK, whether or not the value changed.
                    this.ForceRefresh();
                    this.Invalidate();
                }
            }
            finally
            {
                Program.MainForm.ResumeNavPanelVisible();
                this.pnlGrid.ResumeDrawing();
                Program.MainForm.ResumeNavPanelDrawing();
            }
        }

        /// <summary>
        /// 辅助编辑会重定向表格到用户填写的文本框，
        /// 在编辑器关闭后需要重定向回来。
        /// </summary>
        public void AuxFormulaCloseRestoreState()
        {
            // Re-enables the ribbon and ends formula mode. It then takes the table from a clone of
            // the formula context, not from the Table field. Next it clears FormulaEvaluator's
            // cache, selects the table's tree node, repopulates the grid, switches the view back
            // to the table and reselects the preserved range.
            Program.MainForm.CurrentEdition.Ribbon.Enabled = true;
            this.EndFormula();
            var ctx = this.FormulaEditor.Context.Clone();
            FormulaEvaluator.ClearCache();
            _owner.ProjectHierarchy.FindAndSelectNode(ctx.Table.TreeNode);
            this.Table = ctx.Table;
            this.PopulateTable();
            _owner.SwitchStateTo(MainFormView.Table);
            _grid.Focus();
            this.Select(AuxEditSelectionPreserve.r1, AuxEditSelectionPreserve.c1, AuxEditSelectionPreserve.r2, AuxEditSelectionPreserve.c2);
            // RefIntervals is cleared last, after the selection is restored.
            this.FormulaEditor.RefIntervals = null;
        }

        public void SetEditLedgerCollectFormulaDialog()
        {
            if (IsTableLocked) return;
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetComboListDialog();
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetComboListDialog();
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            int row = _grid.BodyRow;
            if (!_isSelectingHeaderCell && this.Table.Rows[row].Role == Galtetro.Model.RowRole.Header) row++;
            var currentCell = this.Table[row, _grid.BodyCol];
            if (!CanEditColumn(currentCell.Column) || !CanEditRow(currentCell.Row)) return;
            this.ToolBar.Enabled = false;
            this.LedgerCollectFormulaEditor.New();

            // The context kind and table are set before the formula is displayed, because the
            // display call below reads Context.LegderVirtualTableSetting.
            this.FormulaEditor.Context.Kind = FormulaContextKind.LedgerCollect;
            this.FormulaEditor.Context.Table = this.Table;
            this.FormulaEditor.Context.Project = this.Table.Project;
            this.FormulaEditor.View.Enabled = false; // 屏蔽编辑器公式

            var dataFormat = currentCell.DisplayFormat;
            this.LedgerCollectFormulaEditor.View.Value = "";
            // An unparsable formula is shown as raw text. Any other failure is logged and also
            // falls back to raw text, so a display error does not stop the editor from opening.
            if (dataFormat.HasLedgerCollectFormula)
            {
                try
                {
                    var evaluator = new FormulaEvaluator(dataFormat.LedgerCollectFormula);
                    var resolver = new FormulaReferenceModelResolver(Table.Project);
                    this.LedgerCollectFormulaEditor.View.Value = evaluator.GetDisplayStringLedgerCollectFormula(
                        resolver, Table, this.FormulaEditor.Context.LegderVirtualTableSetting);
                }
                catch (FormulaSyntaxException)
                {
                    this.LedgerCollectFormulaEditor.View.Value = dataFormat.LedgerCollectFormula;
                }
                catch (Exception ex)
                {
                    LogWriter.Log(ex, "显示账套采集公式时发生了未预期的异常");
                    this.LedgerCollectFormulaEditor.View.Value = dataFormat.LedgerCollectFormula;
                }
            }

            this.BeginFormula();
            AuxEditSelectionPreserve = _grid.BodySelection;
            this.LedgerCollectFormulaEditor.Closed += this.LedgerCollectFormulaEditor_Closed;
            // Lets the editor run a formula on demand through LedgerCollectFormulaTryRunHandle.
            this.LedgerCollectFormulaEditor.View.TryRunFormulaHandle = LedgerCollectFormulaTryRunHandle;
            // Opens the editor for the table and the current cell's column. Its result can cover
            // several columns, which LedgerCollectFormulaEditor_Closed writes one by one.
            this.LedgerCollectFormulaEditor.ShowEditor(_owner.View, Table, currentCell.Column);
            Program.MainForm.CurrentEdition.Ribbon.Enabled = false;
            _grid.Select(-1, -1);
        }

        /// <summary>
        /// 测试执行用户编写的账套采集公式
        /// </summary>
        /// <param name="formula"></param>
        private void LedgerCollectFormulaTryRunHandle(string formula)
        {
            if (Table.Rows.Count < 0) throw new Exception("表格中请至少保留一行数据，否则无法校验公式是否正确!");
            // Evaluates the formula against the ledger virtual tables named by the balance and
            // voucher table ids, using the ledger evaluation context. Evaluate is called so that a
            // failing formula throws, and the exception goes back to the caller of this handler.
            var evalCtx = this.LedgerVirtualTableEvalContext();
            var eval = this.NewFormulaEvaluator(formula, 0);
            Operand result = eval.EvaluateOnLedgerVirtualTable(
                evalCtx, BalanceVirtualTableBuilder.BalanceVirtualTableId,
                VoucherVirtualTableBuilder.VoucherVirtualTableId);
            object unusedValue = result.Evaluate();
        }

        private void LedgerCollectFormulaEditor_Closed(object sender, EventArgs e)
        {
            Program.MainForm.MainPanel.SuspendDrawing();
            try
            {
                // The scroll position is captured before restoration, which reselects cells and
                // focuses the grid.
                var p = _grid.ScrollPosition;
                this.LedgerCollectFormulaEditor.Closed -= this.LedgerCollectFormulaEditor_Closed;
                this.LedgerCollectFormulaCloseRestoreState();
                // Formulas are written only on OK with a reported change. ChangedFormula maps each
                // changed column to its new text.
                if (this.LedgerCollectFormulaEditor.View.DialogResult == DialogResult.OK && this.LedgerCollectFormulaEditor.View.QueryValueChanged)
                {
                    var changedFormulas = this.LedgerCollectFormulaEditor.View.ChangedFormula;
                    try
                    {
                        foreach (var changedColumn in changedFormulas.Keys)
                        {
                            var changedFormula = changedFormulas[changedColumn];
                            var currentFormat = changedColumn.GetFormat();
                            var newFormat = currentFormat.Clone();
                            // Blank or whitespace-only text removes the formula by storing null.
                            // Each column is updated through MutateTableColumnCellStyle,
                            // independent of the current selection.
                            newFormat.LedgerCollectFormula = string.IsNullOrWhiteSpace(changedFormula) ? null : changedFormula;
                            this.MutateTableColumnCellStyle(cs => cs.Format, newFormat, changedColumn);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged and swallowed. Columns processed before it keep
                        // their new formulas.
                        LogWriter.Log(ex, "修改表格列的采集公式时发生了未预期的异常");
                    }
                }
                // 参照公式编辑控件设置断点跟踪，变更公式后表格横滚动条跳回最左端，体验差
                _grid.ScrollPosition = p;
            }
            finally
            {
                Program.MainForm.MainPanel.ResumeDrawing();
            }
        }

        /// <summary>
        /// 辅助编辑器关闭后，重新连接到用户填写的文本框。
        /// </summary>
        private void LedgerCollectFormulaCloseRestoreState()
        {
            // Same steps as AuxFormulaCloseRestoreState, except that the evaluator cache is not
            // cleared and the table is not repopulated.
            Program.MainForm.CurrentEdition.Ribbon.Enabled = true;
            this.EndFormula();
            var ctx = this.FormulaEditor.Context.Clone();
            _owner.ProjectHierarchy.FindAndSelectNode(ctx.Table.TreeNode);
            this.Table = ctx.Table;
            _owner.SwitchStateTo(MainFormView.Table);
            _grid.Focus();
            this.Select(AuxEditSelectionPreserve.r1, AuxEditSelectionPreserve.c1, AuxEditSelectionPreserve.r2, AuxEditSelectionPreserve.c2);
            this.FormulaEditor.RefIntervals = null;
        }

        public void CacheAuxEditSelection()
        {
            // Stores the body selection in the same AuxEditSelectionPreserve field the dialogs
            // use. A later RestoreAuxEditSelection reselects whatever was stored last, and both
            // methods do nothing without a table or grid.
            if (Table == null || _grid == null) return;
            AuxEditSelectionPreserve = _grid.BodySelection;
        }

        public void RestoreAuxEditSelection()
        {
            if (Table == null || _grid == null) return;
            _grid.Focus();
            this.Select(AuxEditSelectionPreserve.r1, AuxEditSelectionPreserve.c1, AuxEditSelectionPreserve.r2, AuxEditSelectionPreserve.c2);
        }

        public void BeginTitleFootAuxEdit()
        {
            // Pairs with EndTitleFootAuxEdit: the ribbon stays disabled while formula mode is on.
            Program.MainForm.CurrentEdition.Ribbon.Enabled = false;
            this.BeginFormula();
        }

        public void EndTitleFootAuxEdit()
        {
            // Unlike the dialog restores, RefIntervals is cleared before EndFormula. The table is
            // restored from the formula context and repopulated, but no cell selection is
            // restored.
            Program.MainForm.CurrentEdition.Ribbon.Enabled = true;
            this.FormulaEditor.RefIntervals = null;
            this.EndFormula();
            var ctx = this.FormulaEditor.Context.Clone();
            _owner.ProjectHierarchy.FindAndSelectNode(ctx.Table.TreeNode);
            this.Table = ctx.Table;
            this.PopulateTable();
            _owner.SwitchStateTo(MainFormView.Table);
            _grid.Focus();
        }

        public void SetBold(bool v)
        {
            if (IsTableLocked) return;
            // Same routing order as SetFontFamily: captions, then the title and foot editors, then
            // body cells.
            if (_isEditingHeaders)
            {
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.Bold = v;
                    col.UpdateCaptionStyle(capStyle);
                }
                PopulateEditingColumnHeaders();
                return;
            }
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetBold(v);
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetBold(v);
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            this.MutateCellStyle(cs => cs.Bold, v, true, true);
        }

        public void SetItalic(bool v)
        {
            // Same routing as SetBold, setting Italic instead.
            if (IsTableLocked) return;
            if (_isEditingHeaders)
            {
                for (int iCol = _grid.BodyCol; iCol <= _grid.BodyColSel; iCol++)
                {
                    Galtetro.Model.Column col = this.Table.Columns[iCol];
                    if (!CanEditColumn(col)) continue;
                    Galtetro.Model.CellStyle capStyle = col.CaptionStyle;
                    capStyle.Italic = v;
                    col.UpdateCaptionStyle(capStyle);
                }
                PopulateEditingColumnHeaders();
                return;
            }
            if (TitleEditor.IsEditing)
            {
                TitleEditor.SetItalic(v);
                return;
            }
            if (FootEditor.IsEditing)
            {
                FootEditor.SetItalic(v);
                return;
            }
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            this.MutateCellStyle(cs => cs.Italic, v, true, true);
        }

        /// <summary>
        /// 表格内容排序
        /// </summary>
        public void SortAscending()
        {
            // Sorts the model rows by the selected column, then rebuilds the grid rows with
            // PopulateRows. BeginUpdate and EndUpdate hold back grid redraws in between.
            if (IsTableLocked) return;
            if (_grid.BodyRow < 0) return;
            if (_grid.BodyCol < 0) return;
            _grid.BeginUpdate();
            Table.Columns[_grid.BodyCol].SortAscending();
            PopulateRows();
            _grid.EndUpdate();
        }
    }
}
