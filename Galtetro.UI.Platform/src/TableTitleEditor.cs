using C1.Win.C1FlexGrid;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    // 表格标题编辑器
    /// <summary>
    /// Edits the title above the table body the way TableFootEditor edits the foot: grid row 0 is
    /// the title cell across the whole width, each further row a title row, whose last cell takes
    /// the rest of the row. The owner is told through Changed (mark the table's title dirty and
    /// lay out again, since the height may change) and BeganEditing (end the other editing areas).
    /// </summary>
    public class TableTitleEditor
    {
        // 表格标题编辑控件。
        public C1FlexGridEx View { get { return _grid; } }

        // 表格标题数据。
        public TableTitle Title { get; set; }

        // 指示是否正在编辑表格标题。
        public bool IsEditing { get; private set; }

        // 表格标题补充信息编辑器。
        public AuxEditor AuxEditor { get; private set; }

        // 标题内容或样式改变后。
        public event EventHandler Changed;

        // 进入编辑表格标题时。
        public event EventHandler BeganEditing;

        // 表格视图。
        private readonly C1FlexGridEx _grid;

        /// <summary>
        /// Row heights go through this manager; the title row follows its font, the other rows
        /// keep the dragged height in the model.
        /// </summary>
        private readonly GridResizingManager _gridResizingManager;

        // 下拉列表编辑期间保留的单元格。
        private List<TableTitleCell> _preserveAuxEditSelection = new List<TableTitleCell>();

        // 表格标题编辑器构造器。
        public TableTitleEditor()
        {
            _grid = new C1FlexGridEx();
            _grid.AllowSorting = AllowSortingEnum.None;
            _grid.AllowResizing = AllowResizingEnum.Rows;
            _grid.ScrollBars = ScrollBars.None;
            _grid.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None;
            _grid.AllowMerging = AllowMergingEnum.Custom;
            _grid.AllowEditing = true;
            _grid.FocusRect = FocusRectEnum.None;
            // The title shows as text over the table, without grid lines.
            _grid.Styles.Normal.Border.Style = BorderStyleEnum.None;
            _grid.Rows.Count = 0;
            _grid.Rows.Fixed = 0;
            _grid.Cols.Count = 1;
            _grid.Cols.Fixed = 0;

            _grid.BodyOwnerDrawCell += _grid_BodyOwnerDrawCell;
            _grid.BeforeEdit += _grid_BeforeEdit;
            _grid.AfterEdit += _grid_AfterEdit;
            _grid.Enter += _grid_Enter;
            _grid.SelChange += (s, e) => SetFormulaContext();

            AuxEditor = new AuxEditor();
            _gridResizingManager = new GridResizingManager(_grid);
            _gridResizingManager.ResizeRow += _gridResizingManager_ResizeRow;
        }

        // 填充数据源到控件。
        public void Populate()
        {
            _grid.BeginUpdate();
            var sel = _grid.Selection;
            _grid.MergedRanges.Clear();
            if (Title == null)
            {
                _grid.Rows.Count = 0;
                _grid.EndUpdate();
                return;
            }
            int cols = Math.Max(1, Title.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(0).Max());
            _grid.Rows.Count = Title.Rows.Count + 1;
            _grid.Cols.Count = cols;
            for (int row = 0; row < _grid.Rows.Count; row++)
            {
                int count = row == 0 ? 1 : Title.Rows[row - 1].Cells.Count;
                if (count < cols)
                {
                    _grid.MergedRanges.Add(row, Math.Max(0, count - 1), row, cols - 1);
                }
                for (int col = 0; col < cols; col++)
                {
                    var cell = GetCell(row, col);
                    _grid[row, col] = cell?.Value;
                    if (cell != null) PopulateCell(row, col, cell);
                }
                _grid.Rows[row].Height = row == 0 ? GetTitleRowHeight() : Title.Rows[row - 1].Height;
            }
            _grid.Select(sel);
            _grid.EndUpdate();
            AdjustSize();
        }

        // 调整控件宽度及列宽。
        public void AdjustSize()
        {
            // The title spans the panel that holds it; the columns share that width equally.
            if (_grid.Parent != null)
            {
                _grid.Left = 0;
                _grid.Width = _grid.Parent.ClientSize.Width;
            }
            int cols = _grid.Cols.Count;
            for (int i = 0; i < cols; i++)
            {
                _grid.Cols[i].Width = _grid.Width * (i + 1) / cols - _grid.Width * i / cols;
            }
        }

        public int GetHeight()
        {
            int h = 0;
            for (int i = 0; i < _grid.Rows.Count; i++)
            {
                h += _grid.Rows[i].HeightDisplay;
            }
            return h;
        }

        // 结束编辑表格标题。
        public void LeaveEdit()
        {
            if (!IsEditing) return;
            IsEditing = false;
            _grid.Select(-1, -1);
            Program.MainForm.SwitchStateTo(MainFormView.Table);
        }

        // 结束表格输入控件的编辑状态。
        public void FinishEditorInputStatus(bool isCancel)
        {
            try
            {
                if (_grid.Editor != null)
                {
                    // true取消编辑FALSE保存数据；保存不了时取消，编辑框总会关闭。
                    if (isCancel || !_grid.FinishEditing(false))
                    {
                        _grid.FinishEditing(true);
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log(ex, "结束表格标题区的编辑输入状态时发生了未预期的异常");
            }
        }

        // 应用指定的字体名称。
        public void SetFontFamily(string ff)
        {
            MutateSelection(cell => cell.FontFamily = ff);
        }

        // 应用指定的字体大小。
        public void SetFontSize(float fontSize)
        {
            MutateSelection(cell => cell.FontSize = fontSize);
        }

        /// <summary>
        /// One size up (GrowFont) or down (ShrinkFont) from the first selected cell's size, for
        /// the whole selection.
        /// </summary>
        public void GrowFont()
        {
            var cells = GetSelectedCells();
            if (cells.Count > 0) SetFontSize(Galtetro.UI.Controls.FontSize.Grow(cells[0].FontSize));
        }

        public void ShrinkFont()
        {
            var cells = GetSelectedCells();
            if (cells.Count > 0) SetFontSize(Galtetro.UI.Controls.FontSize.Shrink(cells[0].FontSize));
        }

        // 应用指定的前景色。
        public void SetForeColor(Color color)
        {
            MutateSelection(cell => cell.ForeColor = color);
        }

        // 应用指定的背景色。
        public void SetBackColor(Color color)
        {
            MutateSelection(cell => cell.BackColor = color);
        }

        // 加粗或取消加粗字体。
        public void SetBold(bool v)
        {
            MutateSelection(cell => cell.Bold = v);
        }

        public void SetItalic(bool v)
        {
            MutateSelection(cell => cell.Italic = v);
        }

        // 显示设置单元格注释的跳出编辑框。
        public void SetEditCommentDialog()
        {
            var cell = GetSelectedCells().FirstOrDefault();
            if (cell == null) return;
            AuxEditor.New();
            AuxEditor.View.CommentValue = cell.Comment;
            if (AuxEditor.ShowComment() == DialogResult.OK && AuxEditor.View.QueryCommentValueChanged)
            {
                cell.Comment = AuxEditor.View.CommentValue;
                OnChanged();
            }
        }

        // 显示下拉列表的跳出编辑框。
        public void SetComboListDialog()
        {
            // The cells are kept until the list window closes, since clicks in the table move
            // the selection meanwhile; the first cell's settings are shown and the result goes
            // to all of them.
            _preserveAuxEditSelection = GetSelectedCells();
            var cell = _preserveAuxEditSelection.FirstOrDefault();
            if (cell == null) return;
            AuxEditor.New();
            AuxEditor.View.AllowFreeInput = cell.IgnoreComboList;
            AuxEditor.View.AllowMultiSelect = cell.MultiComboList;
            AuxEditor.View.Value = cell.ComboList ?? string.Empty;
            var sel = _grid.Selection;
            LeaveEdit();
            _grid.Select(sel);
            AuxEditor.Closed += AuxEditor_Closed;
            AuxEditor.ShowList(Program.MainForm.View);
        }

        // 增加行高。
        public void IncreaseRowHeight()
        {
            var sel = _grid.Selection;
            if (Title == null || !sel.IsValid) return;
            // The title row's height follows its font, so only the rows under it change.
            for (int row = Math.Max(1, sel.TopRow); row <= sel.BottomRow; row++)
            {
                Title.Rows[row - 1].Height += 5;
            }
            OnChanged();
        }

        // 减少行高。
        public void DecreaseRowHeight()
        {
            var sel = _grid.Selection;
            if (Title == null || !sel.IsValid) return;
            for (int row = Math.Max(1, sel.TopRow); row <= sel.BottomRow; row++)
            {
                Title.Rows[row - 1].Height -= 5;
            }
            OnChanged();
        }

        // 统一行高。
        public void UnifyRowHeight()
        {
            var sel = _grid.Selection;
            if (Title == null || !sel.IsValid) return;
            int top = Math.Max(1, sel.TopRow);
            int rowCount = sel.BottomRow - top + 1;
            if (rowCount <= 0) return;
            int rowHeight = Title.Rows.Skip(top - 1).Take(rowCount).Sum(r => r.Height) / rowCount;
            for (int row = top; row <= sel.BottomRow; row++)
            {
                Title.Rows[row - 1].Height = rowHeight;
            }
            OnChanged();
        }

        // 应用当前主题。
        public void SetTheme()
        {
            Theme.SetCurrentObject(_grid);
            _grid.Invalidate();
        }

        private void AuxEditor_Closed(object sender, EventArgs e)
        {
            AuxEditor.Closed -= AuxEditor_Closed;
            if (AuxEditor.View.DialogResult == DialogResult.OK)
            {
                foreach (var cell in _preserveAuxEditSelection)
                {
                    cell.IgnoreComboList = AuxEditor.View.AllowFreeInput;
                    cell.MultiComboList = AuxEditor.View.AllowMultiSelect;
                    cell.ComboList = AuxEditor.View.Value;
                }
                OnChanged();
            }
            _grid.Select();
        }

        private void _grid_Enter(object sender, EventArgs e)
        {
            if (AuxEditor.IsEditing || Title == null || _gridResizingManager.IsResizing) return;
            if (!IsEditing)
            {
                IsEditing = true;
                // Ending the other editing areas switches to the table view, so that comes first.
                BeganEditing?.Invoke(this, EventArgs.Empty);
                Program.MainForm.SwitchStateTo(MainFormView.EditingTitle);
            }
            SetFormulaContext();
        }

        /// <summary>
        /// Points the formula bar at the selected title cell, as the foot editor does for a foot
        /// cell, enabled with schema permission; while a formula is edited the bar keeps its target,
        /// so clicks insert references.
        /// </summary>
        private void SetFormulaContext()
        {
            var formulaEditor = Program.MainForm.FormulaEditor;
            var cell = GetSelectedCells().FirstOrDefault();
            if (!IsEditing || cell == null || formulaEditor.IsEditing) return;
            formulaEditor.Context.TitleOrFoot = cell;
            formulaEditor.Context.Kind = FormulaContextKind.TitleOrFoot;
            formulaEditor.Populate();
            formulaEditor.View.Enabled = Program.MainForm.TableEditor.HasSchemaPermission();
        }

        // 不是公式单元格才可编辑。
        private void _grid_BeforeEdit(object sender, RowColEventArgs e)
        {
            var cell = GetCell(e.Row, e.Col);
            if (cell == null || !string.IsNullOrEmpty(cell.Formula))
            {
                e.Cancel = true;
            }
        }

        // 应用编辑结果。
        private void _grid_AfterEdit(object sender, RowColEventArgs e)
        {
            GetCell(e.Row, e.Col).Value = _grid[e.Row, e.Col] ?? string.Empty;
            OnChanged();
        }

        // 单元格显示格式化后的值。
        private void _grid_BodyOwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {
            if (Title == null || e.Row >= _grid.Rows.Count) return;
            e.Text = GetCell(e.Row, e.Col)?.GetDisplayValue() ?? string.Empty;
        }

        // 调整行高的事件方法。
        private void _gridResizingManager_ResizeRow(object sender, ResizeEventArgs e)
        {
            // The title row's height follows its font.
            if (e.RowCol == 0) return;
            Title.Rows[e.RowCol - 1].Height = e.HeightWidth;
            OnChanged();
        }

        private void MutateSelection(Action<TableTitleCell> mutate)
        {
            var cells = GetSelectedCells();
            if (cells.Count == 0) return;
            cells.ForEach(mutate);
            OnChanged();
        }

        // 重新填充并通知所有者。
        private void OnChanged()
        {
            Populate();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        // 选中的单元格，合并的单元格只计一次。
        private List<TableTitleCell> GetSelectedCells()
        {
            var cells = new List<TableTitleCell>();
            var sel = _grid.Selection;
            if (Title == null || !sel.IsValid) return cells;
            for (int row = sel.TopRow; row <= sel.BottomRow; row++)
            {
                for (int col = sel.LeftCol; col <= sel.RightCol; col++)
                {
                    var cell = GetCell(row, col);
                    if (cell != null && !cells.Contains(cell)) cells.Add(cell);
                }
            }
            return cells;
        }

        private TableTitleCell GetCell(int row, int col)
        {
            if (row == 0) return Title.TitleCell;
            var cells = Title.Rows[row - 1].Cells;
            return cells.Count == 0 ? null : cells[Math.Min(col, cells.Count - 1)];
        }

        // 填充单元格样式。
        private void PopulateCell(int row, int col, TableTitleCell cell)
        {
            // Colours the cell does not set come from the grid's (themed) normal style.
            var style = _grid.GetCellRange(row, col).StyleNew;
            style.Clear();
            style.Font = CreateFont(cell);
            if (!cell.ForeColor.IsEmpty) style.ForeColor = cell.ForeColor;
            if (!cell.BackColor.IsEmpty) style.BackColor = cell.BackColor;
            style.TextAlign = C1FlexGridEx.ToTextAlign(cell.Align);
            // Only the left margin is used; it holds the indent.
            style.Margins = new System.Drawing.Printing.Margins(cell.Margin, 0, 0, 0);
            style.WordWrap = true;
        }

        // 标题行的高度随其字体。
        private int GetTitleRowHeight()
        {
            using (var font = CreateFont(Title.TitleCell))
            {
                return Math.Max(TableFoot.DefaultRowHeight, font.Height + 16);
            }
        }

        /// <summary>
        /// The cell's font; a cell without a family or size takes the grid's.
        /// </summary>
        private Font CreateFont(TableTitleCell cell)
        {
            var fs = FontStyle.Regular;
            if (cell.Bold) fs |= FontStyle.Bold;
            if (cell.Italic) fs |= FontStyle.Italic;
            if (cell.Strikeout) fs |= FontStyle.Strikeout;
            if (cell.Underline) fs |= FontStyle.Underline;
            string family = string.IsNullOrEmpty(cell.FontFamily) ? _grid.Font.FontFamily.Name : cell.FontFamily;
            return new Font(family, cell.FontSize > 0 ? cell.FontSize : _grid.Font.Size, fs);
        }
    }
}
