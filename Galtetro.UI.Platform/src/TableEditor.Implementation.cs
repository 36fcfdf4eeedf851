/*
 * Keeps the C1FlexGrid view of a Table model in step with the model, and applies edits made
 * through the view back to the model. The Populate methods copy rows, columns, the fixed caption
 * rows and merges from the model into the grid. The merge and style methods change the model first
 * and then repopulate or repaint the grid. Style edits name one CellStyle property through an
 * expression and pass through Table.CellStyles.MutateAndGet. Other helpers match find text, copy
 * title, footer, page setup and fonts between tables, and resolve consolidate sources from the
 * server.
 */
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1FlexGrid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.ComponentModel;
using System.Linq.Expressions;
using Cell = Galtetro.Model.Cell;
using CellStyle = Galtetro.Model.CellStyle;
using Column = Galtetro.Model.Column;
using Row = Galtetro.Model.Row;
using MessageBox = Galtetro.UI.Controls.MessageBox;

namespace Galtetro.UI.Platform
{
    public partial class TableEditor : ISetTheme
    {
        #region impl
        /// <summary>
        /// Rebuilds the body merges. Each grid merge whose top-left lies past the fixed rows and
        /// columns is removed, then one range is added for each model CellMerge. Caption merges in
        /// the fixed rows are left untouched; PopulateColumns rebuilds those.
        /// </summary>
        private void PopulateMerges()
        {
            // ToList copies the matches so the loop below can remove them without changing the
            // sequence it enumerates.
            var mergedAreas = _grid.MergedRanges.Cast<CellRange>().Where(merge => merge.TopRow >= _grid.Rows.Fixed && merge.LeftCol >= _grid.Cols.Fixed).ToList();
            foreach (var merge in mergedAreas)
            {
                _grid.MergedRanges.Remove(merge);
            }
            foreach (CellMerge m in Table.MergedCells)
            {
                _grid.BodyAddMergedRange(m.TopLeft.Row.Index, m.TopLeft.Column.Index, m.BottomRight.Row.Index, m.BottomRight.Column.Index);
                // Both bounds are inclusive: a merge from (2,1) to (3,2) clears DataType on four
                // cells.
                for (int r = m.TopLeft.Row.Index; r <= m.BottomRight.Row.Index; ++r)
                {
                    for (int c = m.TopLeft.Column.Index; c <= m.BottomRight.Column.Index; ++c)
                    {
                        _grid.BodyGetCell(r, c).StyleNew.DataType = null;  // 避免"合并"单元格的显示策略刷新不及时，会将大叔自动改成科学记数法含e+
                    }
                }
            }
        }

        /// <summary>
        /// Copies one model column's width, visibility and editability onto its grid column, and
        /// clears DataType so the grid column holds no type of its own.
        /// </summary>
        private void PopulateColumn(Column model, C1.Win.C1FlexGrid.Column view)
        {
            view.Width = model.Width;
            view.Visible = model.Visible;
            view.DataType = null;
            view.AllowEditing = CanEditColumn(model);
        }

        /// <summary>
        /// All rows are copied inside one BeginUpdate/EndUpdate pair, so the grid redraws once
        /// after the body size, row heights, row-number column width and navigation tree are all
        /// updated.
        /// </summary>
        public void PopulateRows()
        {
            _grid.BeginUpdate();
            _grid.BodyRowsCount = Table.Rows.Count;  // 避免sheet太大SetData时由于没有rows对象而报错，这里修改前后没有什么额外开销
            for (int i = 0; i < Table.Rows.Count; ++i)
            {
                // Model row i goes to body row i.
                PopulateRow(Table.Rows[i], _grid.BodyGetRow(i));
            }
            if (_grid.Cols[0].Width < MIN_ROW_NUMBER_COL_WIDTH)
            {
                _grid.Cols[0].Width = MIN_ROW_NUMBER_COL_WIDTH;
            }
            // The navigation tree's nodes follow the rows shown (a sort, a subtotal, rows added,
            // removed or moved).
            ReBuildTableNavTree();
            _grid.EndUpdate();
        }

