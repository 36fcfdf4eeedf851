/*
 * Handles what the table editor does with its grid. This covers selection rules for header rows,
 * which rows and columns may be resized, statistics in the status bar, the cached tree-node state,
 * the collaboration notice, links in the comment tooltip, cell collection, context menus and the
 * timers that animate and blink highlights. A body selection change goes through
 * _grid_BodySelectionChanged to the stats, cache, formula context, tooltip and SignalR steps in
 * that order, and most of these return early while _isUpdatingView or _isEditingHeaders is set.
 * BeforeSelChange_HeaderCell shares the flags _skipBeforeSelChange and _isSelectingHeaderCell
 * across calls. Grid indices become table indices by subtracting the fixed row or column count.
 */
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using C1.Win.C1FlexGrid.Util;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : Galtetro.UI.Controls.ISetTheme
    {
        /// <summary>
        /// Runs before a selection change and either lets it through, cancels it or replaces it, so
        /// that header cells spanning several rows are selected whole. The change goes through
        /// untouched when this method is re-entered from its own Select call, when there is no
        /// table or the table has no rows, when the new range is invalid, or while the view is
        /// being rebuilt.
        /// </summary>
        private void BeforeSelChange_HeaderCell(RangeEventArgs e)
        {
            if (_skipBeforeSelChange)
            {
                return;
            }
            if (this.Table == null)
            {
                return;
            }
            if (this.Table.Rows.Count == 0)
            {
                return;
            }
            var newRange = e.NewRange;
            if (!newRange.IsValid)
            {
                return;
            }
            if (this._isUpdatingView)
            {
                return;
            }
            // After a whole header row has been selected, a change that keeps the same top row may
            // only cover that one row. For example, old r1=3 and new r1=3, r2=5 is cancelled,
            // while new r1=3, r2=3 passes.
            if (_isSelectingHeaderCell && e.OldRange.r1 == e.NewRange.r1)
            {
                if (e.NewRange.r2 != e.NewRange.r1)
                {
                    e.Cancel = true;
                }
            }
            else
            {
                this._isSelectingHeaderCell = false;
                // Converts grid coordinates to body coordinates so they can be compared with the
                // counts in Table.Rows and Table.Columns. Any other range also ends header-row
                // continuation, because the flag is cleared first.
                CellRange newCellRange = this._grid.ToBodyRange(e.NewRange);
                if (newCellRange.TopRow == 0 && newCellRange.BottomRow == this.Table.Rows.Count - 1)
                {
                    e.Cancel = false; //允许选择整列，包括列头
                    return;
                }
                if (newCellRange.LeftCol == 0 && newCellRange.RightCol == this.Table.Columns.Count - 1)
                {
                    e.Cancel = false; //允许选择整行，包括行头（此时为整行多列合并的表头行）
                    // A top row outside Table.Rows throws ArgumentOutOfRangeException, which is
                    // ignored. The whole-row selection then stands, and header continuation stays
                    // off.
                    try
                    {
                        //单行整行选择时若为表头行，允许后续选择范内指向各表头单元格合并后的整列起点单元格,使其选择后范围指定为相应值
                        if (newCellRange.TopRow == newCellRange.BottomRow && this.Table.Rows[newCellRange.TopRow].Role == RowRole.Header)
                        {
                            _isSelectingHeaderCell = true;
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {

                    }
                }
                else
                {
                    // Any other range whose top row is a header row is cancelled and replaced by a
                    // range running from that row down to the last row of its header cell.
                    // Example: clicking row 2 of a header cell that ends at row 4 selects rows 2
                    // to 4 over the same columns. When lastRow is not below r1, the change is only
                    // cancelled and the old selection remains.
                    var rowDef = this.Table.Rows[newCellRange.r1];
                    if (rowDef.Role == RowRole.Header)
                    {
                        e.Cancel = true;
                        int lastRow = this.Table[newCellRange.r1, newCellRange.c1].GetHeaderLastRow();
                        if (lastRow > newCellRange.r1)
                        {
                            this._grid.BeginUpdate();
                            Point scrollPosition = this._grid.ScrollPosition;
                            // The flag makes the nested BeforeSelChange raised by Select return at
                            // once, and it must be cleared afterwards or every later check would
                            // be skipped. The scroll position is saved and restored so the
                            // programmatic selection does not move the view, and
                            // BeginUpdate/EndUpdate hide the repaint in between.
                            this._skipBeforeSelChange = true;
                            this.Select(newCellRange.r1, newCellRange.c1, lastRow, newCellRange.c2);
                            this._skipBeforeSelChange = false;
                            this._grid.ScrollPosition = scrollPosition; //恢复滚动位置。
                            this._grid.EndUpdate();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when the body range starts on a header row and ends exactly at the last row
        /// of the header cell in its top-left corner. The context menu uses this to pick the
        /// header-cell menu. A row index outside Table.Rows gives false instead of throwing.
        /// </summary>
        private bool IsCellRangeHeaderCellEntireColumn(CellRange sel)
        {
            try
            {
                if(this.Table.Rows[sel.TopRow].Role == RowRole.Header)
                {
                    Cell headerCell = this.Table[sel.TopRow, sel.LeftCol];
                    return sel.BottomRow == headerCell.GetHeaderLastRow();
                }
                return false;
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }
        /// <summary>
        /// Cancels the drag for every body row, so only fixed (header) rows can be resized by the
        /// user.
        /// </summary>
        private void _grid_BeforeResizeRow(object sender, RowColEventArgs e)
        {
            if (e.Row >= _grid.Rows.Fixed)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Cancels the drag for columns at or beyond Cols.Fixed, so only the fixed columns can be
        /// resized by dragging.
        /// </summary>
        private void _grid_BeforeResizeColumn(object sender, RowColEventArgs e)
        {
            if (e.Col >= _grid.Cols.Fixed)
            {
                e.Cancel = true;
            }
        }
        /// <summary>
        /// When a fixed row has been resized, its displayed height is written into the table's
        /// header row heights and the layout is recomputed. The height is thus kept in the model
        /// and not only in the grid.
        /// </summary>
        private void _grid_AfterResizeRow(object sender, RowColEventArgs e)
        {
            if (e.Row < _grid.Rows.Fixed)
            {
                this.Table.UpdateHeaderRowHeight(e.Row, this._grid.Rows[e.Row].HeightDisplay);
                this.DoLayout();
            }
        }
        /// <summary>
        /// Autosizing of any row is always cancelled, so row heights come only from the model and
        /// the header-row resize above.
        /// </summary>
        private void _grid_BeforeAutosizeRow(object sender, RowColEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// Autosizing of any column is always cancelled, for the same reason as rows.
        /// </summary>
        private void _grid_BeforeAutosizeColumn(object sender, RowColEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// SelectionStats
        /// </summary>
        private void BodySelectionChanged_Stats()
        {
            // Rebuilds the selection statistics panel: sum, count and average of the selected
            // numeric cells, plus a filter summary when a filter is active. It is skipped while
            // the view is being rebuilt or while headers are being edited.
            if (_isUpdatingView)
            {
                return;
            }
            if (_isEditingHeaders)
            {
                return;
            }

            try
            {
                var sel = _grid.BodySelection;
                List<double> list;
                // With no current body cell the list stays empty, so only the filter line, if any,
                // is shown.
                if (_grid.BodyRow < 0 || _grid.BodyCol < 0)
                {
                    list = new List<double>();
                }
                else
                {
                    // Only values stored as double are counted, because OfType<double> drops text,
                    // nulls and other types. Cells in hidden rows or columns, such as rows removed
                    // by a filter, are left out by mapping table indices back to grid rows and
                    // columns with the Fixed offset.
                    list = this.Table
                        .EnumerateCellRange(sel.TopRow,sel.LeftCol,sel.BottomRow,sel.RightCol)
                        .Where(c => 
                        (_grid.Rows[_grid.Rows.Fixed + c.Row.Index] as RowCol).IsVisible &&   //只统计可见行中的单元格值
                        (_grid.Cols[_grid.Cols.Fixed + c.Column.Index] as RowCol).IsVisible   //只统计可见列中的单元格值
                        )
                        .Select(c => c.Value)
                        .OfType<double>()
                        .ToList();
                }

                // The suspend calls here and the resume calls at the end bracket the rebuild, so
                // the panel is redrawn once rather than after every appended piece.
                Program.MainForm.StatusBar.SuspendDrawing_DisplaySumValuePanel(); //暂停绘制，提高显示速度
                Program.MainForm.SelectionStats.SuspendDrawing();                 //暂停绘制，提高显示速度
                Program.MainForm.SelectionStats.BeginUpdateContent(true);

                // Visibility follows the user's AutoNumSet setting on every change, while the
                // content is rebuilt either way.
                Program.MainForm.SelectionStats.Visible = UserSet.Config.AutoNumSet;

                if (list.Count > 0)
                {
                    // The format adds thousands separators and keeps up to 30 decimal places
                    // without trailing zeros. For example, 1.5 and 2.25 give sum "3.75", count "2"
                    // and average "1.875", and 1234567 gives "1,234,567".
                    var sumText = string.Format("{0:#,0.##############################}", list.Sum());
                    var countText = string.Format("{0}", list.Count);
                    var averageText = string.Format("{0:#,0.##############################}", list.Average());

                    Program.MainForm.SelectionStats.AppendString($"求和：{sumText}");
                    Program.MainForm.SelectionStats.AppendSpace(3);
                    // Each figure is followed by an image that is given the same formatted text as
                    // the figure.
                    Program.MainForm.SelectionStats.AppendImage(Galtetro.UI.Platform.Properties.Resources.copySumValue, sumText, 3);

                    Program.MainForm.SelectionStats.AppendString($"计数：{countText}");
                    Program.MainForm.SelectionStats.AppendSpace(3);
                    Program.MainForm.SelectionStats.AppendImage(Galtetro.UI.Platform.Properties.Resources.copySumValue, countText, 3);

                    Program.MainForm.SelectionStats.AppendString($"平均值：{averageText}");
                    Program.MainForm.SelectionStats.AppendSpace(3);
                    Program.MainForm.SelectionStats.AppendImage(Galtetro.UI.Platform.Properties.Resources.copySumValue, averageText, 3);
                }

                // While filtering, the total number of table rows and the number of rows matched
                // by the filter are appended after the figures.
                if (this._grid.FilterManager.IsFiltering)
                {
                    Program.MainForm.SelectionStats.AppendString($"  在 {this.Table.Rows.Count} 条记录中筛选出 {this._grid.FilterManager.ResultCount} 条");
                    Program.MainForm.SelectionStats.AppendSpace(5);
                }

                Program.MainForm.SelectionStats.EndUpdateContent();
                Program.MainForm.SelectionStats.ResumeDrawing();                //恢复绘制，提高显示速度
                Program.MainForm.StatusBar.ResumeDrawing_DisplaySumValuePanel(); //恢复绘制，提高显示速度
            }
            catch (ArgumentOutOfRangeException)
            {
                //关闭当前表格标签页时，选择需要关闭的表格单签页会引起一个选择变更事件，当此时再执行此方法就有可能会发生此类异常，但功能逻辑不会对涉及此异常部份的执行。                
            }
        }

        private void BodySelectionChanged_TreeNodeCache()
        {
            if (_isUpdatingView)
            {
                return;
            }

            if (_isEditingHeaders)
            {
                return;
            }

            // Records this table's current body selection in TreeNodeStateCache under Table.Id. An
            // existing entry keeps its ScrollPosition and only has Kind and Selection replaced,
            // while a new entry starts at Point.Empty. The Rectangle holds four integers, not
            // geometry: X=BodyRow, Y=BodyCol, Width=BodyRowSel, Height=BodyColSel.
            if (TreeNodeStateCache.Contains(Table.Id))
            {
                var state = TreeNodeStateCache.Get(Table.Id);
                state.Kind = TreeNodeCacheKind.Table;
                state.Selection = new Rectangle(_grid.BodyRow, _grid.BodyCol, _grid.BodyRowSel, _grid.BodyColSel);
            }
            else
            {
                TreeNodeStateCache.Set(Table.Id, new TreeNodeCacheState
                {
                    Kind = TreeNodeCacheKind.Table,
                    ScrollPosition = Point.Empty,
                    Selection = new Rectangle(_grid.BodyRow, _grid.BodyCol, _grid.BodyRowSel, _grid.BodyColSel)
                });
            }
        }

        /// <summary>
        /// Sends the current user's Id and the current cell's Id through
        /// SignalRClient.UpLoadTableCellId. It returns without sending when there is no current
        /// body cell.
        /// </summary>
        private async Task BodySelectionChanged_SignalR()
        {
            if (_isUpdatingView)
            {
                return;
            }

            if (_isEditingHeaders)
            {
                return;
            }

            // The local named col holds BodyRow and row holds BodyCol. The indexer below therefore
            // still gets row first, the same order Table[...] uses elsewhere in this file.
            int col = _grid.BodyRow;
            int row = _grid.BodyCol;

            if (col < 0 || row < 0)
            {
                return;
            }
            // Any exception from the lookup or the upload is swallowed, so a failed notice never
            // reaches the selection handler.
            try
            {
                var cell = Table[col, row];
                await SignalR.SignalRClient.UpLoadTableCellId(User.Current.Id.ToString(), cell.Id.Value.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles a link clicked in the comment tooltip, choosing the action by the runtime type
        /// of e. Node, column, cell, tree-node, consolidation and operand objects navigate to
        /// something. For anything else, sender is read as a string naming an attachment or
        /// collection command.
        /// </summary>
        private async void _ttpComment_LinkClicked(object sender, object e)
        {
            if (e is NodeNumberInfo node)
            {
                _owner.ProjectHierarchy.FindAndSelectNode(node.Node);
            }
            else if (e is Galtetro.Model.Column column)
            {
                // Switches to table mode and selects the column's table node first. The column is
                // selected only if this editor now shows that table; otherwise the method returns.
                Program.MainForm.SetOpenModeToTableMode(column.Table.TreeNode);
                _owner.ProjectHierarchy.FindAndSelectNode(column.Table.TreeNode);
                if (this.Table != column.Table)
                {
                    return;
                }

                this.SelectColumn(column.Index);
            }
            else if (e is Cell c)
            {
                Program.MainForm.SetOpenModeToTableMode(c.Column.Table.TreeNode);
                _owner.ProjectHierarchy.FindAndSelectNode(c.Column.Table.TreeNode);
                if (this.Table != c.Column.Table)
                {
                    return;
                }

                Select(c.Row.Index, c.Column.Index);
            }
            else if (e is TreeNodeBase tn)
            {
                _owner.ProjectHierarchy.FindAndSelectNode(tn);
            }
            else if (e is ConsolidateAttributes cdr)
            {
                // Opens the project that holds the consolidation source, or switches to it. A null
                // result stops here without a message, while a missing table node inside the
                // project shows one.
                var proj = await _owner.OpenOrSwitchToProject(cdr.ProjectId);
                if (proj == null)
                {
                    return;
                }

                var tableNode = proj.GetAllTableNodes().FirstOrDefault(t => t.Id == cdr.ProjectTreeTableNodeId);
                if (tableNode == null)
                {
                    MessageBox.Show(MessageBoxIcon.None, "数据源表格不存在");
                    return;
                }

                _owner.ProjectHierarchy.FindAndSelectNode(tableNode);
            }
            else if (e is CellsOperand co)
            {
                Program.MainForm.SetOpenModeToTableMode(co.Table.TreeNode);
                Program.MainForm.ProjectHierarchy.FindAndSelectNode(co.Table.TreeNode);
                if (this.Table != co.Table)
                {
                    return;
                }

                // Hides every body row, then shows only the rows listed in co.Rows, logging and
                // skipping any index the grid does not have. BeginUpdate/EndUpdate avoid a repaint
                // per row. The filter is then marked as applied from outside and the stats are
                // recomputed, so the sum, count and filter line match the rows now visible.
                this._grid.BeginUpdate();

                var bodyRowsCount = _grid.BodyRowsCount;
                for (int i = 0; i < bodyRowsCount; i++)
                {
                    (_grid.BodyGetRow(i) as RowCol).Visible = false;
                }
                foreach (var row in co.Rows)
                {
                    try
                    {
                        (_grid.BodyGetRow(row) as RowCol).Visible = true; //显示条件格式区所在的行范围
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        LogWriter.Log(ex, $"{nameof(_ttpComment_LinkClicked)}, case condCells, _grid.BodyGetRow(row), row={row},Rows.Count={this._grid.Rows.Count},Rows.Fixed={this._grid.Rows.Fixed}");
                    }
                }
                
                this._grid.EndUpdate();
                this._grid.FilterManager.IsFilteredExternally = true;//在需要的应用场所运行筛选器，外部筛选功能
                this.Invalidate();

                //重新计算一次对所选内容的求和过滤统计
                this.BodySelectionChanged_Stats();

            }
            else
            {
                // For the remaining links, sender carries a command name. The attachment commands
                // are matched with StartsWith, and e holds the attachment index as a boxed int.
                string ns = (string)sender;
                if (ns == "tableCollect")
                {
                    await _owner.TableCollectSet();
                }
                else if (ns == "cellCollect")
                {
                    _owner.CellCollectSet();
                }
                else if (ns.StartsWith("openAttachment"))
                {
                    int i = (int)e;

                    // Every attachment command works on the grid's current body cell, and i
                    // indexes into that cell's attachment list.
                    var cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    this.Table.CellPropManager.TryGetAttachments(cell, out CellAttachments cas);
                    var ca = cas.Attachments[i];
                    await OpenAttachment(ca);
                }
                else if (ns.StartsWith("exportAttachment"))
                {
                    int i = (int)e;

                    var cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    this.Table.CellPropManager.TryGetAttachments(cell, out CellAttachments cas);
                    var ca = cas.Attachments[i];
                    Guid fileId = ca.FileId;
                    // The file is downloaded into the project's cache if it is not there yet, and
                    // the cached copy is then copied to the chosen path. A failed copy shows a
                    // message instead of throwing.
                    await Table.Project.FileCacheManager.DownloadIfNotExist(fileId);

                    var saveFileDialog = new SaveFileDialog()
                    {
                        Title = "导出附件",
                        FileName = ca.Name
                    };
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            Table.Project.FileCacheManager.DuplicateTo(fileId, saveFileDialog.FileName);
                        }
                        catch
                        {
                           MessageBox.Show(MessageBoxIcon.None, "导出附件失败。");
                        }
                    }
                }
                else if (ns.StartsWith("removeAttachment"))
                {
                    int i = (int)e;

                    var cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    // After removal, the grid repaints so the cell's marker updates, and the
                    // tooltip is rebuilt so its list no longer shows the removed item.
                    this.Table.CellPropManager.RemoveAttachmentAt(cell, i);
                    this._grid.Invalidate();

                    ShowCommentTooltip();
                }
                else if (ns.StartsWith("renameAttachment"))
                {
                    int i = (int)e;

                    var cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    this.Table.CellPropManager.TryGetAttachments(cell, out CellAttachments cas);
                    var ca = cas.Attachments[i];
                    var newName = Galtetro.UI.Controls.InputForm.Text("重命名附件", "将附件‘" + ca.Name + "’重命名为：", ca.Name, 128);
                    // A null, empty or whitespace-only answer leaves the attachment name
                    // unchanged.
                    if (!string.IsNullOrWhiteSpace(newName))
                    {
                        this.Table.CellPropManager.RenameAttachmentAt(cell, i, newName);
                    }
                }
                else if (ns.StartsWith("addAttachment"))
                {
                    var cell = this.Table[_grid.BodyRow, _grid.BodyCol];
                    await AddAttachment();
                }
                else if (ns.StartsWith("exportAllAttachment"))
                {
                    // Exporting all attachments is done by ExportAllAttachment; the sender string
                    // only selects it here.
                    await ExportAllAttachment();
                }
            }
        }

        /// <summary>
        /// Uses Project.Current rather than the editor's own table project. It makes sure the file
        /// is cached, copies it to a temporary path under the attachment's name, and starts that
        /// path through the shell, which opens it with the application registered for its type.
        /// Failures in the copy or the start show a message, while a failure in the download
        /// reaches the caller.
        /// </summary>
        public static async Task OpenAttachment(CellAttachment ca)
        {
            Guid fileId = ca.FileId;
            await Project.Current.FileCacheManager.DownloadIfNotExist(fileId);
            try
            {
                string tempDir = Project.Current.FileCacheManager.DuplicateToTemp(fileId, ca.Name);
                System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo(tempDir);
                pi.UseShellExecute = true;
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = pi;
                p.Start();
            }
            catch
            {
                MessageBox.Show(MessageBoxIcon.None, "打开附件失败。");
            }
        }
        

        /// <summary>
        /// Runs each reaction to a body selection change in a fixed order. The stats and cache
        /// steps read the new selection, and the SignalR step is started without being awaited.
        /// </summary>
        private void _grid_BodySelectionChanged(object sender, EventArgs e)
        {
            if (this.Table == null)
            {
                return;
            }

            BodySelectionChanged_Stats();
            BodySelectionChanged_TreeNodeCache();
            this.SetFormulaContext();
            BodySelectionChanged_CommentToolTip();
            SendBodySelectionChanged_SignalR();
        }

        /// <summary>
        /// Starts the asynchronous upload without awaiting it, so selection handling does not wait
        /// on the network. Its exceptions are caught inside the called method.
        /// </summary>
        private void SendBodySelectionChanged_SignalR()
        {
            BodySelectionChanged_SignalR();
        }

        /// <summary>
        /// Decrementing DashOffset each tick shifts the dash pattern of the animated pen, so
        /// outlines drawn with it seem to move. The grid, title and footer views repaint every tick
        /// except during project sync.
        /// </summary>
        private void _timerFormulaHighlight_Tick(object sender, EventArgs e)
        {
            if (Program.MainForm.IsInSyncingProject)
            {
                return;
            }
            _penAnimateDash.DashOffset--;
            this._grid.Invalidate();
            TitleEditor.View.Invalidate();
            FootEditor.View.Invalidate();
        }

        /// <summary>
        /// Odd counter values turn the warning text on and set its colours, while even values only
        /// turn it off, so the text blinks. Ticks 1, 3 and 5 show it and ticks 2 and 4 hide it.
        /// </summary>
        private void UpdateWarningTextColor()
        {
            if (_warningUpdateTimes % 2 == 1)
            {
                _remindTextColor = RemindColor;
                _warningTextColor = Color.Red;
                _warningTextIsShown = true;
                return;
            }

            _warningTextIsShown = false;
        }

        /// <summary>
        /// The counter is reset to 0 when there is no table, no warning or remind cells, or the
        /// grid is hidden, so the next blink starts visible. During a project sync the counter
        /// keeps its value and nothing repaints.
        /// </summary>
        private void _timerWarningHighlight_Tick(object sender, EventArgs e)
        {
            if (this.Table == null || (this.Table.ControlWarningCells.Count == 0 && this.Table.ControlRemindCells.Count == 0))
            {
                _warningUpdateTimes = 0;
                return;
            }
            if (!_grid.Visible)
            {
                _warningUpdateTimes = 0;
                return;
            }

            if (Program.MainForm.IsInSyncingProject)
            {
                return;
            }

            _warningUpdateTimes++;
            UpdateWarningTextColor();
            _grid.Invalidate();
            TitleEditor.View.Invalidate();
            FootEditor.View.Invalidate();
        }

        private void BodySelectionChanged_CommentToolTip()
        {
            // Always rebuilds the comment tooltip for the newly selected cell.
            this.ShowCommentTooltip();
            return;

        }

        public void CellCollect(Ledger ledger)
        {
            // Checks in order that the current cell lies inside the body, that a table exists, and
            // that the table node can be read and written. Each failure shows its own message and
            // stops.
            if (_grid.BodyRow < 0 || _grid.BodyCol<0)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择采集单元格");
                return;
            }
            if (_grid.BodyRow >= _grid.BodyRowsCount || _grid.BodyCol >= _grid.BodyColsCount)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择采集单元格");
                return;
            }
            if (this.Table == null)
            {
                MessageBox.Show(MessageBoxIcon.None, "请先选择采集表格");
                return;
            }
            if (!this.Table.TreeNode.HasReadPermission())
            {
                MessageBox.Show(MessageBoxIcon.None, "当前表格没有查看权限，不能执行采账处理", MessageBoxButtons.OK);
                return;
            }
            if (!this.Table.TreeNode.HasWritePermission())
            {
                MessageBox.Show(MessageBoxIcon.None, "当前表格没有编辑权限，不能执行采账处理", MessageBoxButtons.OK);
                return;
            }
            
            var cell = this.Table[_grid.BodyRow, _grid.BodyCol];
            // A missing audit year throws InvalidAuditYearException to the caller, because this
            // line is outside the try below.
            var auditYear = DictionarySync.GetAuditYear(this.Table);
            if (auditYear == null)
            {
                throw new Galtetro.UI.Controls.InvalidAuditYearException("未在当前表格的标题区发现截止日或期间信息，请在标题区完善这些信息。");
            }

            var frm = new Controls.CellCollect.frmCellCollect(ledger, this.Table, auditYear, View.FindForm());
            try
            {
                frm.LoadFormula(cell.CollectSource);
                frm.Column = _grid.BodyCol;
                frm.Row = _grid.BodyRow;

                // On OK the value is replaced only when the dialog produced one, but the collect
                // formula is always saved.
                if (frm.ShowDialog() == DialogResult.OK )
                {
                    if (frm.Value != null)
                    {
                        cell.UpdateValue(frm.Value);
                    }
                    cell.UpdateCollectSource(frm.Formula);
                }
            }
            catch (Galtetro.UI.Controls.InvalidAuditYearException)
            {
                // When the dialog fails on the audit year, the formula entered so far is still
                // saved to the cell. Any other exception leaves the cell unchanged without a
                // message.
                cell.UpdateCollectSource(frm.Formula);
                MessageBox.Show(MessageBoxIcon.None,"审计年度设置不合理，未能采集数据，请重新设置审计年度");
            }
            catch (Galtetro.UI.Controls.UnExpectAuditYearException)
            {
                cell.UpdateCollectSource(frm.Formula);
            }
            catch(Exception)
            {

            }
        }

        private void _grid_MouseClick(object sender, MouseEventArgs e)
        {
            // Context menus are handled before the column-header click.
            MouseClick_ContextMenu(e);

            MouseClick_ColHeader(e);
        }

        private void MouseClick_ContextMenu(MouseEventArgs e)
        {
            // No menu appears while any formula, validation, auxiliary, ledger-collect or chart
            // formula editor is editing, or while the format brush is active.
            if (this.Table == null)
            {
                return;
            }

            if (this.FormulaEditor.IsEditing)
            {
                return;
            }
            if (this.ValidationEditor.IsEditing)
            {
                return;
            }
            if (this.AuxEditor.IsEditing)
            {
                return;
            }
            if (this.LedgerCollectFormulaEditor.IsEditing)
            {
                return;
            }
            if (this.ChartEditor.IsEditingFormula)
            {
                return;
            }
            if (_isFormatBrushing)
            {
                return;
            }

            // Reset here so that a menu opened from this path is not taken as one opened from a
            // column header's icon, which sets the flag to true in
            // BeforeMouseDown_OnClickShowMoreMenuIcon.
            _grid.FilterManager.IsFilterOnGridColumnHeader = false;

            // A locked table offers only the unlock menu, and only on a right click over a cell.
            if (this.IsTableLocked)
            {
                //当前公式引用的特定交叉表中的范围作为过滤器筛选了表格内容后，锁定表格不允许编辑时，允许显示命令菜单关闭当前锁定状态。
                if (e.Button == MouseButtons.Right)
                {
                    HitTestInfo hitTestInfo = _grid.HitTest(e.Location);
                    switch (hitTestInfo.Type)
                    {
                        case HitTestTypeEnum.Cell:
                            {
                                ctxLock.ShowContextMenu(_grid, e.Location);
                                break;
                            }
                    }
                }
                return;
            }

            if (e.Button == MouseButtons.Right)
            {
                HitTestInfo hti = _grid.HitTest(e.Location);
                switch (hti.Type)
                {
                    // Right clicks on column resize or freeze areas show no menu.
                    case HitTestTypeEnum.ColumnResize:
                    case HitTestTypeEnum.ColumnFreeze:
                        {
                            break;
                        }
                    case HitTestTypeEnum.RowHeader:
                        {
                            // The row menu needs a current body row and is withheld while headers
                            // are being edited.
                            if (this._isEditingHeaders || _grid.BodyRow < 0)
                            {
                                break;
                            }

                            ctxRow.ShowContextMenu(_grid, e.Location);
                            break;
                        }
                    case HitTestTypeEnum.ColumnHeader:
                        {
                            // A body column header opens the column menu, while the header over
                            // the fixed columns opens the table-header menu only with schema
                            // permission.
                            if (hti.Column >= _grid.Cols.Fixed && _grid.BodyCol >= 0)
                            {
                                ctxColumn.ShowContextMenu(_grid, e.Location);
                                AfterCtxColumnPopUp();
                                break;
                            }
                            else if (hti.Column < _grid.Cols.Fixed)
                            {
                                if (this.HasSchemaPermission())
                                {
                                    ctxTableHeader.ShowContextMenu(_grid, e.Location);
                                    break;
                                }
                            }
                            break;
                        }
                    case HitTestTypeEnum.None:
                        {
                            ctxEmpty.ShowContextMenu(_grid, e.Location);
                            break;
                        }
                    case HitTestTypeEnum.Cell:
                        {
                            if (this._isEditingHeaders)
                            {
                                // In header-editing mode, only grid row 0 over an editable column
                                // gives the column-header menu. hti.Column minus Cols.Fixed turns
                                // the grid column into a table column index.
                                if (hti.Row == 0 && CanEditColumn(this.Table.Columns[hti.Column - _grid.Cols.Fixed]))
                                {
                                    ctxColHeader.ShowContextMenu(_grid, e.Location);
                                }
                                break;
                            }
                            else
                            {
                                // When the selection is exactly a whole header cell and the
                                // clicked row is a header row, the header-cell menu replaces the
                                // cell and range menus.
                                if (IsCellRangeHeaderCellEntireColumn(_grid.BodySelection) && this.Table.Rows[hti.Row - _grid.Rows.Fixed].Role == Model.RowRole.Header)
                                {
                                    ctxHeaderCell.ShowContextMenu(_grid, e.Location);
                                    break;
                                }
                            }

                            if (_grid.Selection.IsSingleCell)
                            {
                                ctxCell.ShowContextMenu(_grid, e.Location);
                            }
                            else
                            {
                                ctxRange.ShowContextMenu(_grid, e.Location);
                            }
                            break;
                        }
                }
            }
        }

        private bool IsGridEntireColumnSelected()
        {
            // Treats the selection as whole columns when it starts at or above the first body row
            // and ends at the last grid row. Example with Fixed=2 and Rows.Count=50: Top=2,
            // Bottom=49 gives true; Top=3 or Bottom=48 gives false.
            if (this._grid.Selection.TopRow <= this._grid.Rows.Fixed)
            {
                if (this._grid.Selection.BottomRow == this._grid.Rows.Count - 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On a left mouse-down over a column header's more-menu icon, opens the column menu. This
        /// needs an unlocked table, no active editor or format brush, a column not currently
        /// filtered, no drag-resize under way, and a column wide enough to show the icon.
        /// </summary>
        private void BeforeMouseDown_OnClickShowMoreMenuIcon(BeforeMouseDownEventArgs e)
        {
            if (this.Table == null)
            {
                return;
            }

            if (this.IsTableLocked)
            {
                return;
            }
            if (this.FormulaEditor.IsEditing)
            {
                return;
            }
            if (this.ValidationEditor.IsEditing)
            {
                return;
            }
            if (this.AuxEditor.IsEditing)
            {
                return;
            }
            if (this.LedgerCollectFormulaEditor.IsEditing)
            {
                return;
            }
            if (this.ChartEditor.IsEditingFormula)
            {
                return;
            }
            if (_isFormatBrushing)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                HitTestInfo hti = _grid.HitTest(e.X, e.Y);
                var hitType = hti.Type;
                switch (hitType)
                {
                    case HitTestTypeEnum.ColumnHeader:
                        {
                            // Ends the walk through the headers; not filtered, hit inside the icon
                            // and no drag-resize are all required before the menu opens.
                            if (!this._grid.FilterManager.IsColumnInFilting(hti.Column) && //列没有处于筛选状态中
                                IsPointInColHeaderShowMoreMenuImageRect(new Point(e.X, e.Y), hti.Column) 
                                && !this._isColumnResizingStartedDragging  //只有在不是拖放调整列宽时，才响应列头上的鼠标点击
                                )
                            {
                                int col = hti.Column - _grid.Cols.Fixed;
                                // Bounds check on the table column index, since hti.Column
                                // includes the fixed columns.
                                if (this.Table != null && col >= 0 && col < Table.Columns.Count)
                                {
                                    Galtetro.Model.Column c = this.Table.Columns[col];
                                    if (c.Width >= GetColumnMinWidthForShowColumnHeaderIcon())
                                    {
                                        CellRange currentSelCellRange = this._grid.Selection;
                                        // Both branches open the same menu. Only when the clicked
                                        // column lies inside a whole-column selection is the
                                        // mouse-down cancelled, so the grid keeps that selection.
                                        // Otherwise the click still reaches the grid.
                                        if (hti.Column >= currentSelCellRange.LeftCol && hti.Column <= currentSelCellRange.RightCol && IsGridEntireColumnSelected())
                                        {
                                            e.Cancel = true;
                                            //ctxColumn.ShowContextMenu是一个非阻塞的过程。它会立即返回控制权，而不是等菜单关闭后再返回。
                                            this._grid.FilterManager.IsFilterOnGridColumnHeader = true;
                                            ctxColumn.ShowContextMenu(_grid, new Point(e.X, e.Y));
                                            AfterCtxColumnPopUp();
                                        }
                                        else
                                        {
                                            this._grid.FilterManager.IsFilterOnGridColumnHeader = true;
                                            ctxColumn.ShowContextMenu(_grid, new Point(e.X, e.Y));
                                            AfterCtxColumnPopUp();
                                        }
                                    }
                                }
                            }
                            break;
                        }
                }
            }
        }

        private void AfterCtxColumnPopUp()
        {
            // Finds the first visible link in the column menu. If it is lnkColumnAccess, its
            // Delimiter is turned off so the menu does not open with a delimiter; otherwise it is
            // turned on to separate it from the links above.
            C1.Win.C1Command.C1CommandLink commandLink = null;
            foreach (var c in (ArrayList)this.ctxColumn.CommandLinks)
            {
                if (c is C1.Win.C1Command.C1CommandLink cmd && cmd.Visible == true)
                {
                    commandLink = cmd;
                    break;
                }
            }
            if (commandLink == lnkColumnAccess)
            {
                this.lnkColumnAccess.Delimiter = false;
            }
            else
            {
                this.lnkColumnAccess.Delimiter = true;
            }
        }
    }
}
