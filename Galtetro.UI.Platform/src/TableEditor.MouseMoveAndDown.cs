  /*
   * Handles pointer movement, presses, scrolling and owner-drawing for the table editor's grid.
   * Each mouse move hit-tests the pointer, picks a cursor and records hover state in shared
   * fields: the cancel-manual-input icon, the column-header edit and more-menu icons, the fill
   * handle and pending resize drags. The BeforeMouseDown and MouseDown handlers later read those
   * fields to cancel the grid's own handling and act instead, by clearing manual inputs, toggling
   * checkbox cells through commands, opening header editing, or starting a fill or resize.
   * Scrolling clears leftover styles on cells that left view and caches the scroll position per
   * table. The OwnerDrawCell helpers adjust row numbers, borders, lock and warning images and
   * header colours as each cell is drawn.
   */
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using C1.C1Excel;
  using C1.Win.C1SuperTooltip;
  using Galtetro.DTO;
  using Galtetro.UI.Controls;
  using Galtetro.Model;
  using C1.Win.C1FlexGrid;
  using CellImage = C1.Win.C1FlexGrid.CellImage;
  using Util = C1.Win.C1FlexGrid.Util;
  using Row = Galtetro.Model.Row;
  using Column = Galtetro.Model.Column;

  namespace Galtetro.UI.Platform
  {
      public partial class TableEditor : ISetTheme
      {
          /// <summary>
          /// Acts only while column headers are being edited. In that mode the grid has a single
          /// header row, so a body click at grid row R selects table row R - 1. A click on empty
          /// space below the header also ends editing. A click on row 0 keeps editing going.
          /// </summary>
          void MouseClick_ColHeader(MouseEventArgs e)
          {
              if (_isEditingHeaders)
              {
                  var hitTest = _grid.HitTest();
                  if (hitTest.Type == HitTestTypeEnum.Cell && hitTest.Row > 0)//离开编辑状态（点击列表头）
                  {
                      EndEditColHeaders();
                      // Example: with one fixed column, a click at grid row 4, column 3 selects
                      // table row 3, column 2.
                      Select(hitTest.Row - 1, hitTest.Column - _grid.Cols.Fixed);
                  }
                  else if (hitTest.Type == HitTestTypeEnum.None && hitTest.Row != 0)//离开编辑状态
                  {
                      EndEditColHeaders();
                  }
              }
          }

          /// <summary>
          /// Reacts only when the last mouse move set _isMouseOverCancelManualInputIcon, and no
          /// editor, lock or format brush is active. A left press on a cell then clears manual
          /// inputs across the selection and sets e.Cancel, which stops the grid from handling the
          /// press and makes _grid_BeforeMouseDown skip its later handlers.
          /// </summary>
          void BeforeMouseDown_OnCellIconResponseClickEvent(BeforeMouseDownEventArgs e)
          {
              if (!_isMouseOverCancelManualInputIcon) return;
              if (Table == null) return;
              if (IsTableLocked) return;
              if (FormulaEditor.IsEditing) return;
              if (ValidationEditor.IsEditing) return;
              if (AuxEditor.IsEditing) return;
              if (LedgerCollectFormulaEditor.IsEditing) return;
              if (ChartEditor.IsEditingFormula) return;
              if (_isFormatBrushing) return;
              if (e.Button == MouseButtons.Left)
              {
                  var hitTest = _grid.HitTest(e.X, e.Y);
                  var hitTestType = hitTest.Type;
                  switch (hitTestType)
                  {
                      case HitTestTypeEnum.Cell:
                          if (_isMouseOverCancelManualInputIcon)
                          {
                              CancelSelectRangeManualInputValue();
                              e.Cancel = true;
                          }
                          break;
                  }
              }
          }

          /// <summary>
          /// Clears the manual-input override from every cell in the body selection that has one,
          /// allows manual input over its formula, and passes CanEditCell. The cell value is reset
          /// to an empty string. The updates run inside a batch, the table is recalculated only if
          /// at least one cell changed, and the grid is always repainted.
          /// </summary>
          void CancelSelectRangeManualInputValue()
          {
              var hasChanged = false;
              var cr = _grid.BodySelection;
              Table.BeginBatchUpdateValue();
              // Computed once before the loops because the same answer applies to every cell
              // checked.
              var isTableExistFillFormula = IsTableExistFillFormula();
              for (var row = cr.TopRow; row <= cr.BottomRow; row++)
              {
                  for (var col = cr.LeftCol; col <= cr.RightCol; col++)
                  {
                      var cell = Table[row, col];
                      if (cell.IsExistManualInputValue && cell.IsAllowManualInputOnFormula && CanEditCell(cell, isTableExistFillFormula))
                      {
                          cell.IsExistManualInputValue = false;
                          cell.UpdateValue(string.Empty);
                          hasChanged = true;
                      }
                  }
              }
              Table.EndBatchUpdateValue();
              if (hasChanged) CalcCurrentTable();
              _grid.Invalidate();
          }

          /// <summary>
          /// Places the icon 2 pixels in from the cell's top-left corner, sized like the
          /// CancelManualInput image. isIconOutOfRange is set when the icon plus a 2-pixel margin
          /// on each side reaches the cell's right or bottom edge. Example with a 16-pixel-wide
          /// image: a cell at X=100 with Right=118 gives 102-2+16+4 = 120 &gt;= 118, so it is out
          /// of range. With Right=121 the icon fits. The same test runs on the height.
          /// </summary>
          Rectangle GetCancelManualInputIconArea(Rectangle cellRect, out bool isIconOutOfRange)
          {
              Rectangle iconRect = new Rectangle(cellRect.X + 2, cellRect.Y + 2,
                                                 Properties.Resources.CancelManualInput.Width,
                                                 Properties.Resources.CancelManualInput.Height);
              isIconOutOfRange = false;
              if (iconRect.X - 2 +
                  Properties.Resources.CancelManualInput.Width + 4 >= cellRect.Right ||
                  iconRect.Y - 2 +
                  Properties.Resources.CancelManualInput.Height + 4 >= cellRect.Bottom)
              {
                  isIconOutOfRange = true;
              }
              return iconRect;
          }

          /// <summary>
          /// Runs on every pointer move and keeps cursor and hover flags current for the mouse-down
          /// handlers. The cancel-icon flag is cleared first, so every early return leaves it
          /// false. The earlier value is compared at the end to decide whether to repaint.
          /// </summary>
          void _grid_MouseMove(object sender, MouseEventArgs e)
          {
              try
              {
                  bool bPreMouseOverCancelManualInputIcon = _isMouseOverCancelManualInputIcon;
                  _isMouseOverCancelManualInputIcon = false;
                  if (Table == null) return;
                  if (_isFormatBrushing) return;
                  if (_isFilling) return;
                  HitTestInfo hitTest = _grid.HitTest(e.Location);
                  // While headers are edited, only row 0 gets the table cursor, and all other
                  // cursor and hover logic is skipped.
                  if (_isEditingHeaders)
                  {
                      if (hitTest.Row == 0)
                      {
                          _grid.Cursor = CursorTable;
                      }
                      return;
                  }

                  // A resize armed by MouseDown_StartResizing becomes a drag only after the
                  // pointer moves past the system drag threshold from the press point. Example
                  // with a threshold height of 4: a press at Y=50 followed by a move to Y=54 gives
                  // 4, which is not greater, so nothing starts; a move to Y=55 starts the drag.
                  if (_isRowResizingMouseDown && !_isRowResizingStartedDragging)
                  {
                      if (Math.Abs(e.Location.Y - _mouseDownLocation.Y) > SystemInformation.DragSize.Height)
                          _isRowResizingStartedDragging = true;
                  }
                  if (_isColumnResizingMouseDown && !_isColumnResizingStartedDragging)
                  {
                      if (Math.Abs(e.Location.X - _mouseDownLocation.X) > SystemInformation.DragSize.Width)
                          _isColumnResizingStartedDragging = true;
                  }
                  // Once a row or column drag is under way, the grid is repainted on every move.
                  if (_isRowResizingStartedDragging || _isColumnResizingStartedDragging)
                  {
                      _grid.Invalidate();
                  }

                  // Stores the hovered header's grid column, or -1. The header icon hit tests
                  // compare against _mouseHeaderCol, so icons react only on the hovered column.
                  if (hitTest.Type == HitTestTypeEnum.ColumnHeader) MouseHeaderCol = hitTest.Column;
                  else MouseHeaderCol = -1;

                  switch (hitTest.Type)
                  {
                      case HitTestTypeEnum.Cell:
                          // Grid coordinates become table coordinates by subtracting the fixed
                          // rows and columns.
                          Cell cell = Table[hitTest.Row - _grid.Rows.Fixed, hitTest.Column - _grid.Cols.Fixed];
                          bool isCellHasComboListTemplate = cell.DisplayFormat.HasComboList;
                          // Over the fill handle of the selection, the cross cursor is shown and
                          // _isStartingMouseDownFill is set for MouseDown_StartFill to consume.
                          // Cells with a combo list never start a fill.
                          if (ShouldStartMouseDownFill(e) && !isCellHasComboListTemplate)
                          {
                              _grid.Cursor = CursorCross;
                              _isStartingMouseDownFill = true;
                          }
                          else
                          {
                              // The cancel icon is tested only when no fill is pending and the
                              // cell has a manual value that may be cleared over its formula. If
                              // the pointer is inside an icon that fits the cell, the flag is set
                              // and the switch ends with an arrow cursor.
                              if (!_isStartingMouseDownFill && cell.IsExistManualInputValue && cell.IsAllowManualInputOnFormula && CanEditCell(cell, IsTableExistFillFormula()))
                              {
                                  Rectangle cellRect = _grid.GetCellRect(hitTest.Row, hitTest.Column);
                                  bool isIconOutOfRange = false;
                                  var iconRect = GetCancelManualInputIconArea(cellRect, out isIconOutOfRange);
                                  if (!isIconOutOfRange && iconRect.Contains(hitTest.X, hitTest.Y))
                                  {
                                      _isMouseOverCancelManualInputIcon = true;
                                      _grid.Cursor = Cursors.Arrow;
                                      break;
                                  }
                              }
                              // Checkbox cells and combo-list cells get an arrow cursor.
                              if (cell.DisplayDataType == typeof(bool) || isCellHasComboListTemplate)
                              {
                                  _grid.Cursor = Cursors.Arrow;
                              }
                              else if (cell.Row.Role == RowRole.Head)
                              {
                                  // Head-role rows show the column-header cursor unless a header
                                  // cell selection is in progress.
                                  if (_isSelectingHeaderCell)
                                  {
                                      _grid.Cursor = CursorTable;
                                  }
                                  else
                                  {
                                      _grid.Cursor = CursorColumnHeader;
                                  }
                              }
                              else
                              {
                                  _grid.Cursor = CursorTable;
                              }
                              // Clears a pending fill once the pointer is off the handle, so a
                              // later press elsewhere does not start filling.
                              _isStartingMouseDownFill = false;
                          }
                          break;
                      case HitTestTypeEnum.ColumnHeader:
                          // Column 0 holds the row numbers drawn by OwnerDrawCell_Number, so it
                          // gets the plain table cursor.
                          if (hitTest.Column == 0)
                          {
                              _grid.Cursor = CursorTable;
                          }
                          else
                          {
                              Column column = Table.Columns[hitTest.Column - _grid.Cols.Fixed];
                              // The header icons respond only in table view with no auxiliary,
                              // formula or chart editor active, the table unlocked and schema
                              // permission granted. Otherwise only the header cursor is shown.
                              if (
                                  Program.MainForm.State.ViewKind == MainFormView.Table &&
                                  hitTest.Column > 0 &&
                                  !AuxEditor.IsEditing &&
                                  !TitleEditor.AuxEditor.IsEditing &&
                                  !FootEditor.AuxEditor.IsEditing &&
                                  !FormControlFormula.IsEditing &&
                                  !IsTableLocked &&
                                  !LedgerCollectFormulaEditor.IsEditing &&
                                  !ChartEditor.IsEditingFormula &&
                                  HasSchemaPermission())
                              {
                                  // Records whether either icon hover flag flipped, so the grid
                                  // repaints only on enter or leave transitions and not on every
                                  // move.
                                  bool isShowImageStateUpdate = false;
                                  Cursor showCursor = Cursors.Arrow;

                                  // The edit icon's hover state is updated only for columns that
                                  // may be edited and aren't locked.
                                  if (CanEditColumn(column) && !column.IsLocked)
                                  {
                                      if (IsPointInStartEditingColHeaderImageRect(e.Location, hitTest.Column))
                                      {
                                          if (!_isMouseInStartEditingColHeaderImageRect)
                                          {
                                              _isMouseInStartEditingColHeaderImageRect = true;
                                              isShowImageStateUpdate = true;
                                          }
                                      }
                                      else
                                      {
                                          if (_isMouseInStartEditingColHeaderImageRect)
                                          {
                                              _isMouseInStartEditingColHeaderImageRect = false;
                                              isShowImageStateUpdate = true;
                                          }
                                      }
                                  }

                                  if (IsPointInColHeaderShowMoreMenuImageRect(e.Location, hitTest.Column))
                                  {
                                      if (!_isMouseInColHeaderShowMoreMenuImageRect)
                                      {
                                          _isMouseInColHeaderShowMoreMenuImageRect = true;
                                          isShowImageStateUpdate = true;
                                      }
                                  }
                                  else
                                  {
                                      if (_isMouseInColHeaderShowMoreMenuImageRect)
                                      {
                                          _isMouseInColHeaderShowMoreMenuImageRect = false;
                                          isShowImageStateUpdate = true;
                                      }
                                  }

                                  // An arrow cursor over either icon marks it as clickable.
                                  // Elsewhere on the header the column-header cursor applies.
                                  if (!_isMouseInStartEditingColHeaderImageRect &&
                                  !_isMouseInColHeaderShowMoreMenuImageRect)
                                      showCursor = CursorColumnHeader;
                                  else
                                      showCursor = Cursors.Arrow;

                                  _grid.Cursor = showCursor;

                                  if (isShowImageStateUpdate)
                                  {
                                      _grid.Invalidate();
                                  }
                              }
                              else
                              {
                                  _grid.Cursor = CursorColumnHeader;
                              }
                          }
                          break;
                      case HitTestTypeEnum.RowHeader:
                          _grid.Cursor = CursorRowHeader;
                          break;
                      case HitTestTypeEnum.None:
                          _grid.Cursor = Cursors.Arrow;
                          break;
                  }
                  // Repaints only when the pointer entered or left a cancel icon during this move.
                  if (bPreMouseOverCancelManualInputIcon != _isMouseOverCancelManualInputIcon)
                      _grid.Invalidate();
              }
              catch { }
          }

          /// <summary>
          /// True only when col is the header column recorded by the last mouse move and p lies
          /// inside that column's edit-icon rectangle.
          /// </summary>
          bool IsPointInStartEditingColHeaderImageRect(Point p, int col)
          {
              if (_mouseHeaderCol == col)
              {
                  return GetEditColHeaderImageRectangle(col).Contains(p);
              }
              return false;
          }

          /// <summary>
          /// Same rule as the edit icon, tested against the more-menu icon's shadow rectangle.
          /// </summary>
          bool IsPointInColHeaderShowMoreMenuImageRect(Point p, int col)
          {
              if (_mouseHeaderCol == col)
              {
                  return GetColHeaderShowMoreMenuImageShadowRectangle(col).Contains(p);
              }
              return false;
          }

          /// <summary>
          /// The fill handle is a square MAX_ROW_CONVERT_NUM pixels wide at the bottom-right corner
          /// of the selection's bottom-right cell. For a cell whose Right is 200 and Bottom is 60,
          /// the square starts at (200 - N, 60 - N) with side N. Rectangle.Contains excludes the
          /// right and bottom edges. Fill is never offered while a formula, validation, auxiliary,
          /// ledger or chart editor is editing.
          /// </summary>
          bool ShouldStartMouseDownFill(MouseEventArgs e)
          {
              if (FormulaEditor.IsEditing) return false;
              if (ValidationEditor.IsEditing) return false;
              if (AuxEditor.IsEditing) return false;
              if (LedgerCollectFormulaEditor.IsEditing) return false;
              if (ChartEditor.IsEditingFormula) return false;
              Rectangle cellRect = _grid.GetCellRect(_grid.Selection.BottomRow, _grid.Selection.RightCol);
              cellRect = new Rectangle(cellRect.Right - MAX_ROW_CONVERT_NUM, cellRect.Bottom - MAX_ROW_CONVERT_NUM,
                                       MAX_ROW_CONVERT_NUM, MAX_ROW_CONVERT_NUM);
              return cellRect.Contains(e.Location);
          }

          /// <summary>
          /// Marks this editor as the last clicked component before any other handling, then tries
          /// fill first and resize second.
          /// </summary>
          void _grid_MouseDown(object sender, MouseEventArgs e)
          {
              FormulaEditor.LastClickedComponent = this;
              MouseDown_StartFill(e);
              MouseDown_StartResizing(e);
          }

          /// <summary>
          /// Consumes the flag set by the mouse move, clearing it for any button. Only a left press
          /// starts filling, and it records whether the selection was a single cell.
          /// </summary>
          void MouseDown_StartFill(MouseEventArgs e)
          {
              if (_isStartingMouseDownFill)
              {
                  _isStartingMouseDownFill = false;
                  if (e.Button == MouseButtons.Left)
                  {
                      _isSingleCellFill = _grid.Selection.IsSingleCell;
                      _isFilling = true;
                  }
              }
          }

          /// <summary>
          /// Arms a resize only for single clicks on a body row or column boundary, so double
          /// clicks and fixed-area boundaries are ignored. The press point is saved so the mouse
          /// move can apply the drag threshold.
          /// </summary>
          void MouseDown_StartResizing(MouseEventArgs e)
          {
              HitTestInfo hitInfo = _grid.HitTest(e.Location);

              if (hitInfo.Type == HitTestTypeEnum.RowResize && e.Clicks == 1 && hitInfo.Row >= _grid.Rows.Fixed)
              {
                  _isRowResizingMouseDown = true;
                  _resizingRow = hitInfo.Row;
                  _mouseDownLocation = e.Location;
              }
              else if (hitInfo.Type == HitTestTypeEnum.ColumnResize && e.Clicks == 1
                  && hitInfo.Column >= _grid.Cols.Fixed)
              {
                  _isColumnResizingMouseDown = true;
                  _resizingColumn = hitInfo.Column;
                  _mouseDownLocation = e.Location;
              }
          }

          /// <summary>
          /// Order matters here. A cancel-icon press ends processing, then the more-menu icon may
          /// cancel, and only after both do the checkbox toggle and the header-edit check run.
          /// Those last two run regardless of each other.
          /// </summary>
          void _grid_BeforeMouseDown(object sender, BeforeMouseDownEventArgs e)
          {
              BeforeMouseDown_OnCellIconResponseClickEvent(e);
              if (e.Cancel) return;
              BeforeMouseDown_OnClickShowMoreMenuIcon(e);
              if (e.Cancel) return;
              BeforeMouseDown_BoolCheck(e);
              BeforeMouseDown_StartEditColHeader(e);
          }

          /// <summary>
          /// Toggles a checkbox when a left press lands inside the checked glyph's image rectangle
          /// of a General or Check formatted cell. It does nothing while any editor, format brush
          /// or header edit is active or the table is locked.
          /// </summary>
          void BeforeMouseDown_BoolCheck(BeforeMouseDownEventArgs e)
          {
              if (Table == null) return;
              if (IsTableLocked) return;
              if (FormulaEditor.IsEditing) return;
              if (ValidationEditor.IsEditing) return;
              if (AuxEditor.IsEditing) return;
              if (LedgerCollectFormulaEditor.IsEditing) return;
              if (ChartEditor.IsEditingFormula) return;
              if (_isFormatBrushing) return;
              if (_isEditingHeaders) return;
              if (e.Button == MouseButtons.Left)
              {
                  var hitTest = _grid.HitTest(e.X, e.Y);
                  var hitTestType = hitTest.Type;
                  switch (hitTestType)
                  {
                      case HitTestTypeEnum.Cell:
                          try { 
                            var cellStyle = _grid.GetCellStyleDisplay(hitTest.Row, hitTest.Column);
                            var cellRect = _grid.GetCellRect(hitTest.Row, hitTest.Column);
                            if (cellStyle.GetImageRectangle(cellRect, _grid.Glyphs[GlyphEnum.Checked]).Contains(e.X, e.Y))
                            {

                                var cell = Table[hitTest.Row - _grid.Rows.Fixed, hitTest.Column - _grid.Cols.Fixed];
                                if (cell.DisplayFormat.FormatType == DataFormatType.General || cell.DisplayFormat.FormatType == DataFormatType.Check)
                                {
                                    // Cancelling keeps the grid from applying its own toggle or
                                    // editing on this press.
                                    e.Cancel = true;
                                    // The new value is the negation of "the clicked cell is true".
                                    // Any value that is not true, including null or false, becomes
                                    // true, and true becomes false.
                                    object val = !true.Equals(cell.Value);
                                    // When the clicked cell lies inside the selection, the clicked
                                    // cell's new value is written to every editable General or
                                    // Check cell in the selection through one batch command.
                                    // Example: clicking an unchecked cell in a selection that also
                                    // holds checked cells sets all of them to true.
                                    if (_grid.Selection.Contains(hitTest.Row, hitTest.Column))
                                    {
                                        var isTableExistFillFormula = IsTableExistFillFormula();
                                        var changedCellList = new List<Tuple<Cell, object>>();//Cell,值
                                        // Min and Max are used because the cursor cell and the
                                        // selection anchor may lie in either order.
                                        for (int row = Math.Min(_grid.BodyRow, _grid.BodyRowSel); row <= Math.Max(_grid.BodyRow, _grid.BodyRowSel); row++)
                                        {
                                            // Hidden rows are skipped, so only visible cells
                                            // change.
                                            if (((RowCol)_grid.BodyGetRow(row)).Visible)
                                            {
                                                Console.WriteLine(row);
                                                for (int col = Math.Min(_grid.BodyCol, _grid.BodyColSel); col <= Math.Max(_grid.BodyCol, _grid.BodyColSel); col++)
                                                {
                                                    var changedCell = Table[row, col];
                                                    if (CanEditCell(changedCell, isTableExistFillFormula))
                                                    {
                                                        if (changedCell.DisplayFormat.FormatType == DataFormatType.General || changedCell.DisplayFormat.FormatType == DataFormatType.Check)
                                                        {
                                                            changedCellList.Add(Tuple.Create(changedCell, val));
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        var command = new BatchCellUpdateValueCommand(Table, changedCellList) { IsExistManualInputValue = true };
                                        Table.CommandsManager.ExecuteCommand(command);
                                    }
                                    else
                                    {
                                        // A press outside the selection toggles only the clicked
                                        // cell, and only if it may be edited.
                                        if (CanEditCell(cell, IsTableExistFillFormula()))
                                        {
                                            CellUpdateValueCommand command = new CellUpdateValueCommand(cell, val) { IsExistManualInputValue = true };
                                            Table.CommandsManager.ExecuteCommand(command);
                                        }
                                    }
                                    _grid.Invalidate();
                                }
                            }
                          }catch { }
                          break;
                  }
              }
          }

          /// <summary>
          /// Starts header editing when a left press hits the edit icon of the header column
          /// recorded by the mouse move. The column must be editable and unlocked, the table
          /// unlocked, the view set to Table with no other editor active, and the column at least
          /// 100 wide. For example, a column of width 99 ignores the click.
          /// </summary>
          void BeforeMouseDown_StartEditColHeader(BeforeMouseDownEventArgs e)
          {
              if (Program.MainForm.State.ViewKind == MainFormView.Table &&
                  !AuxEditor.IsEditing &&
                  !TitleEditor.AuxEditor.IsEditing &&
                  !FootEditor.AuxEditor.IsEditing &&
                  !FormControlFormula.IsEditing &&
                  !LedgerCollectFormulaEditor.IsEditing &&
                  !ChartEditor.IsEditingFormula &&
                  e.Button == MouseButtons.Left)
              {
                  var ptLocation = new Point(e.X, e.Y);
                  HitTestInfo hitTest = _grid.HitTest(ptLocation);
                  if (hitTest.Row < _grid.Rows.Fixed
                      && hitTest.Column > 0)
                  {
                      // Grid column minus the fixed columns gives the table column index passed to
                      // BeginEditColHeaders.
                      int headerCol = hitTest.Column - _grid.Cols.Fixed;
                      Column column = Table.Columns[headerCol];
                      if (hitTest.Column == _mouseHeaderCol && CanEditColumn(column) && !column.IsLocked && !IsTableLocked && column.Width >= 100)
                      {
                          if (GetEditColHeaderImageRectangle(hitTest.Column).Contains(ptLocation))
                          {
                              // Cancelled so the grid does not also treat the press as a header
                              // selection.
                              e.Cancel = true;
                              BeginEditColHeaders(headerCol);
                          }
                      }
                  }
              }
          }

          /// <summary>
          /// Clears styles on the strip of cells that scrolled out of the old visible range, with
          /// repainting suspended between BeginUpdate and EndUpdate. Only the first matching
          /// direction is handled, in the order top, bottom, left, right. Example: scrolling down
          /// from old r1=10 to new r1=13 clears rows 10 to 12 across the old column span. It then
          /// refreshes the comment tooltip and stores the scroll position for this table.
          /// </summary>
          void _grid_BodyAfterScroll(object sender, RangeEventArgs e)
          {
              // 发现 FlexGrid 滚动后遗留一些单元格样式错误，手动清除这些范围
              _grid.BeginUpdate();
              void ClearStyle(int r, int c)
              {
                  var cr = _grid.BodyGetCell(r, c);
                  try
                  {
                      cr.Style = null;
                  }
                  catch (ArgumentOutOfRangeException)//设置列头样式时，当前为数据行，会报错
                  {
                  }
              }
              // Because the branches form an else-if chain, a diagonal scroll clears only the rows
              // that left view, not the columns.
              if (e.OldRange.r1 < e.NewRange.r1)
              {
                  for (int row = e.OldRange.r1; row < e.NewRange.r1; row++)
                  {
                      for (int col = e.OldRange.c1; col <= e.OldRange.c2; col++)
                          ClearStyle(row, col);
                  }
              }
              else if (e.OldRange.r2 > e.NewRange.r2)
              {
                  for (int row = e.OldRange.r2; row > e.NewRange.r2; row--)
                  {
                      for (int col = e.OldRange.c1; col <= e.OldRange.c2; col++)
                          ClearStyle(row, col);
                  }
              }
              else if (e.OldRange.c1 < e.NewRange.c1)
              {
                  for (int row = e.OldRange.r1; row <= e.OldRange.r2; row++)
                  {
                      for (int col = e.OldRange.c1; col < e.NewRange.c1; col++)
                          ClearStyle(row, col);
                  }
              }
              else if (e.OldRange.c2 > e.NewRange.c2)
              {
                  for (int row = e.OldRange.r1; row <= e.OldRange.r2; row++)
                  {
                      for (int col = e.OldRange.c2; col > e.NewRange.c2; col--)
                          ClearStyle(row, col);
                  }
              }
              _grid.EndUpdate();

              // An existing cache entry gets its ScrollPosition updated. Otherwise a Table-kind
              // entry is created with an empty selection.
              if (Table == null) return;
              ShowCommentTooltip();
              if (TreeNodeStateCache.Contains(Table.Id))
              {
                  TreeNodeCacheState state = TreeNodeStateCache.Get(Table.Id);
                  state.ScrollPosition = _grid.ScrollPosition;
              }
              else
              {
                  TreeNodeStateCache.Set(Table.Id, new TreeNodeCacheState { Kind = TreeNodeCacheKind.Table, ScrollPosition = _grid.ScrollPosition, Selection = Rectangle.Empty });
              }
          }

          void _grid_Leave(object sender, EventArgs e)
          {
          }

          void _grid_LostFocus(object sender, EventArgs e)
          {
              _ttpComment.Hide();//（选中单元格，剪切再粘贴，Comment图标位置错乱）
          }

          /// <summary>
          /// Writes row numbers into column 0. While headers are edited there is one header row, so
          /// grid row R shows R. Otherwise the number is R - Fixed + 1; for example, with 3 fixed
          /// rows, grid row 3 shows "1". Numbers take the filter colour while a filter is active.
          /// </summary>
          void OwnerDrawCell_Number(OwnerDrawCellEventArgs e)
          {
              if (_isEditingHeaders)
              {
                  if (e.Col == 0 && e.Row > 0)
                  {
                      e.Text = e.Row.ToString();
                  }
              }
              else if (e.Col == 0 && e.Row >= _grid.Rows.Fixed)
              {
                  e.Text = (e.Row - _grid.Rows.Fixed + 1).ToString();
                  e.Style.ForeColor = _grid.FilterManager.IsFiltering ? _filterColor : Color.Black;
              }
          }

          /// <summary>
          /// Maps a table line style to its cached pen. None maps to a transparent pen, and any
          /// other value throws.
          /// </summary>
          Pen GetPen(LineStyle ls)
          {
              switch (ls)
              {
                  case LineStyle.Thick:
                      return _penThick;
                  case LineStyle.Thin:
                      return _penThin;
                  case LineStyle.None:
                      return Pens.Transparent;
                  default:
                      throw new ArgumentOutOfRangeException();
              }
          }

          /// <summary>
          /// Header cells in the last grid column take the fixed style's border colour. Their
          /// border becomes horizontal only when the table has no left/right lines, and both
          /// directions otherwise.
          /// </summary>
          void OwnerDrawCell_Border(OwnerDrawCellEventArgs e)
          {
              if (Table == null) return;
              if (e.Col == _grid.Cols.Count - 1 && e.Row >= 0 && e.Row < _grid.Rows.Fixed)
              {
                  e.Style.Border.Color = _grid.Styles.Fixed.Border.Color;
                  if (Table.BorderStyle.LeftRightLine == LineStyle.None)
                  {
                      e.Style.Border.Direction = BorderDirEnum.Horizontal;
                  }
                  else
                  {
                      e.Style.Border.Direction = BorderDirEnum.Both;
                  }
              }
          }

          /// <summary>
          /// Draws lock images, skipping measuring passes. In column 0 it marks rows that cannot be
          /// edited or are locked, using the same row offset as OwnerDrawCell_Number. On the header
          /// it marks columns that cannot be edited or are locked.
          /// </summary>
          void OwnerDrawCell_Shield(OwnerDrawCellEventArgs e)
          {
              if (e.Measuring) return;
              if (Table == null) return;

              /////////Row锁标记
              if (e.Col == 0)
              {
                  int rowIndex = _isEditingHeaders ? e.Row - 1 : e.Row - _grid.Rows.Fixed;
                  if (0 <= rowIndex && rowIndex < Table.Rows.Count)
                  {
                      Row row = Table.Rows[rowIndex];
                      if (!CanEditRow(row) || row.IsLocked)
                      {
                          e.Image = Properties.Resources.TableLock;
                          e.Style.ImageAlign = ImageAlignEnum.LeftCenter;
                          e.Style.Display = DisplayEnum.ImageOnly;
                      }
                  }
              }

              /////////Col锁标记
              int colIndex = e.Col - _grid.Cols.Fixed;
              // The merged range is used so a header that spans rows draws its lock only once.
              CellRange range = _grid.GetMergedRange(e.Row, e.Col);

              //绘制基准：和整张表正文第一行对齐，且最上部显示的列名行
              if (range.ContainsRow(_grid.Rows.Fixed - 1))
              {
                  // The lock is drawn only on the top row of a merged range that reaches the last
                  // fixed row. Example: with 3 fixed rows, a header merged over rows 1 to 2 covers
                  // row 2 and gets its image when row 1 is drawn.
                  if (range.TopRow == e.Row)//TopRow可能为-1
                  {
                      if (0 <= colIndex && colIndex < Table.Columns.Count)
                      {
                          Column column = Table.Columns[colIndex];
                          if (!CanEditColumn(column) || column.IsLocked)
                          {
                              e.Image = Properties.Resources.TableLock;
                              e.Style.Display = DisplayEnum.ImageOnly;
                          }
                      }
                  }
              }
          }

          /// <summary>
          /// While the formula editor edits this table's column header formula, the matching header
          /// cells are drawn normally and then outlined in the theme's dark colour. The rectangle
          /// is moved one pixel left, starts at the top of the grid, and is one pixel shorter than
          /// the cell.
          /// </summary>
          void OwnerDrawCell_ColHeaderFormula(OwnerDrawCellEventArgs e)
          {
              if (FormulaEditor.IsEditing
                  && FormulaEditor.Context.Kind == FormulaContextKind.ReportTableColHeaderFormula
                  && FormulaEditor.Context.Table == Table
                  && e.Row < _grid.Rows.Fixed && e.Col - _grid.Cols.Fixed == FormulaEditor.Context.Column.Index)
              {
                  e.DrawCell(DrawCellFlags.Border | DrawCellFlags.Content);
                  _penFormulaCell.Color = Theme.SelectedJalrorioTheme.ThemeContext.DarkColor;
                  Rectangle rect = e.Bounds;
                  rect = new Rectangle(rect.Left - 1, 0, rect.Width, rect.Height - 1);
                  e.Graphics.DrawRectangle(_penFormulaCell, rect);
              }
          }

          /// <summary>
          /// During header editing, row 0 cells not drawn in the highlight style get their
          /// background from the column caption style, or transparent if it has none. Columns with
          /// a caption formula use the configured formula colour instead.
          /// </summary>
          void OwnerDrawCell_ColHeader(OwnerDrawCellEventArgs e)
          {
              if (_isEditingHeaders)
              {
                  if (e.Col >= _grid.Cols.Fixed && e.Row == 0)
                  {
                      Column column = Table.Columns[e.Col - _grid.Cols.Fixed];
                      if (e.Style.Name != _grid.Styles.Highlight.Name)
                      {
                          if (string.IsNullOrEmpty(column.CaptionFormula))
                          {
                              e.Style.BackColor = column.CaptionStyle.BackColor ?? Color.Transparent;
                          }
                          else
                          {
                              e.Style.BackColor = UserSet.Config.TableStyle.FormalaColor;
                          }
                      }
                  }
              }
          }

          /// <summary>
          /// Marks rows in column 0 that hold warning or reminder cells, skipping measuring passes.
          /// Each column of the row is scanned and the scan stops at the first hit. A warning takes
          /// precedence, so the reminder scan runs only when no warning was found.
          /// </summary>
          void OwnerDrawCell_Warning(OwnerDrawCellEventArgs e)
          {
              if (e.Measuring) return;
              if (Table == null) return;
              // Returns early when both sets are empty, which avoids scanning every row.
              if (Table.ControlWarningCells.Count == 0 && Table.ControlRemindCells.Count == 0) return;
              if (e.Col != 0) return;
              int rowIndex = _isEditingHeaders ? e.Row - 1 : e.Row - _grid.Rows.Fixed;
              if (0 <= rowIndex && rowIndex < Table.Rows.Count)
              {
                  Row row = Table.Rows[rowIndex];
                  int colCount = Table.Columns.Count;
                  bool isWarningExist = false;
                  bool isRemindExist = false;

                  if (Table.ControlWarningCells.Count > 0)
                  {
                      for (int col = 0; col < colCount; col++)
                      {
                          Cell cell = Table[row.Index, col];
                          if (Table.ControlWarningCells.Contains(cell))
                          {
                              isWarningExist = true;
                              break;
                          }
                      }
                  }

                  if (!isWarningExist && Table.ControlRemindCells.Count > 0)
                  {
                      for (int col = 0; col < colCount; col++)
                      {
                          Cell cell = Table[row.Index, col];
                          if (Table.ControlRemindCells.Contains(cell))
                          {
                              isRemindExist = true;
                              break;
                          }
                      }
                  }
                  if (!isWarningExist && !isRemindExist) return;
                  Image img = null;
                  // An image is chosen only while _warningTextIsShown is set. Otherwise e.Image is
                  // set to null and the text is left as it is.
                  if (_warningTextIsShown)
                  {
                      if (isWarningExist)
                          img = Properties.Resources.Warning16;
                      else if (isRemindExist)
                          img = Properties.Resources.Remind16;
                  }
                  e.Image = img;
                  e.Style.ImageAlign = ImageAlignEnum.CenterCenter;
                  e.Style.Display = DisplayEnum.ImageOnly;
                  if (img != null)
                      e.Text = string.Empty;
              }
          }
      }
  }