        /// <summary>
        /// Rebuilds the column settings and the fixed caption rows. _isUpdatingView stays set for
        /// the whole run. The body selection and scroll position are saved first so they can be
        /// restored after the fixed rows are removed and reinserted.
        /// </summary>
        public void PopulateColumns()
        {
            _isUpdatingView = true;
            var selRange = _grid.BodySelection;
            Point scroll = _grid.ScrollPosition;
            _grid.BodyColsCount = Table.Columns.Count;  // 避免sheet太大SetData时由于没有cols对象而报错，这里修改前后没有什么额外开销
            for (int i = 0; i < Table.Columns.Count; ++i)
            {
                PopulateColumn(Table.Columns[i], _grid.BodyGetCol(i));
            }
            // While a cell formula for this table is being edited and is not finishing, the header
            // shows a single row of column names instead of the multi-row captions.
            bool showColumnNumberInHeader = FormulaEditor.Context.Kind == FormulaContextKind.CellFormula && !FormulaEditor.IsFinishingEditing && FormulaEditor.Context.Table == Table;

            // Walks backwards so RemoveAt does not shift merges that are still unchecked; only
            // merges starting in the fixed caption rows go, and body merges stay.
            for (int i = _grid.MergedRanges.Count - 1; i >= 0; i--)
            {
                if (_grid.MergedRanges[i].TopRow < _grid.Rows.Fixed)
                {
                    _grid.MergedRanges.RemoveAt(i);
                }
            }

            int numCaptionRows = showColumnNumberInHeader ? 1 : _table.GetNumCaptionRows();  // 由于修改前没法确定result formula当前的状态，只能修改两边保证显示正常
            _grid.Rows.RemoveRange(0, _grid.Rows.Fixed);  // 清除旧的固定区域，修改fix行数会导致内容变化，因此需要提前清除
            _grid.Rows.InsertRange(0, numCaptionRows);
            _grid.Rows.Fixed = numCaptionRows;  // 不能重复设置，因为此处重置可能导致内容变化
            for (int i = 0; i < numCaptionRows; ++i)  // column caption中可能存在嵌套的"_"，而C1FlexGrid不支持自动换行显示
            {
                _grid.Rows[i].StyleNew.WordWrap = true;
            }

            if (showColumnNumberInHeader)
            {
                for (int i = 0; i < Table.Columns.Count; ++i)
                {
                    _grid.SetData(0, i + _grid.Cols.Fixed, Table.Columns[i].CaptionDisplay);  // 显示列名而不是自定义caption
                }
                _grid.Rows[0].Height = Table.SumHeaderHeight(Table.GetNumCaptionRows());
            }
            else
            {
                foreach (Column column in _table.Columns)
                {
                    // Splits a caption on '_' into one text per caption row: "Cost_Labor" puts
                    // "Cost" in row 0 and "Labor" in row 1 of that column.
                    string[] captions = column.CaptionDisplay.Split('_');
                    for (int j = 0; j < captions.Length; ++j)
                    {
                        _grid.SetData(j, column.Index + _grid.Cols.Fixed, captions[j]);
                    }
                }

                // 每次PopulateColumns之后必须重新设置(没看出C1Grid那些增删改操作会导致Merge区域变化，可能是Fixed行数重置导致)
                var captionMergeInfo = _table.GetMergeInfo(false);
                // GetMergeInfo ranges use model column numbers, so Cols.Fixed is added to both
                // column bounds; row bounds are used as given, since caption rows start at grid
                // row 0.
                foreach (var merge in captionMergeInfo)
                {
                    _grid.MergedRanges.Add(merge.r1, merge.c1 + _grid.Cols.Fixed, merge.r2, merge.c2 + _grid.Cols.Fixed);
                }

                for (int i = 0; i < numCaptionRows; ++i)
                {
                    // If no header height exists for row i, that row keeps its height, and the
                    // populate goes on instead of failing.
                    try
                    {
                        _grid.Rows[i].Height = _table.GetHeaderHeight(i);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        continue;
                    }
                }
            }

            // Color, font and alignment are applied to the whole fixed-row range of each column,
            // so all caption rows of one column share one style.
            for (int i = 0; i < Table.Columns.Count; ++i)
            {
                var column = Table.Columns[i];
                CellRange header = _grid.GetCellRange(0, i + _grid.Cols.Fixed, _grid.Rows.Fixed - 1, i + _grid.Cols.Fixed);
                header.StyleNew.ForeColor = column.CaptionStyle.ForeColor.Value;
                header.StyleNew.Font = column.GetCaptionFont();
                header.StyleNew.TextAlign = C1FlexGridEx.ToTextAlign(column.CaptionStyle.Align.Value);
            }
            // Each bound of the saved selection is clamped to the last body row or column. For
            // example, a saved BottomRow of 40 in a body that is now 30 rows tall becomes 29.
            Select(selRange.TopRow < _grid.BodyRowsCount ? selRange.TopRow : _grid.BodyRowsCount - 1, selRange.LeftCol < _grid.BodyColsCount ? selRange.LeftCol : _grid.BodyColsCount - 1,
                selRange.BottomRow < _grid.BodyRowsCount ? selRange.BottomRow : _grid.BodyRowsCount - 1, selRange.RightCol < _grid.BodyColsCount ? selRange.RightCol : _grid.BodyColsCount - 1);
            _grid.ScrollPosition = scroll;
            _grid.FilterManager.Populate();
            _grid.FilterManager.ResetGridColumnMergeRange();
            _isUpdatingView = false;
            DoLayout();  // 列宽变化可能导致高度变化，因此需要提前修正
        }

