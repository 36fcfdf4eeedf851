/*
 * Paints and edits the body cells of a C1FlexGrid that shows a Table model. The owner-draw handler
 * maps each grid cell to its model cell and sets its text or glyph and its data map. It derives
 * back and fore colors from row roles, formulas, locks, validation results and per-cell control
 * overrides, sets font, alignment, margin and borders, and may draw a cancel-manual-input icon
 * itself. Before an edit starts, BodyBeforeEdit may refuse it and otherwise picks the editor;
 * BodySetupEditor then loads that editor's data type, format and starting value. When the
 * selection moves, the font, size, bold and italic commands follow the new top-left cell.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using C1.Win.C1FlexGrid;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using FormatTypeEnum = C1.Win.C1Input.FormatTypeEnum;
using CellStyle = C1.Win.C1FlexGrid.CellStyle;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        /// <summary>
        /// Owner-draw entry point. An ArgumentOutOfRangeException is dropped without logging, which
        /// leaves the grid's default drawing for that cell. Any other exception is logged rather
        /// than allowed to escape into the grid's paint loop.
        /// </summary>
        private void _grid_BodyOwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            try
            {
                BodyOwnerDrawCell_Style(e);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex);
            }
        }
        /// <summary>
        /// Builds a per-cell style and fills e.Text and e.Image. e.Row and e.Col are body-relative;
        /// the icon code adds Rows.Fixed and Cols.Fixed to get grid coordinates. Back color is
        /// chosen by a cascade of checks, so later checks override earlier ones and their order
        /// matters.
        /// </summary>
        private void BodyOwnerDrawCell_Style(OwnerDrawCellEventArgs e)
        {
            if (Table == null) return;   //如果工作表为空
            try
            {
                Cell cell;
                
                // In header-editing mode, grid row 0 shows the column caption and every later grid
                // row is shifted by one, so grid row 3 shows Table row 2.
                if (_isEditingHeaders)
                {
                    if (e.Row == 0)
                    {
                        e.Text = Table.Columns[e.Col].CaptionDisplay;
                        return;
                    }
                    cell = Table[e.Row - 1, e.Col];
                }
                else
                {
                    cell = Table[e.Row, e.Col];
                }
                // StyleNew is the cell's own style, created if needed, so everything set below
                // applies to this cell only.
                CellStyle style = _grid.BodyGetCell(e.Row, e.Col).StyleNew;

                Type cellDataType = cell.DisplayDataType;
                // A bool display type is not passed to the style; the bool formats are rendered
                // through images or a DataMap further down.
                style.DataType = cellDataType == typeof (bool) ? null : cellDataType;
                DataFormat displayFormat = cell.DisplayFormat;
                // Read now and used only at the end to decide whether to draw the
                // cancel-manual-input icon.
                bool isExistManualInputValue = cell.IsExistManualInputValue;
                // Only a value equal to boxed true draws the checked glyph; null or any other
                // value draws unchecked. The text is cleared so only the image shows.
                if (displayFormat.FormatType == DataFormatType.SingleChoice)
                {
                    e.Text = string.Empty;
                    e.Image = true.Equals(cell.Value) ? _grid.Glyphs[GlyphEnum.Checked] : _grid.Glyphs[GlyphEnum.Unchecked];
                    style.ImageAlign = C1FlexGridEx.ToImageAlign(cell.DisplayAlign);
                }
                else if (displayFormat.FormatType == DataFormatType.SimpleSwitchChoice)
                {
                    e.Text = string.Empty;
                    e.Image =
                        (true.Equals(cell.Value) ? Resources.On : Resources.Off);
                    style.ImageAlign = C1FlexGridEx.ToImageAlign(cell.DisplayAlign);
                }
                else
                {
                    // A cell with attachments shows an attachment image and a count instead of its
                    // value. With top alignment, two newlines push the text below the image; with
                    // 3 attachments the text is "(3个附件)".
                    if (Table.CellPropManager.TryGetAttachments(cell, out var attachments))
                    {
                        e.Image = Resources.CellAttachment;
                        e.Text = (cell.DisplayAlign == CellTextAlign.Top ? "\n\n" : "") + $"({attachments.Attachments.Count}个附件)";
                        style.ImageAlign = C1FlexGridEx.ToImageAlign(cell.DisplayAlign);
                    }
                    else
                    {
                        //获取值
                        e.Text = cell.GetDisplayValue(true);                    
                    }
                }
                // Logical, Logical2 and MaleFemale map bool values to labels taken from the
                // format. The other listed formats and YesNo clear the map. Any format not listed
                // keeps whatever DataMap the style already has.
                switch (displayFormat.FormatType)
                {
                    case DataFormatType.General:
                    case DataFormatType.Number:
                    case DataFormatType.Int:
                    case DataFormatType.Float:
                    case DataFormatType.Percent:
                    case DataFormatType.Currency:
                    case DataFormatType.LeftRightCurrency:
                    case DataFormatType.ErrorTip:
                    case DataFormatType.SingleChoice:
                    case DataFormatType.JSFormula:
                    case DataFormatType.SimpleSwitchChoice:
                    case DataFormatType.SingleChoice2:
                    case DataFormatType.Hyperlink:
                    case DataFormatType.Image:
                    case DataFormatType.Rating:
                    case DataFormatType.Signature:
                        style.DataMap = null;
                        break;
                    case DataFormatType.Logical:
                    case DataFormatType.Logical2:
                    case DataFormatType.MaleFemale:
                        style.DataMap = cell.DisplayFormat.GetFormatDictForBool();
                        break;
                    case DataFormatType.YesNo:
                        style.DataMap = null;
                        break;
                }
                // A highlighted (selected) cell keeps the highlight back color and skips the whole
                // color cascade below.
                if (e.Style.Name == _grid.Styles.Highlight.Name)
                {
                    style.BackColor = _grid.Styles.Highlight.BackColor;
                }
                else
                {
                    // Color.Transparent has RGB 255,255,255, so the white test below also passes
                    // for the transparent color that GetBackColor returns. A cell with a non-white
                    // back color skips the cascade and keeps its own color.
                    style.BackColor = GetBackColor();

                    //后台是白色的时候
                    if (Util.RgbEquals(style.BackColor, Color.White))
                    {
                        if (cell.HasFormula)  //设置公式单元格
                        {
                            // A cell with its own formula gets the formula color darkened by 0.08,
                            // which keeps it apart from cells that only follow a column formula.
                            style.BackColor = TableStyle.FormalaColor.DarkenColor(0.08); //公式单元格样式
                        }
                        else
                        {
                            // Column-formula cells: with a manual value where manual input is
                            // allowed they show white; allowed but still formula-driven they get
                            // AllowManualInputFormulaColor; otherwise FormalaColor.
                            if (cell.HasColumnFormula())
                            {
                                if (cell.IsExistManualInputValue && cell.IsAllowManualInputOnFormula)
                                {
                                    style.BackColor = Color.White;
                                }
                                else
                                {
                                    if (cell.IsAllowManualInputOnFormula)
                                    {
                                        style.BackColor = TableStyle.AllowManualInputFormulaColor;
                                    }
                                    else
                                    {
                                        style.BackColor = TableStyle.FormalaColor;
                                    }
                                }
                            }
                            else if (cell.Row.Role == RowRole.AUTO_TOTAL || cell.Row.Role == RowRole.USER_TOTAL ||
                                (cell.Column.ConsolidateAttributes != null && cell.Column.ConsolidateAttributes.Role != ConsolidateRole.Normal) ||
                                cell.TryGetHeaderCellFormulaCell(out _) || cell.Column.CrossAttributes.Role != CrossRole.Normal)
                            {
                                // Total rows, consolidate or cross columns with a non-normal role,
                                // and cells under a header-cell formula get the formula color even
                                // though the cell has no formula of its own.
                                style.BackColor = TableStyle.FormalaColor; //汇总角色
                            }
                        }

                        // Row-role colors override the formula colors above. isSpecial marks
                        // AMONG, MINUS and total rows, whose manually overridden cells fall back
                        // to white. FIXED rows are not marked, so they keep RowFixedColor even
                        // with a manual value.
                        bool isSpecial = false;
                        if (cell.Row.Role == RowRole.AMONG)
                        {
                            isSpecial = true;
                            style.BackColor = TableStyle.RowAmongColor; //中计行
                        }
                        else if (cell.Row.Role == RowRole.MINUS)
                        {
                            isSpecial = true;
                            style.BackColor = TableStyle.RowMinusColor; //减计行
                        }
                        else if (cell.Row.Role == RowRole.AUTO_TOTAL || cell.Row.Role == RowRole.USER_TOTAL) //合计行
                        {
                            isSpecial = true;
                            style.BackColor = TableStyle.RowTotalColor;
                        }
                        else if (cell.Row.Role == RowRole.FIXED)
                        {
                            style.BackColor = TableStyle.RowFixedColor;
                        }
                        if (isSpecial && cell.IsExistManualInputValue && cell.IsAllowManualInputOnFormula)
                        {
                            style.BackColor = Color.White;
                        }

                        // Any lock source overrides every earlier color: a locked display value, a
                        // row or column that cannot be edited, a locked row, a control-locked
                        // cell, or a row that the control formula does not allow to be edited.
                        if (cell.DisplayLocked != 0 || !CanEditRow(cell.Row) || cell.Row.IsLocked || !CanEditColumn(cell.Column)
                            || Table.ControlLockCells.Contains(cell)
                            || !Table.IsControlFormulaAllowEditRow(cell.Row)
                            ) //锁定后设区单元格后台
                        {
                            style.BackColor = TableStyle.LockAreaColor;
                        }
                        if (cell.Row.Role == RowRole.SMART_ZERO)
                        {
                            // SMART_ZERO rows take the fixed-style back color, even over the lock
                            // color.
                            style.BackColor = _grid.Styles[CellStyleEnum.Fixed].BackColor;
                        }
                        // Validation tint is applied only while helper tooltips are shown and
                        // results exist for this table's tree node. The cell matches if it is a
                        // listed cell, lies inside a listed range by row and column index, is in a
                        // listed column, or lies below a header cell within its span. For example,
                        // a header cell in row 2 whose last header row is 5 covers rows 3 to 5.
                        if (Program.MainForm.ShowHelperTooltip && Program.MainForm.TableValidationResults.TryGetValue(Table.TreeNode, out TableValidationInfo ruleResult))
                        {
                            var countCells = ruleResult.Cells.Where(t => t.Item1 == Table[e.Row, e.Col]);
                            var rangeOperands = ruleResult.Ranges.Where(t => e.Row >= t.Item1.TopLeft.Row.Index && e.Col >= t.Item1.TopLeft.Column.Index && e.Row <= t.Item1.BottomRight.Row.Index && e.Col <= t.Item1.BottomRight.Column.Index);
                            var columns = ruleResult.Columns.Where(t => t.Item1.Index == e.Col);
                            var headerCells = ruleResult.HeaderCells.Where(t => t.Item1.Column.Index == e.Col && t.Item1.Row.Index < e.Row && t.Item1.GetHeaderLastRow() >= e.Row);
                            if (countCells.Any() || rangeOperands.Any() || columns.Any() || headerCells.Any())
                            {
                                // A single failed rule among all matches gives the fail color; the
                                // pass color is used only when every matching rule passed.
                                if (countCells.Any(t => !t.Item2.Passed) || rangeOperands.Any(t => !t.Item2.Passed) || columns.Any(t => !t.Item2.Passed) || headerCells.Any(t => !t.Item2.Passed))
                                {
                                    style.BackColor = TableStyle.CheckFailColor;
                                }
                                else
                                {
                                    style.BackColor = TableStyle.CheckPassColor;
                                }
                            }
                        }

                        // An explicit back color set by a control has the last word over
                        // everything in the cascade.
                        if (cell.Row.Table.ControlBackColorCells.TryGetValue(cell, out var color))
                        {
                            style.BackColor = color;
                        }
                    }
                }

                if (e.Style.Name == _grid.Styles.Highlight.Name)
                {
                    style.ForeColor = _grid.Styles.Highlight.ForeColor;
                }
                else
                {
                    // Warning cells take precedence over remind cells. In both cases the text is
                    // blanked unless _warningTextIsShown, so only the color change remains
                    // visible.
                    if (Table.ControlWarningCells.Contains(cell))
                    {
                        style.ForeColor = _warningTextColor;

                        if (!_warningTextIsShown)
                        {
                            e.Text = string.Empty;
                        }
                    }
                    else if (Table.ControlRemindCells.Contains(cell))
                    {
                        style.ForeColor = _remindTextColor;

                        if (!_warningTextIsShown)
                        {
                            e.Text = string.Empty;
                        }
                    }
                    else
                    {
                        style.ForeColor = cell.DisplayForeColor;
                    }

                    // An explicit control fore color overrides the warning, remind and display
                    // colors.
                    if (Table.ControlForeColorCells.TryGetValue(cell, out var color))
                    {
                        style.ForeColor = color;
                    }
                }

                style.Font = cell.GetFont();
                style.TextAlign = C1FlexGridEx.ToTextAlign(cell.DisplayAlign);

                // Only the left margin comes from the cell. A copy is changed and assigned back,
                // so the other margins keep the style's values.
                Margins margins = (Margins)style.Margins.Clone();
                margins.Left = cell.DisplayMargin;
                style.Margins = margins;

                // Only string values wrap; numbers, dates and other types stay on one line.
                style.WordWrap = cell.Value is string;

                #region 设置单元格网格线

                style.Border.Color = _grid.Styles.Normal.Border.Color;
                // Border width is 0 when the body line style is None. The last column draws
                // horizontal lines only, so no vertical line appears at the right edge.
                style.Border.Width = Table.BorderStyle.BodyLine == LineStyle.None ? 0 : 1;
                if (e.Col == Table.Columns.Count - 1)
                {
                    style.Border.Direction = BorderDirEnum.Horizontal;
                }
                else
                {
                    style.Border.Direction = BorderDirEnum.Both;
                }

                #endregion
                // The style must be assigned before the icon branch, because DrawCell below paints
                // with e.Style.
                e.Style = style;
                // The icon shows only for a cell with a manual value over a cell or column formula
                // that is in the current selection, editable, and for which
                // ShouldApplyColumnFormula holds. Selection and cell rectangles use grid
                // coordinates, so the fixed rows and columns are added.
                if (isExistManualInputValue)
                {
                    if (cell.HasFormula || cell.Column.HasFormula)
                    {
                        if (_grid.Selection.Contains(e.Row + _grid.Rows.Fixed, e.Col + _grid.Cols.Fixed)
                            && CanEditCell(cell, IsTableExistFillFormula(), false)
                            && cell.ShouldApplyColumnFormula())
                        {
                            Rectangle cellRect = _grid.GetCellRect(e.Row + _grid.Rows.Fixed, e.Col + _grid.Cols.Fixed);
                            Rectangle cancelManualInputIconArea = GetCancelManualInputIconArea(cellRect, out bool isNotExistIconArea);
                            if (!isNotExistIconArea)
                            {
                                // The cell is painted fully first, then an optional hover
                                // background, then the icon. Handled is set so the grid does not
                                // paint over it. The hover area grows by 2 pixels on each side: an
                                // icon area of 16x16 at (100,40) gives a 20x20 fill at (98,38),
                                // darkened by 0.1.
                                e.DrawCell(DrawCellFlags.All);
                                if (_isMouseOverCancelManualInputIcon)
                                {
                                    var rectangle = new Rectangle(cancelManualInputIconArea.X - 2,
                                                                  cancelManualInputIconArea.Y - 2,
                                                                  cancelManualInputIconArea.Width + 4,
                                                                  cancelManualInputIconArea.Height + 4);
                                    _cancelManualInputBackgroundBrush.Color = style.BackColor.DarkenColor(0.1);
                                    e.Graphics.FillRectangle(_cancelManualInputBackgroundBrush, rectangle);
                                }
                                e.Graphics.DrawImage(Resources.CancelManualInput,
                                                     cancelManualInputIconArea.X,
                                                     cancelManualInputIconArea.Y);
                                e.Handled = true;
                            }
                        }
                    }
                }
                // A display back color whose ARGB is -1 (all four channels 0xFF) is turned into
                // Transparent.
                Color GetBackColor()
                {
                    Color backColor = cell.DisplayBackColor;

                    if (backColor.ToArgb() == -1)
                    {
                        return Color.Transparent;
                    }

                    return backColor;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }
        /// <summary>
        /// True when at least one column has a fill formula. The result is passed to CanEditCell on
        /// each check.
        /// </summary>
        private bool IsTableExistFillFormula()
        {
            return Table.Columns.Any(u => u.IsExistFillFormula);
        }
        /// <summary>
        /// Runs before the grid opens an editor. A null Table returns without cancelling, but any
        /// edit while the project is syncing is cancelled. Exceptions after that point are
        /// swallowed, and the edit then goes ahead with whatever editor the style already had.
        /// </summary>
        private void _grid_BodyBeforeEdit(object sender, RowColEventArgs e)
        {
            if (_isEditingHeaders)
            {
                return;
            }
            if (Table == null)  //用于认证工具中的预览
            {
                return;
            }
            if (Program.MainForm.IsInSyncingProject)
            {
                e.Cancel = true;
                return;
            }
            try
            {
                // Header mode has already returned, so cell1 and cell below point at the same
                // model cell.
                var cell1 = Table[e.Row, e.Col];
                if (!CanEditCell(cell1, IsTableExistFillFormula(), false))
                {
                    e.Cancel = true;
                    return;
                }
                var cell = Table[_isEditingHeaders ? e.Row - 1 : e.Row, e.Col];
                if (cell == null)
                {
                    return;
                }

                // The checkbox and switch formats are drawn as images and are not edited through
                // an editor, so the edit is cancelled.
                if (cell.DisplayFormat.FormatType == DataFormatType.SingleChoice ||
                    cell.DisplayFormat.FormatType == DataFormatType.SimpleSwitchChoice)
                {
                    e.Cancel = true;
                    return;
                }

                // The model value is copied into the grid first, so the editor opens on the stored
                // value rather than on the displayed text.
                _grid.BodySetData(e.Row, e.Col, cell.Value);
                DataFormat displayFormat = cell.DisplayFormat;
                CellStyle style = _grid.BodyGetCell(e.Row, e.Col).StyleNew;
                // Both drop-downs' converters are cleared first, so a DateYearMonth converter set
                // for an earlier cell does not carry over. Which drop-down is used depends on
                // whether the combo-list formula defines an input list.
                if (displayFormat.HasComboList)
                {
                    InputListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = null;
                    ListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = null;
                    FormulaEvaluator formulaEvaluator = new FormulaEvaluator(displayFormat.ComboList);
                    if (formulaEvaluator.HasInputList())
                    {
                        style.Editor = InputListDropDown.DropDown;
                    }
                    else
                    {
                        style.Editor = ListDropDown.DropDown;
                    }

                    //如果时间格式的控件，设置取值特种处理
                    if (cell.DisplayDataType == typeof(DateYearMonth))
                    {
                        InputListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = ConvertDropDownListValueToDateYearMonthValue;
                        ListDropDown.DropDown.ConvertEditorInputValueToOwnerCotrolNeedValue = ConvertDropDownListValueToDateYearMonthValue;
                    }
                }
                else if (cell.DisplayDataType == typeof(DateTime) || cell.DisplayDataType == typeof(DateYearMonth))
                {
                    // DateTime and DateYearMonth cells without a combo list share _dateEdit. Its
                    // edit format comes from the cell's display format.
                    style.Editor = _dateEdit;
                    _dateEdit.EditFormat.CustomFormat = cell.DisplayFormat.GetFormatString();
                }
                else if (cell.DisplayDataType == typeof(TimeSpan))
                {
                    style.Editor = _timeEdit;
                }
                else
                {
                    // A null editor leaves the grid to use its built-in text editor.
                    style.Editor = null;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// A null value or a string that DateTime.TryParse rejects gives a default DateYearMonth.
        /// Only a parsed DateTime is wrapped.
        /// </summary>
        private object ConvertDropDownListValueToDateYearMonthValue(object value)
        {
            if (value == null)
            {
                return new DateYearMonth();
            }

            if (DateTime.TryParse(value.ToString(), out var dateTime))
            {
                return new DateYearMonth(dateTime);
            }

            return new DateYearMonth();
        }

        /// <summary>
        /// Only the top-left cell of the new range drives the toolbar. The bounds check skips
        /// negative indexes and ranges past the table, and any failure while updating the commands
        /// is ignored.
        /// </summary>
        private void _grid_BodyAfterRowColChange(object sender, RangeEventArgs e)
        {
            if (Table == null)
            {
                return;
            }
            try
            {
                if (e.NewRange.r1>=0 &&e.NewRange.c1>=0 && e.NewRange.r1 < Table.Rows.Count && e.NewRange.c1 < Table.Columns.Count)
                {
                    var cell = Table[e.NewRange.r1, e.NewRange.c1];
                    AppCommands.TableFont.FontSelector.SelectFontFamily(cell.DisplayFontFamily);
                    AppCommands.TableFontSize.FontSizeSelector.SelectFontSize(cell.DisplayFontSize);
                    AppCommands.Bold.IsPressed = cell.DisplayBold;
                    AppCommands.Italic.IsPressed = cell.DisplayItalic;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// After h is turned into H (24-hour), the display format becomes customFormat.
        /// customEditFormat escapes every character other than H, m and s with a backslash, so they
        /// become literals in the edit mask. For example, "hh:mm" gives "HH:mm" and "HH\:mm".
        /// </summary>
        public static void ConvertCellTimeDisplayFormatToTimeEditorFormat(string formatString, out string customFormat,
                                                                          out string customEditFormat)
        {
            formatString = formatString.Replace("h", "H");
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < formatString.Length; i++)
            {
                char c = formatString[i];
                switch (c)
                {
                    case 'h':
                    case 'H':
                    case 'm':
                    case 's':
                        builder.Append(c);
                        continue;
                }
                builder.Append(@"\").Append(c);
            }
            customEditFormat = builder.ToString();
            customFormat = formatString;
        }
        
        /// <summary>
        /// Runs after BodyBeforeEdit has chosen the editor and sets that editor up for the current
        /// cell. The branches are tested in order, so the list drop-down case wins even for date
        /// and time cells. The input-list drop-down and cells of other types get no setup here.
        /// </summary>
        private void _grid_BodySetupEditor(object sender, RowColEventArgs e)
        {
            if (_isEditingHeaders)
            {
                return;
            }
            Cell cell = Table[e.Row, e.Col];
            if (_grid.Editor == ListDropDown.DropDown)
            {
                ListDropDown.DropDown.DataType = typeof(string); //添加这个代码防止选择后显示数据
            }
            else if (cell.DisplayDataType == typeof(DateTime))
            {
                _dateEdit.FormatType = FormatTypeEnum.CustomFormat;
                _dateEdit.DataType = typeof(DateTime);
                // An empty value opens the date editor on today's date; otherwise it keeps the
                // value the grid passes in.
                if (string.IsNullOrEmpty(cell.Value?.ToString()))
                {
                    _dateEdit.Value = DateTime.Now.Date;
                }
                _dateEdit.CustomFormat = cell.DisplayFormat.GetFormatString();
            }
            else if (cell.DisplayDataType == typeof(TimeSpan))
            {
                // A time cell is edited through a DateTime. An empty value starts at now. A
                // TimeSpan is placed on a fixed day keeping hours, minutes and seconds, so
                // 1.02:30:00 opens as 02:30:00 and the days are dropped. Any other value is parsed
                // as a DateTime, falling back to now.
                _timeEdit.DataType = typeof(object);
                _timeEdit.FormatType = FormatTypeEnum.CustomFormat;
                _timeEdit.EditFormat.FormatType = FormatTypeEnum.CustomFormat;
                if (string.IsNullOrEmpty(cell.Value?.ToString()))
                {
                    _timeEdit.Value = DateTime.Now;
                }
                else
                {
                    if (cell.Value is TimeSpan ts)
                    {
                        _timeEdit.Value = new DateTime(2000, 1, 1, ts.Hours, ts.Minutes, ts.Seconds);
                    }
                    else
                    {
                        if (DateTime.TryParse(cell.Value?.ToString(), out var dt))
                        {
                            _timeEdit.Value = dt;
                        }
                        else
                        {
                            _timeEdit.Value = DateTime.Now;
                        }
                    }

                }
                // The data type is switched to DateTime only after the starting value is assigned.
                _timeEdit.DataType = typeof(DateTime);

                ConvertCellTimeDisplayFormatToTimeEditorFormat(cell.DisplayFormat.GetFormatString(),
                                                               out string customFormat, out string customEditFormat);
                _timeEdit.CustomFormat = customFormat;
                _timeEdit.EditFormat.CustomFormat = customEditFormat;
            }
            else if (cell.DisplayDataType == typeof(DateYearMonth))
            {
                // A DateYearMonth cell is edited as a DateTime. The value comes from the wrapped
                // date, then from a parsed string, and otherwise from today's date; only the date
                // part is kept.
                _dateEdit.DataType = typeof(DateTime);

                DateTime dt;
                var temp = cell.Value?.ToString();
                if (string.IsNullOrEmpty(temp))
                {
                    dt = DateTime.Now.Date;
                }
                else
                {
                    if (cell.Value is DateYearMonth dateYearMonth)
                    {
                        dt = dateYearMonth.Date;
                    }
                    else
                    {
                        if (DateTime.TryParse(temp, out var dtTemp))
                        {
                            dt = dtTemp.Date;
                        }
                        else
                        {
                            dt = DateTime.Now.Date;
                        }
                    }
                }

                _dateEdit.Value = dt;

                _dateEdit.CustomFormat = cell.DisplayFormat.GetFormatString();
            }
            // Every setup path that reaches this point, including the list drop-down path, resets
            // SkipTextChanged to false.
            ListDropDown.SkipTextChanged = false;
        }
    }
}
