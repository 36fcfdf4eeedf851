/*
 * The lazy properties create the document, preview, ticket-input and ticket-printer objects on
 * first use. The print commands go through Preview with CurrentTable, or with every project table
 * that is on this machine and readable. The information label is built once and afterwards only
 * refreshed, shown or hidden. The column, style and row-owner commands act only when the table
 * editor exists and holds a table.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.Model;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The editors the ribbon's document, print and ticket commands hand on to, and the members
    /// those commands call.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Each of these stays null until its property, or ShowInformation for the label, first
        /// creates it.
        /// </summary>
        private DocumentEditor _documentEditor;
        private TablePreview _preview;
        private TicketInputEditor _ticketInputEditor;
        private TicketPrinter _ticketPrinter;
        private Label _information;

        public DocumentEditor CurrentDocumentEditor
        {
            get { return _documentEditor ?? (_documentEditor = new DocumentEditor()); }
        }

        public TablePreview Preview
        {
            get { return _preview ?? (_preview = new TablePreview()); }
        }

        public TicketInputEditor TicketInputEditor
        {
            get { return _ticketInputEditor ?? (_ticketInputEditor = new TicketInputEditor()); }
        }

        public TicketPrinter TicketPrinter
        {
            get { return _ticketPrinter ?? (_ticketPrinter = new TicketPrinter()); }
        }

        /// <summary>
        /// Shows the print preview of the table opened last; the ribbon follows the preview view
        /// while it is open.
        /// </summary>
        public void PrintPreview()
        {
            if (CurrentTable == null)
                return;
            // The state is set to the preview view for Preview.Show and back to Table once Show
            // returns. SwitchStateTo turns Table into _tableView, so a table opened in ticket
            // input returns to ticket input.
            SwitchStateTo(MainFormView.TablePreview);
            Preview.Show(CurrentTable, View);
            SwitchStateTo(MainFormView.Table);
        }

        public void Print()
        {
            if (CurrentTable != null)
                Preview.Print(CurrentTable);
        }

        /// <summary>
        /// Prints every table of the project on this machine, after asking; the caption is the
        /// button's.
        /// </summary>
        public Task BatchPrint_Click(string caption)
        {
            // Every path returns an already completed task; any printing is done synchronously
            // before the return.
            if (CurrentProject == null)
                return Task.FromResult(0);
            // Tables that are not on this machine or are corrupted are dropped before counting, so
            // the number in the question is the number printed. For example, 10 nodes with one
            // missing file ask about 9 tables.
            var tables = CurrentProject.GetAllTableNodes().Select(n => n.Table.LoadAndReturn()).Where(t => t.LocalExists && !t.IsCorrupted).ToList();
            if (MessageBox.Show(View, "打印项目中的 " + tables.Count + " 张表格？", caption, MessageBoxButtons.OKCancel) != DialogResult.OK)
                return Task.FromResult(0);
            foreach (var table in tables)
                Preview.Print(table);
            return Task.FromResult(0);
        }

        public void SwitchToTicketDesignView()
        {
            SwitchStateTo(MainFormView.TicketDesign);
        }

        /// <summary>
        /// Shows the name and size of the table opened last beside it.
        /// </summary>
        public void ShowInformation()
        {
            if (_information == null)
            {
                _information = new Label { Dock = DockStyle.Right, Width = 200, Padding = new Padding(8) };
                View.Controls.Add(_information);
                // SetChildIndex sets its place in the window's z-order, which WinForms docking
                // uses to share the space among the docked controls.
                View.Controls.SetChildIndex(_information, 1);
            }
            // Refreshed on each call; a table with 12 rows and 5 columns shows its name, then
            // 行数：12, then 列数：5 on separate lines.
            _information.Text = CurrentTable == null ? "没有打开的表格。"
                : CurrentTable.GetCanonicalName() + "\n行数：" + CurrentTable.Rows.Count + "\n列数：" + CurrentTable.Columns.Count;
            _information.Visible = true;
        }

        public void HideInformation()
        {
            // Does nothing before the label is first created.
            if (_information != null)
                _information.Visible = false;
        }

        // The table commands below hand on to the table editor while a table is open.
        public void MoveLeftColumn()
        {
            // _tableEditor is read directly, not through the TableEditor property, so these
            // commands never create the editor.
            if (_tableEditor?.Table != null)
                _tableEditor.MoveLeftColumns();
        }

        public void MoveRightColumn()
        {
            if (_tableEditor?.Table != null)
                _tableEditor.MoveRightColumns();
        }

        public void IncreaseColumnWidth()
        {
            if (_tableEditor?.Table != null)
                _tableEditor.RibbonIncreaseColumnWidthClicked();
        }

        public void DecreaseColumnWidth()
        {
            if (_tableEditor?.Table != null)
                _tableEditor.RibbonDecreaseColumnWidthClicked();
        }

        public void SetTableStyle(int internalNumber)
        {
            if (_tableEditor?.Table != null)
                _tableEditor.SetBorderStyle(TableBorderStyle.FromInternalNumber(internalNumber));
        }

        public void SetRowOwnerExclusive(bool exclusive)
        {
            if (_tableEditor?.Table == null)
                return;
            _tableEditor.Table.RowOwnerExclusive = exclusive;
            // The flag is changed first and TagSettingsDirty follows; the lock display is
            // refreshed last so it reflects the new value.
            _tableEditor.Table.TagSettingsDirty();
            _tableEditor.RefreshTableLockShowStatus();
        }

        public void SetRowOwnerLoad(bool load)
        {
            if (_tableEditor?.Table == null)
                return;
            // Same order as in SetRowOwnerExclusive: change, mark dirty, refresh.
            _tableEditor.Table.RowOwnerLoad = load;
            _tableEditor.Table.TagSettingsDirty();
            _tableEditor.RefreshTableLockShowStatus();
        }

        public void GenerateBatchFormula()
        {
            if (_tableEditor?.Table != null)
                _tableEditor.GenerateBatchFormula();
        }
    }
}