        /// <summary>
        /// A grid row is editable only when the model row is unlocked and CanEditRow also allows
        /// it.
        /// </summary>
        private void PopulateRow(Row model, C1.Win.C1FlexGrid.Row view)
        {
            view.Height = model.Height;
            view.AllowEditing = !model.IsLocked && CanEditRow(model);
        }

        /// <summary>
        /// Compares src with findWhat ordinally, ignoring case unless caseSensitive is set; Contain
        /// succeeds when IndexOf finds findWhat anywhere. An empty findWhat matches in every mode
        /// except Equals, where only an empty src matches. An unknown mode throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private bool FindImpl(string src, string findWhat, MatchMode mode, bool caseSensitive)
        {
            StringComparison flag = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            switch (mode)
            {
                case MatchMode.Equals:
                    return src.Equals(findWhat, flag);
                case MatchMode.StartWith:
                    return src.StartsWith(findWhat, flag);
                case MatchMode.EndWith:
                    return src.EndsWith(findWhat, flag);
                case MatchMode.Contain:
                    return src.IndexOf(findWhat, flag) >= 0;
            }
            throw new ArgumentOutOfRangeException("mode");
        }


        /// <summary>
        /// 改变某列如何填充的方式(填项目全称/填总金额元/填总金额万元)
        /// </summary>
        private void MutateTableColumnCellStyle<T>(Expression<Func<CellStyle, T>> propertySelector, T value, Column column)
        {
            // The selector must be a plain property access such as s => s.Align; any other
            // expression fails these casts. The resulting PropertyInfo is set by reflection on the
            // style being mutated.
            PropertyInfo pi = (PropertyInfo)((MemberExpression)propertySelector.Body).Member;
            if (CanEditColumn(column))
            {
                // The value is read before the mutation and handed to RollBackFormatStyle inside
                // it, after the chosen property has been set.
                bool? oldIsAllowManualInput = column.Style?.Format?.IsAllowEditOnExistFormula;//用来保留实现原有的样式
                // MutateAndGet takes the current style and a mutation and returns the style to
                // assign. When CanEditColumn refuses, the whole call does nothing.
                column.UpdateStyle(Table.CellStyles.MutateAndGet(column.Style, s =>
                {
                    pi.SetValue(s, value);
                    RollBackFormatStyle(s, oldIsAllowManualInput);
                }));
            }
        }

