using System;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The panel of a table's check rules: a grid of rules (note, left expression, comparison,
    /// right expression) and an expression box. Entering the box edits the expression of the
    /// selected grid cell; while it is edited, cells clicked in the table are inserted at its
    /// caret. Enter writes it back, Escape drops it.
    /// </summary>
    public class ValidationEditor : UserControl
    {
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = true,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            SelectionMode = DataGridViewSelectionMode.CellSelect,
            // Made up front: Mono makes a grid's binding context when it is first read, which is
            // when the 比较 cell reads its items to begin an edit, and the change ends that edit,
            // so its drop-down would never open.
            BindingContext = new BindingContext()
        };
        private readonly TextBox _expression = new TextBox { Dock = DockStyle.Top };
        private DataGridViewCell _editingCell;

        public ValidationEditor()
        {
            _grid.Columns.Add("Note", "说明");
            _grid.Columns.Add("LeftExpr", "左式");
            var op = new DataGridViewComboBoxColumn { Name = "Operator", HeaderText = "比较" };
            op.Items.AddRange("=", "<>", ">", ">=", "<", "<=");
            _grid.Columns.Add(op);
            _grid.Columns.Add("RightExpr", "右式");
            _grid.CurrentCellChanged += (s, e) =>
            {
                if (!IsEditing) _expression.Text = IsExpressionCell(_grid.CurrentCell) ? _grid.CurrentCell.Value as string : string.Empty;
            };
            // What is picked or typed in the grid is kept when its cell is left.
            _grid.CellEndEdit += (s, e) => SaveRules();
            _expression.Enter += (s, e) => BeginEdit();
            _expression.KeyDown += Expression_KeyDown;
            Controls.Add(_grid);
            Controls.Add(_expression);
        }

        public event EventHandler BeganEditing;

        public event EventHandler FinishedEditing;

        /// <summary>
        /// The table whose rules are edited; references to it are written without its name.
        /// </summary>
        public Table ContextTable { get; set; }

        public bool IsEditing
        {
            get { return _editingCell != null; }
        }

        /// <summary>
        /// True when a reference inserted now takes the whole column ([A,*]).
        /// </summary>
        public bool HasStar
        {
            get { return FormulaEditor.NeedStar(_expression.Text, _expression.SelectionStart); }
        }

        public void InsertRefTextAndFocus(string text)
        {
            FormulaEditor.InsertRef(_expression, text);
            _expression.Focus();
        }

        public void RemoveRefAtPos()
        {
            FormulaEditor.RemoveRef(_expression);
        }

        /// <summary>
        /// Shows the rules of the context table.
        /// </summary>
        public void PopulateGrid()
        {
            _editingCell = null;
            _grid.Rows.Clear();
            if (ContextTable == null) return;
            foreach (var rule in ContextTable.ValidationRules)
            {
                _grid.Rows.Add(rule.Note, rule.LeftExpr, rule.Operator?.Display, rule.RightExpr);
            }
        }

        public void SetTheme()
        {
            Theme.SetCurrentTree(this);
        }

        // 把表格里的规则写回上下文表格。
        private void SaveRules()
        {
            if (ContextTable == null) return;
            ContextTable.ValidationRules.Clear();
            foreach (DataGridViewRow row in _grid.Rows)
            {
                if (row.IsNewRow) continue;
                var op = row.Cells["Operator"].Value as string;
                ContextTable.ValidationRules.Add(new ValidationRule
                {
                    Note = row.Cells["Note"].Value as string,
                    LeftExpr = row.Cells["LeftExpr"].Value as string,
                    Operator = new ValidationOperator(op ?? "="),
                    RightExpr = row.Cells["RightExpr"].Value as string
                });
            }
            ContextTable.TagSettingsDirty();
        }

        private static bool IsExpressionCell(DataGridViewCell cell)
        {
            return cell != null && (cell.OwningColumn.Name == "LeftExpr" || cell.OwningColumn.Name == "RightExpr");
        }

        private void BeginEdit()
        {
            if (IsEditing || !IsExpressionCell(_grid.CurrentCell)) return;
            _editingCell = _grid.CurrentCell;
            BeganEditing?.Invoke(this, EventArgs.Empty);
        }

        private void Expression_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsEditing || (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)) return;
            if (e.KeyCode == Keys.Enter)
            {
                DataGridViewRow row = _editingCell.OwningRow.IsNewRow ? _grid.Rows[_grid.Rows.Add()] : _editingCell.OwningRow;
                row.Cells[_editingCell.ColumnIndex].Value = _expression.Text;
                SaveRules();
            }
            else
            {
                _expression.Text = _editingCell.Value as string;
            }
            _editingCell = null;
            e.SuppressKeyPress = true;
            _grid.Focus();
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }
    }
}
