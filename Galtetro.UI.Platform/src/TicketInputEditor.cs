using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Galtetro.Model;
using Galtetro.UI.Controls;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The ticket input editor: the rows of a table taken one at a time as records, listed in the
    /// navigation panel (as a tree by the ticket's navigation columns when it has them), and the
    /// current record's ticket shown in a grid over the table at the scale set.
    /// </summary>
    public class TicketInputEditor
    {
        private const int RowHeightStep = 5;
        private readonly ListBox _records = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly TicketNavGrid _navTree = new TicketNavGrid();
        private bool _changed;
        private TicketInputTableVM _vm;

        public TicketInputEditor()
        {
            View.Rows.Fixed = 0;
            View.Cols.Fixed = 0;
            // Only the fields of a record can be typed into; a typed value goes to its row.
            View.BeforeEdit += (s, e) => e.Cancel = _vm == null || _vm.GetCellVM(e.Row, e.Col).Column == null || _vm.GetTableRow(e.Row) < 0;
            // A typed value that does not convert to its cell's data type (the cell style's, then
            // the column's) is refused, as the table's grid refuses it, and the row keeps its value.
            View.ValidateEdit += (s, e) =>
            {
                var cell = Table[_vm.GetTableRow(e.Row), _vm.GetCellVM(e.Row, e.Col).Column.Index];
                var value = Cell.ChangeDataTypeImpl(View.Editor.Text, cell.DisplayDataType);
                e.Cancel = value != null && !cell.DisplayDataType.IsInstanceOfType(value);
            };
            View.AfterEdit += (s, e) => UpdateValue(e.Row, e.Col);
            _records.SelectedIndexChanged += (s, e) =>
            {
                if (_records.SelectedIndex != RecordIndex)
                    GoTo(_records.SelectedIndex);
            };
            _navTree.View.BodySelectionChanged += (s, e) =>
            {
                var node = _navTree.View.Row < 0 ? null : _navTree.View.Rows[_navTree.View.Row].UserData as TableNavGrid.NavNode;
                if (node != null && node.Rows.Count > 0)
                    GoTo(node.Rows[0]);
            };
        }

        public Table Table { get; private set; }

        /// <summary>
        /// The grid the current record's ticket is shown in.
        /// </summary>
        public C1FlexGrid View { get; } = new C1FlexGrid { Dock = DockStyle.Top, AllowMerging = AllowMergingEnum.Custom, AllowResizing = AllowResizingEnum.None };

        /// <summary>
        /// The row of the table the ticket shows; -1 when the table has none.
        /// </summary>
        public int RecordIndex { get; private set; } = -1;

        public double WidthScale { get; private set; } = 1;

        public double HeightScale { get; private set; } = 1;

        /// <summary>
        /// Lists the table's records in the navigation panel and shows the first.
        /// </summary>
        public void ShowNavTreePanelForTableEditor(Table table)
        {
            // The record shown follows the table's changes (an edit, undo or redo in its grid).
            if (Table != null)
                Table.CommandsManager.Executed -= FlagSomeUserStayedCellChanged;
            Table = table;
            table.CommandsManager.Executed += FlagSomeUserStayedCellChanged;
            Control list = table.Ticket.NavColumns.Count > 0 ? (Control)_navTree.View : _records;
            if (list.Parent != Program.MainForm.NavigationPanel)
                Program.MainForm.NavigationPanel.Controls.Add(list);
            list.BringToFront();
            _navTree.Ticket = table.Ticket;
            _navTree.Nav = table.Ticket.NavColumns.Select(id => table.Columns.GetById(id)).Where(c => c != null).ToList();
            ListRecords(table.Rows.Count > 0 ? 0 : -1);
        }

        /// <summary>
        /// Shows the ticket grid over the table in the main panel for the table's records, or
        /// hides it (table null).
        /// </summary>
        public void ShowTicketView(Table table)
        {
            View.Visible = table != null;
            if (table == null)
                return;
            var panel = Program.MainForm.MainPanel;
            if (View.Parent != panel)
            {
                panel.Controls.Add(View);
                // Under the formula bar, over the table that fills the rest.
                panel.Controls.SetChildIndex(View, 1);
            }
            if (Table != table)
                ShowNavTreePanelForTableEditor(table);
        }

        /// <summary>
        /// Chooses the columns the records' navigation tree is built from; on OK the tree is
        /// built anew by them.
        /// </summary>
        public void SetNavColumns()
        {
            if (Table == null)
                return;
            var form = new FormTicketNav
            {
                Ticket = Table.Ticket,
                InputVM = new TicketInputTableVM(Table.Ticket, RecordIndex < 0 ? null : new TicketRecord(Table.Rows[RecordIndex])),
                Result = Table.Ticket.NavColumns.Select(id => Table.Columns.GetById(id)).Where(c => c != null).ToList(),
                Title = "导航树设置"
            };
            if (form.ShowDialog() != DialogResult.OK)
                return;
            Table.Ticket.NavColumns = form.Result.Select(c => c.Id).ToList();
            Table.Ticket.IsCacheExpired = true;
            ShowNavTreePanelForTableEditor(Table);
        }

        /// <summary>
        /// Exports every record of the table as a ticket to an Excel workbook, one sheet a record.
        /// </summary>
        public void ExportRecords()
        {
            if (Table == null || Table.Rows.Count == 0)
                return;
            using (var dialog = new SaveFileDialog { Title = "导出表单", Filter = "Excel 工作簿 (*.xlsx)|*.xlsx", FileName = Table.TreeNode.Name + ".xlsx" })
            {
                if (dialog.ShowDialog(Program.MainForm.View) != DialogResult.OK)
                    return;
                var records = new List<Tuple<TicketTable, TicketRecord, string>>();
                foreach (var row in Table.Rows)
                    records.Add(Tuple.Create(Table.Ticket, new TicketRecord(row), _records.Items[row.Index].ToString()));
                try
                {
                    new TicketExportXlsx().BatchExportToFile(dialog.FileName, records);
                }
                catch (IOException ex)
                {
                    MessageBox.Show(Program.MainForm.View, ex.Message, "导出表单");
                }
            }
        }

        private void ListRecords(int index)
        {
            _records.BeginUpdate();
            _records.Items.Clear();
            if (Table != null)
                foreach (var row in Table.Rows)
                    _records.Items.Add((row.Index + 1) + "  " + (Table.Columns.Count > 0 ? Table[row.Index, 0].GetDisplayValue(true) : ""));
            _records.EndUpdate();
            _navTree.Populate();
            GoTo(index);
        }

        private void GoTo(int index)
        {
            RecordIndex = index;
            if (index < _records.Items.Count)
                _records.SelectedIndex = index;
            ShowRecord();
        }

        /// <summary>
        /// Fills the grid with the current record's ticket at the width and height scale.
        /// </summary>
        private void ShowRecord()
        {
            if (Table == null)
                return;
            _vm = new TicketInputTableVM(Table.Ticket, RecordIndex < 0 || RecordIndex >= Table.Rows.Count ? null : new TicketRecord(Table.Rows[RecordIndex]));
            _vm.CalculateTicket(false);
            View.BeginUpdate();
            View.Rows.Count = 0;
            View.MergedRanges.Clear();
            View.Rows.Count = _vm.GetRowsCount();
            View.Cols.Count = _vm.GetColumnsCount();
            for (int k = 0; k < View.Cols.Count; k++)
            {
                View.Cols[k].Width = (int)(Table.Ticket.Columns[k].Width * WidthScale);
                View.Cols[k].Visible = !Table.Ticket.Columns[k].IsHiddenColumn;
            }
            int height = 0;
            for (int i = 0; i < View.Rows.Count; i++)
            {
                View.Rows[i].Height = (int)(_vm.GetRowHeight(i) * HeightScale);
                height += View.Rows[i].Height;
                for (int k = 0; k < View.Cols.Count; k++)
                {
                    var cell = _vm.GetCellVM(i, k);
                    var style = View.GetCellRange(i, k).StyleNew;
                    style.Font = cell.Font;
                    style.TextAlign = C1FlexGridEx.ToTextAlign(cell.Align);
                    if (!cell.BackColor.IsEmpty)
                        style.BackColor = cell.BackColor;
                    if (!cell.ForeColor.IsEmpty)
                        style.ForeColor = cell.ForeColor;
                    View.SetData(i, k, cell.IsField && cell.Column == null ? "(无效列引用)" : cell.GetDisplayValue());
                }
            }
            foreach (var m in _vm.Merges)
                View.MergedRanges.Add(m.TopRow, m.LeftColumn, m.BottomRow, m.RightColumn);
            View.Height = Math.Min(height + 4, Math.Max(100, Program.MainForm.MainPanel.Height / 2));
            View.EndUpdate();
        }

        /// <summary>
        /// Writes the value typed into a field to the record's row through the table's update
        /// command (so it can be undone and the formulas follow; the record is shown again on its
        /// Executed), then shows the table again.
        /// </summary>
        private void UpdateValue(int row, int col)
        {
            var column = _vm.GetCellVM(row, col).Column;
            var cell = Table[_vm.GetTableRow(row), column.Index];
            Table.CommandsManager.ExecuteCommand(new CellUpdateValueCommand(cell, View[row, col]) { IsExistManualInputValue = cell.HasCellFormulaOrColumnFormula });
            Program.MainForm.TableEditor.PopulateTable();
        }

        /// <summary>
        /// Notes that a cell of the table changed while a record is shown, so the next save writes,
        /// and shows the record again.
        /// </summary>
        public void FlagSomeUserStayedCellChanged()
        {
            _changed = true;
            ShowRecord();
        }

        public void PreviousRecord()
        {
            if (RecordIndex > 0)
                GoTo(RecordIndex - 1);
        }

        public void NextRecord()
        {
            if (Table != null && RecordIndex < Table.Rows.Count - 1)
                GoTo(RecordIndex + 1);
        }

        /// <summary>
        /// Removes the record shown, after asking.
        /// </summary>
        public void DeleteRecord()
        {
            if (Table == null || RecordIndex < 0)
                return;
            if (MessageBox.Show(Program.MainForm.View, "删除当前表单？", "删除表单", MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;
            Table.Rows.Remove(RecordIndex, 1);
            _changed = true;
            // The table's grid is shown again first: it applies the formulas, so the record shown
            // next has the totals of the rows left.
            Program.MainForm.TableEditor.PopulateTable();
            ListRecords(Math.Min(RecordIndex, Table.Rows.Count - 1));
        }

        /// <summary>
        /// Saves the table when a cell changed since the last save, or always when force is set;
        /// showMessage tells the user it was saved.
        /// </summary>
        public void SaveRecord(bool force, bool showMessage)
        {
            if (Table == null || !force && !_changed)
                return;
            Table.Save();
            _changed = false;
            if (showMessage)
                MessageBox.Show(Program.MainForm.View, "表单已保存。", "保存表单");
        }

        public void MoveUpRow()
        {
            if (Table == null || RecordIndex <= 0)
                return;
            Table.Rows.Move(RecordIndex, 1, RecordIndex - 1);
            _changed = true;
            ListRecords(RecordIndex - 1);
            Program.MainForm.TableEditor.PopulateTable();
        }

        public void MoveDownRow()
        {
            if (Table == null || RecordIndex < 0 || RecordIndex >= Table.Rows.Count - 1)
                return;
            Table.Rows.Move(RecordIndex, 1, RecordIndex + 2);
            _changed = true;
            ListRecords(RecordIndex + 1);
            Program.MainForm.TableEditor.PopulateTable();
        }

        public void IncreaseRowHeight()
        {
            SetRowHeight(RowHeightStep);
        }

        public void DecreaseRowHeight()
        {
            SetRowHeight(-RowHeightStep);
        }

        private void SetRowHeight(int change)
        {
            if (Table == null || RecordIndex < 0)
                return;
            var row = Table.Rows[RecordIndex];
            row.UpdateHeight(Math.Max(RowHeightStep, row.Height + change));
            _changed = true;
            Program.MainForm.TableEditor.PopulateTable();
        }

        public void SetWidthScale(double scale)
        {
            WidthScale = scale;
            ShowRecord();
        }

        public void SetHeightScale(double scale)
        {
            HeightScale = scale;
            ShowRecord();
        }
    }
}