        /// <summary>
        /// Applies one style property to the selection in one of three ways. If no selected row has
        /// a column-0 cell for which ShouldApplyColumnFormula holds, each selected cell is set
        /// directly. Otherwise, with whole columns selected and no filter, the value goes on column
        /// styles, or on the table default when everything is selected, and is cleared from cells
        /// that follow the column formula. In the remaining case only such formula-following cells
        /// in the range are set.
        /// </summary>
        private void MutateCellStyle<T>(Expression<Func<CellStyle, T>> propertySelector, T value, bool updateTableDefaultIfSelectAll = true, bool clearCellStyleIfEntireColumn = true)
        {
            PropertyInfo pi = (PropertyInfo)((MemberExpression)propertySelector.Body).Member;
            bool isAutoHideRow = false;
            bool isEntireColumnMutatable = true;
            // Any filter may hide rows, so the cell-by-cell branches skip hidden rows and the
            // whole-column branch is switched off.
            if (_grid.FilterManager.Filters.Count > 0)//筛选过滤引起的行隐藏也需判断。过滤的第一条是case ，所以只要大于0
            {
                isAutoHideRow = true;
                isEntireColumnMutatable = false;
            }
            var selection = _grid.BodySelection;
            // Skip/Take picks the selected body rows: TopRow 3 and BottomRow 5 take three rows.
            // Only column 0 of each row is checked, whatever columns are selected.
            bool allRowsFormulaInColumn = Table.Rows.Skip(selection.TopRow).Take(selection.BottomRow - selection.TopRow + 1).All(r => !Table[r.Index, 0].ShouldApplyColumnFormula());
            if (allRowsFormulaInColumn)
            {
                foreach (Cell cell in Table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol))
                {
                    // With no filter every cell passes this test; with a filter, cells in hidden
                    // grid rows stay unchanged.
                    if (!isAutoHideRow || IsGridRowVisible(cell))
                    {
                        if (CanEditRow(cell.Row) && CanEditColumn(cell.Column))
                        {
                            cell.UpdateStyle(Table.CellStyles.MutateAndGet(cell.Style, s => pi.SetValue(s, value)));
                        }
                    }
                }
            }
            else if (_grid.IsEntireColumnSelected && isEntireColumnMutatable != false)
            {
                // When every row and column is selected, the table default gets the value. The
                // property is then set to null on every column style and on each cell that follows
                // the column formula, so none of them keeps its own value for it.
                if (updateTableDefaultIfSelectAll && _grid.IsEntireRowSelected)
                {
                    Table.UpdateDefaultStyle(Table.CellStyles.MutateAndGet(Table.DefaultStyle, s => pi.SetValue(s, value)));
                    foreach (Column column in Table.Columns)
                    {
                        bool? oldIsAllowManualInput = column.Style?.Format?.IsAllowEditOnExistFormula;
                        column.UpdateStyle(Table.CellStyles.MutateAndGet(column.Style, s => { pi.SetValue(s, null); RollBackFormatStyle(s, oldIsAllowManualInput); }));
                    }
                    foreach (Cell cell in Table.Cells)
                    {
                        if (cell.ShouldApplyColumnFormula())
                        {
                            cell.UpdateStyle(Table.CellStyles.MutateAndGet(cell.Style, s => pi.SetValue(s, null)));
                        }
                    }
                }
                else
                {
                    // Each selected column that CanEditColumn allows gets the value, and its
                    // IsAllowEditOnExistFormula is carried through RollBackFormatStyle.
                    for (int i = selection.LeftCol; i <= selection.RightCol; ++i)
                    {
                        Column column = Table.Columns[i];
                        if (CanEditColumn(column))
                        {
                            bool? oldIsAllowManualInput = column.Style?.Format?.IsAllowEditOnExistFormula;
                            column.UpdateStyle(Table.CellStyles.MutateAndGet(column.Style, s => { pi.SetValue(s, value); RollBackFormatStyle(s, oldIsAllowManualInput); }));
                        }

                    }
                    if (clearCellStyleIfEntireColumn)
                    {
                        // Scans every body row of the selected columns, not only the selected
                        // rows, and clears the property on cells that follow the column formula;
                        // CanEditRow is not checked here.
                        foreach (Cell cell in Table.EnumerateCellRange(0, selection.LeftCol, Table.Rows.Count - 1, selection.RightCol))
                        {
                            if (cell.ShouldApplyColumnFormula())
                            {
                                cell.UpdateStyle(Table.CellStyles.MutateAndGet(cell.Style, s => pi.SetValue(s, null)));
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Cell cell in Table.EnumerateCellRange(selection.TopRow, selection.LeftCol, selection.BottomRow, selection.RightCol))
                {
                    if (!isAutoHideRow || IsGridRowVisible(cell))
                    {
                        if (CanEditRow(cell.Row) && CanEditColumn(cell.Column) && cell.ShouldApplyColumnFormula())
                        {
                            cell.UpdateStyle(Table.CellStyles.MutateAndGet(cell.Style, s => pi.SetValue(s, value)));
                        }
                    }
                }
            }
            // Only styles changed, so a repaint is enough and no Populate call is made.
            _grid.Invalidate();
        }

        /// <summary>
        /// Maps a model row to its grid row by adding the fixed caption rows: with 2 caption rows,
        /// model row 5 is grid row 7. An index outside the grid counts as visible, so such cells
        /// are not skipped.
        /// </summary>
        private bool IsGridRowVisible(Cell cell)
        {
            int rowViewIndex = _grid.Rows.Fixed + cell.Row.Index;
            if (rowViewIndex < 0 || rowViewIndex >= _grid.Rows.Count)
            {
                return true;
            }
            return _grid.Rows[rowViewIndex].Visible;
        }
        //单元格样式刷
        private void TableStyleBrushImpl(Table source, Table dst)
        {
            // First collects the cells in dst Total rows that hold the quoted total-label formula
            // and exactly the default style with centered text. Their font can then follow a new
            // default at the end. After that the title, caption style, default font, page setup,
            // border style and footer are copied from source.
            List<Cell> oldTotalLabels = null;
            CellStyle oldTotalLabelStyle = null;
            foreach (var totalLabel in dst.Rows.Where(r => r.Role == RowRole.Total))
            {
                if (oldTotalLabelStyle == null)
                {
                    // Looks up the default style with Align set to Center. A null result means no
                    // cell can match, so the search stops.
                    oldTotalLabelStyle = dst.CellStyles.Get(dst.DefaultStyle, cs => cs.Align = CellTextAlign.Center);
                    if (oldTotalLabelStyle == null)
                    {
                        break;
                    }
                }
                // c holds the column count once; j scans every column of the Total row.
                for (int c = dst.Columns.Count, j = 0; j < c; ++j)
                {
                    Cell cell = dst[totalLabel.Index, j];
                    if (cell.Formula == "\"合计\"" && cell.Style != null && cell.Style.Equals(oldTotalLabelStyle))
                    {
                        if (oldTotalLabels == null)
                        {
                            oldTotalLabels = new List<Cell>();
                        }
                        oldTotalLabels.Add(cell);
                    }
                }
            }

            // The dst title cell is cloned before the source title is deserialized over it. Its
            // value, combo lists, comment, default value and IgnoreComboList are then restored, so
            // dst keeps its own title cell content while taking the source title's layout.
            var dstTitleCell = dst.Title.TitleCell.Clone();
            dst.Title.Deserialize(source.Title.Serialize());
            //assign clone value to new title cell ,this observed 'Title' type property may be a incorrect value, set it manually.
            dst.Title.TitleCell.Value = dstTitleCell.Value;
            dst.Title.TitleCell.ComboList = dstTitleCell.ComboList;
            dst.Title.TitleCell.Comment = dstTitleCell.Comment;
            dst.Title.TitleCell.DefaultValue = dstTitleCell.DefaultValue;
            dst.Title.TitleCell.IgnoreComboList = dstTitleCell.IgnoreComboList;
            dst.Title.TitleCell.MultiComboList = dstTitleCell.MultiComboList;

            // Title cell values are copied from source by position. The bounds come from source,
            // so dst's title needs at least as many rows and cells.
            for (int minRow = source.Title.Rows.Count, i = 0; i < minRow; ++i)
            {
                for (int minCol = source.Title.Rows[i].Cells.Count, j = 0; j < minCol; ++j)
                {
                    dst.Title.Rows[i].Cells[j].Value = source.Title.Rows[i].Cells[j].Value;
                }
            }
            dst.TagTitleDirty();
            foreach (Column column in dst.Columns)
            {
                // Every dst column takes the caption style of source column 0, so source must have
                // at least one column.
                column.UpdateCaptionStyle(source.Columns[0].CaptionStyle);//设置列名样式
            }
            bool tableDefaultStyleChanged = false;
            // Font family and size are compared and copied separately; either difference marks the
            // default as changed for the total-label update at the end.
            if (source.DefaultStyle.FontFamily != dst.DefaultStyle.FontFamily)
            {
                tableDefaultStyleChanged = true;
                dst.UpdateDefaultStyle(dst.CellStyles.MutateAndGet(dst.DefaultStyle, cs => { cs.FontFamily = source.DefaultStyle.FontFamily; }));
            }
            if (source.DefaultStyle.FontSize != dst.DefaultStyle.FontSize)
            {
                tableDefaultStyleChanged = true;
                dst.UpdateDefaultStyle(dst.CellStyles.MutateAndGet(dst.DefaultStyle, cs => { cs.FontSize = source.DefaultStyle.FontSize; }));
            }
            // Page setup goes across by Serialize/Deserialize and is tagged dirty, as the title
            // was.
            dst.PageSetup.Deserialize(source.PageSetup.Serialize());
            dst.TagPageSetupDirty();
            dst.UpdateBorderStyle(source.BorderStyle);
            dst.Foot.Deserialize(source.Foot.Serialize());
            // Footer values are copied by position with the same source-based bounds as the title.
            for (int minRow = source.Foot.Rows.Count, i = 0; i < minRow; ++i)
            {
                for (int minCol = source.Foot.Rows[i].Cells.Count, j = 0; j < minCol; ++j)
                {
                    dst.Foot.Rows[i].Cells[j].Value = source.Foot.Rows[i].Cells[j].Value;
                }
            }
            if (oldTotalLabels != null)
            {
                // The collected total labels are restyled only when the default font changed, and
                // then both family and size are set from source.
                if (tableDefaultStyleChanged)
                {
                    foreach (Cell cell in oldTotalLabels)//如果表格字体样式变化了，则刷新"合计"单元
                    {
                        CellStyle s = dst.CellStyles.MutateAndGet(cell.Style, cs =>
                        {
                            cs.FontFamily = source.DefaultStyle.FontFamily;
                            cs.FontSize = source.DefaultStyle.FontSize;
                        });
                        cell.UpdateStyle(s);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the stored ids of the consolidate settings into objects, showing a message and
        /// returning false at the first failure. For each source it fetches the project name, pulls
        /// the project and then its table, and maps the group and data column ids. The destination
        /// group and aggregate ids are then mapped against this table. An empty source list returns
        /// false without a message.
        /// </summary>
        private async Task<bool> ValidateConsolidateSettings()
        {
            if (Table.ConsolidateSettings.Sources.Count == 0)
            {
                return false;
            }
            foreach (var source in Table.ConsolidateSettings.Sources)
            {
                try
                {
                    var recvProj = await WebApiClient.GetProjectDto(source.ProjectId);
                    //本地不存在时返回空，因此需要在本地构造一个，方便后面执行Pull
                    source.Project = new Project() { Id = source.ProjectId, Name = recvProj.Name };
                    await Syncer.Pull(source.Project);//拉取项目级对象,必须先将Project也Pull下来，才能正常Pull Table
                }
                catch (HttpRequestException ex)
                {
                    // A WebException inside the HttpRequestException shows the project-deleted
                    // message; any other cause shows the inner exception's message if there is
                    // one, else the outer one.
                    if(ex.InnerException is WebException)
                    {
                        MessageBox.Show(MessageBoxIcon.None,"被合并表格所在的"+ StringConstBase.Current.Project+"已被删除，请重新设置合并参数。",MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show(MessageBoxIcon.None, (ex.InnerException ?? ex).Message, MessageBoxButtons.OK);
                    }
                   
                    return false;
                }
                source.Table = source.Project.GetTableById(source.TableId);
                if (source.Table == null)
                {
                    MessageBox.Show(MessageBoxIcon.None, "表格不存在，可能是表格已在云端删除，请重新设置", MessageBoxButtons.OK);
                    return false;
                }
                try
                {
                    await Syncer.Pull(source.Table, null);//拉取表格级对象
                }
                catch (HttpRequestException ex)
                {
                    MessageBox.Show(MessageBoxIcon.None, (ex.InnerException ?? ex).Message, MessageBoxButtons.OK);
                    return false;
                }

                // GroupSrc and DataSrc are rebuilt on each call in id-list order; a missing id
                // aborts with a message and leaves the list partly filled.
                source.GroupSrc = new List<Column>();
                foreach (var id in source.GroupSrcId)
                {
                    Column column = source.Table.Columns.GetById(id);
                    if (column == null)
                    {
                        MessageBox.Show(MessageBoxIcon.None, "分组列不存在，可能是列已在云端删除，请重新设置", MessageBoxButtons.OK);
                        return false;
                    }
                    source.GroupSrc.Add(column);
                }

                source.DataSrc = new List<Column>();
                foreach (var id in source.DataSrcId)
                {
                    Column column = source.Table.Columns.GetById(id);
                    if (column == null)
                    {
                        MessageBox.Show(MessageBoxIcon.None, "数据列不存在，可能是列已在云端删除，请重新设置", MessageBoxButtons.OK);
                        return false;
                    }
                    source.DataSrc.Add(column);
                }
            }

            // Destination lists are rebuilt the same way, from ids looked up in this table's own
            // columns.
            Table.ConsolidateSettings.GroupDest = new List<Column>();
            foreach (var id in Table.ConsolidateSettings.GroupDestId)
            {
                Column column = Table.Columns.GetById(id);
                if (column == null)
                {
                    MessageBox.Show(MessageBoxIcon.None, "目标分组列不存在", MessageBoxButtons.OK);
                    return false;
                }
                Table.ConsolidateSettings.GroupDest.Add(column);
            }

            Table.ConsolidateSettings.AggregateDest = new List<Column>();
            foreach (var id in Table.ConsolidateSettings.AggregateDestId)
            {
                Column column = Table.Columns.GetById(id);
                if (column == null)
                {
                    MessageBox.Show(MessageBoxIcon.None, "目标汇总列不存在", MessageBoxButtons.OK);
                    return false;
                }
                Table.ConsolidateSettings.AggregateDest.Add(column);
            }

            // Reached only when every source and destination id has resolved.
            return true;
        }

        /// <summary>
        /// body行是以0为起点的y坐标，列的值是以列坐标为坐标。
        /// </summary>
        private void MergeRowCellsImpl(int rowIndex, int leftCol, int rightCol)
        {
            // Each existing merge that AreMergesConflict reports against the one-row range is
            // unmerged through its top-left cell; ToList copies the matches first so unmerging
            // does not alter the sequence being enumerated.
            foreach (CellMerge overlapped in _table.MergedCells.Where(m => _table.AreMergesConflict(rowIndex, leftCol, rowIndex, rightCol, m.TopLeft.Row.Index, m.TopLeft.Column.Index, m.BottomRight.Row.Index, m.BottomRight.Column.Index)).ToList())
            {
                _table.UnmergeCells(overlapped.TopLeft.Row.Index, overlapped.TopLeft.Column.Index);
            }
            // Only the top-left cell is switched to string, both its data type and its style's
            // DataType; unlike MergeCellsImpl, the grid is not repopulated here.
            Cell one = Table[rowIndex, leftCol];
            one.ChangeDataType(typeof(string));  // 避免"合并"单元格的显示策略刷新不及时，会将大叔自动改成科学记数法含e+
            one.UpdateStyle(Table.CellStyles.MutateAndGet(one.Style, s => s.DataType = typeof(string)));
            _table.MergeCells(rowIndex, leftCol, rowIndex, rightCol);
        }

        /// <summary>
        /// Merges the current body selection in the model, then rebuilds the grid merges.
        /// Conflicting merges are unmerged first. A single fully selected Data, Header or Footer
        /// row becomes a Title row. The top-left cell is made a string before MergeCells runs.
        /// </summary>
        private void MergeCellsImpl()
        {
            CellRange sel = _grid.BodySelection;
            foreach (CellMerge overlapped in _table.MergedCells.Where(m => _table.AreMergesConflict(sel.TopRow, sel.LeftCol, sel.BottomRow, sel.RightCol, m.TopLeft.Row.Index, m.TopLeft.Column.Index, m.BottomRight.Row.Index, m.BottomRight.Column.Index)).ToList())  // 新的合并会覆盖旧重复的
            {
                _table.UnmergeCells(overlapped.TopLeft.Row.Index, overlapped.TopLeft.Column.Index);
            }
            // Applies only when exactly one whole row is selected; rows with other roles keep
            // their role.
            if (_grid.IsEntireRowSelected && sel.TopRow == sel.BottomRow)
            {
                switch (Table.Rows[sel.TopRow].Role)
                {
                    case RowRole.Data:
                    case RowRole.Header:
                    case RowRole.Footer:
                        Table.Rows[sel.TopRow].UpdateRole(RowRole.Title);  // 兼容旧版客户端(合并行视为title行)
                        break;
                }
            }
            Cell one = Table[sel.TopRow, sel.LeftCol];
            one.ChangeDataType(typeof(string));  // 避免"合并"单元格的显示策略刷新不及时，会将大叔自动改成科学记数法含e+
            one.UpdateStyle(Table.CellStyles.MutateAndGet(one.Style, s => s.DataType = typeof(string)));
            _table.MergeCells(sel.TopRow, sel.LeftCol, sel.BottomRow, sel.RightCol);
            // PopulateMerges runs between BeginUpdate and EndUpdate, so removing and re-adding the
            // ranges causes a single redraw.
            _grid.BeginUpdate();
            PopulateMerges();
            _grid.EndUpdate();
        }

        /// <summary>
        /// Gets a find/replace form from tableReplaceFactory and attaches both handlers whichever
        /// mode is shown, then opens it in replace or find mode.
        /// </summary>
        private void ShowReplaceForm(bool replace)
        {
            var frf = tableReplaceFactory.Get();
            frf.FindNextHandler += Frf_FindNextHandler;
            frf.ReplaceHandler += Frf_ReplaceHandler;
            if (replace)
            {
                frf.ShowReplace();
            }
            else
            {
                frf.ShowFind();
            }
        }
        #endregion
    }
}
