using System;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The ticket input editor: the rows of a table taken one at a time as records, listed in the
    /// navigation panel, with the scale the ticket is shown at.
    /// </summary>
    public class TicketInputEditor
    {
        private const int RowHeightStep = 5;
        private readonly ListBox _records = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private bool _changed;

        public TicketInputEditor()
        {
            _records.SelectedIndexChanged += (s, e) => RecordIndex = _records.SelectedIndex;
        }

        public Table Table { get; private set; }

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
            Table = table;
            if (_records.Parent != Program.MainForm.NavigationPanel)
                Program.MainForm.NavigationPanel.Controls.Add(_records);
            _records.BringToFront();
            ListRecords(table.Rows.Count > 0 ? 0 : -1);
        }

        private void ListRecords(int index)
        {
            _records.BeginUpdate();
            _records.Items.Clear();
            if (Table != null)
                foreach (var row in Table.Rows)
                    _records.Items.Add((row.Index + 1) + "  " + (Table.Columns.Count > 0 ? Table[row.Index, 0].GetDisplayValue(true) : ""));
            _records.EndUpdate();
            GoTo(index);
        }

        private void GoTo(int index)
        {
            RecordIndex = index;
            if (index < _records.Items.Count)
                _records.SelectedIndex = index;
        }

        /// <summary>
        /// Notes that a cell of the table changed while a record is shown, so the next save writes.
        /// </summary>
        public void FlagSomeUserStayedCellChanged()
        {
            _changed = true;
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
        }

        public void MoveDownRow()
        {
            if (Table == null || RecordIndex < 0 || RecordIndex >= Table.Rows.Count - 1)
                return;
            Table.Rows.Move(RecordIndex, 1, RecordIndex + 2);
            _changed = true;
            ListRecords(RecordIndex + 1);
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
        }

        public void SetWidthScale(double scale)
        {
            WidthScale = scale;
        }

        public void SetHeightScale(double scale)
        {
            HeightScale = scale;
        }
    }
}
