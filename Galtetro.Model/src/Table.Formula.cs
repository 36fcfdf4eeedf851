using System.Collections.Generic;
using Galtetro.DTO;
using System.Drawing;
using System.Linq;

namespace Galtetro.Model
{
    public partial class Table
    {
        /// <summary>
        /// The table's control formula (see FormulaEvaluator.ApplyControl), as text.
        /// </summary>
        public string ControlFormula { get; private set; }

        public HashSet<Cell> ControlLockCells { get; } = new HashSet<Cell>();

        public HashSet<Row> ControlLockRows { get; } = new HashSet<Row>();

        public Dictionary<Cell, Color> ControlForeColorCells { get; } = new Dictionary<Cell, Color>();

        public Dictionary<Cell, Color> ControlBackColorCells { get; } = new Dictionary<Cell, Color>();

        public HashSet<Cell> ControlWarningCells { get; } = new HashSet<Cell>();

        public HashSet<Cell> ControlRemindCells { get; } = new HashSet<Cell>();

        public void UpdateControlFormula(string formula)
        {
            ControlFormula = formula;
            TagSettingsDirty();
        }

        /// <summary>
        /// Evaluates the control formula anew into the locked, coloured, warning and remind
        /// cells and the locked rows.
        /// </summary>
        public void EvalControlFormula()
        {
            ControlLockCells.Clear();
            ControlLockRows.Clear();
            ControlForeColorCells.Clear();
            ControlBackColorCells.Clear();
            ControlWarningCells.Clear();
            ControlRemindCells.Clear();
            if (!string.IsNullOrWhiteSpace(ControlFormula))
                new FormulaEvaluator(ControlFormula) { Env = NewFormulaEnvironment(-1) }.ApplyControl(this);
        }

        /// <summary>
        /// Whether the control formula leaves the row open to editing (no LockRow takes it).
        /// </summary>
        public bool IsControlFormulaAllowEditRow(Row row)
        {
            return !ControlLockRows.Contains(row);
        }

        public void LoadFormulaDependencies()
        {
            Project?.FormulaManager.Load(this);
        }

        /// <summary>
        /// Calculates the table: the column formulas (when includeColumnFormulas), the cell
        /// formulas and the title and foot cell formulas into their values, twice so that formulas
        /// reading other formulas' cells (Foot: another foot cell) settle, then the column caption
        /// formulas into the captions, then the control formula. Values typed over a formula stay;
        /// a formula that fails empties its cell (or caption), a control formula that fails leaves
        /// no cell controlled.
        /// </summary>
        public void TryApplyFormula(bool includeColumnFormulas)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                if (includeColumnFormulas)
                    foreach (var column in Columns.Where(c => c.HasFormula))
                        column.TryApplyFormula(false, true, true);
                foreach (var cell in Cells.Where(c => c.HasFormula && !c.IsExistManualInputValue).ToList())
                    cell.UpdateValue(EvaluateOrEmpty(cell.Formula, cell.Row.Index));
                foreach (var cell in TitleAndFootCells.Where(c => !string.IsNullOrEmpty(c.Formula)))
                {
                    cell.Value = EvaluateOrEmpty(cell.Formula, -1) ?? string.Empty;
                    TagTitleDirty();
                    TagFootDirty();
                }
            }
            foreach (var column in Columns.Where(c => !string.IsNullOrEmpty(c.CaptionFormula)))
                column.UpdateCaption(EvaluateOrEmpty(column.CaptionFormula, -1)?.ToString());
            try
            {
                EvalControlFormula();
            }
            catch (FormulaException)
            {
            }
        }

        /// <summary>
        /// The cells of the title (its title cell first) and of the foot.
        /// </summary>
        private IEnumerable<TableTitleCell> TitleAndFootCells
        {
            get { return new[] { Title.TitleCell }.Concat(Title.Rows.Concat(Foot.Rows).SelectMany(r => r.Cells)); }
        }

        /// <summary>
        /// The formula's value at the row (-1: none); empty (null) when the formula fails.
        /// </summary>
        private object EvaluateOrEmpty(string formula, int row)
        {
            try
            {
                return new FormulaEvaluator(formula) { Env = NewFormulaEnvironment(row) }.EvaluateValue();
            }
            catch (FormulaException)
            {
                return null;
            }
        }

        /// <summary>
        /// Calculates the tables the formulas of this table read (and theirs in turn), then this
        /// table, so that a reader of its values sees them settled.
        /// </summary>
        public void CalculateRecursive()
        {
            CalculateRecursive(new HashSet<Table>());
        }

        private void CalculateRecursive(HashSet<Table> calculated)
        {
            if (!calculated.Add(this))
                return;
            var formulas = Columns.Where(c => c.HasFormula).Select(c => c.Formula).Concat(Cells.Where(c => c.HasFormula).Select(c => c.Formula))
                .Concat(TitleAndFootCells.Select(c => c.Formula)).Concat(Columns.Select(c => c.CaptionFormula)).Where(f => !string.IsNullOrEmpty(f));
            foreach (var formula in formulas)
            {
                HashSet<Id64> tableIds;
                try
                {
                    tableIds = new FormulaEvaluator(formula).GetReferredTableIds();
                }
                catch (FormulaException)
                {
                    // A formula that does not parse reads no table; TryApplyFormula empties its cells.
                    continue;
                }
                foreach (var id in tableIds)
                    Project?.GetTableById(id)?.CalculateRecursive(calculated);
            }
            TryApplyFormula(true);
        }

        /// <summary>
        /// Adds (or renews) the total row at the bottom: 合计 in labelColumn and the sum of every
        /// other column that holds numbers.
        /// </summary>
        public void SumColumns(Column labelColumn)
        {
            var data = Rows.Where(r => r.Role != RowRole.AUTO_TOTAL).ToList();
            if (data.Count == 0)
                throw new TableModelException("表格没有数据行，无法合计");
            var total = Rows.FirstOrDefault(r => r.Role == RowRole.AUTO_TOTAL);
            if (total == null)
            {
                Rows.Append(1);
                total = Rows[Rows.Count - 1];
                total.UpdateRole(RowRole.AUTO_TOTAL);
            }
            this[total.Index, labelColumn.Index].UpdateFormula("\"合计\"");
            foreach (var column in Columns.Where(c => c != labelColumn && data.Any(r => this[r.Index, c.Index].Value is double)))
                this[total.Index, column.Index].UpdateFormula("Sum([2:" + Id + ":" + column.Id + "])");
            TryApplyFormula(false);
        }

        /// <summary>
        /// Removes the total rows SumColumns added.
        /// </summary>
        public void CancelSumColumns()
        {
            foreach (var row in Rows.Where(r => r.Role == RowRole.AUTO_TOTAL).Reverse().ToList())
                row.Remove();
        }

        internal FormulaEvaluationEnvironment NewFormulaEnvironment(int row)
        {
            return new FormulaEvaluationEnvironment
            {
                Resolver = new FormulaReferenceModelResolver(Project),
                HostTable = this,
                RowIndex = row,
                RefManager = Project?.DataReferenceManager,
                RefEvalContext = new DataReferenceEvaluationContext { Project = Project, CurrentTreeNode = TreeNode }
            };
        }
    }
}
