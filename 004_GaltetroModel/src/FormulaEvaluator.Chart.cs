using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Formulas of a chart dashboard: they also read the selection of the dashboard's list boxes
    /// and button groups (GetValue) and give tables (Table) and trees (TreeList, also the
    /// drop-down lists of table cells) of values.
    /// </summary>
    public partial class FormulaEvaluator
    {
        /// <summary>
        /// The formula's value for a chart: as EvaluateToOperand, with GetValue answered by
        /// Env.GetChartInputValueCallback.
        /// </summary>
        public Operand EvaluateOnChart()
        {
            return EvaluateToOperand();
        }

        /// <summary>
        /// The charts the formula reads with GetValue("name").
        /// </summary>
        public FormulaReferencesChart GetReferencesChart()
        {
            var result = new FormulaReferencesChart();
            foreach (var call in Calls(Root).Where(c => string.Equals(c.Text, "GetValue", StringComparison.OrdinalIgnoreCase)))
            {
                if (call.Args.Count == 1 && call.Args[0].Kind == 's')
                    result.ChartNameReferences.Add(call.Args[0].Text);
            }
            return result;
        }

        /// <summary>
        /// The order a list of values from the formula takes: ascending for DistinctUp, descending
        /// for DistinctDown.
        /// </summary>
        public IsFillFormula IsFill()
        {
            return new IsFillFormula { IsLqAsc = Calls("DistinctUp"), IsLqDesc = Calls("DistinctDown") };
        }

        /// <summary>
        /// GetValue("name"): the value selected in the dashboard's chart of that name.
        /// </summary>
        private Operand ChartInputValue(Node n, Context x)
        {
            Arity(n, 1, 1);
            if (Env?.GetChartInputValueCallback == null)
                throw new FormulaNotApplicableException("GetValue 只能用于图表");
            return Env.GetChartInputValueCallback(Eval(n.Args[0], x, false).ToStringOp().Value);
        }

        /// <summary>
        /// Table(列1, 列2, ...): the columns side by side, one row a row of their values (title and
        /// header rows, which caption the table, left out), each column named after its caption.
        /// </summary>
        private Operand DataTable(Node n, Context x)
        {
            var columns = n.Args.Select(arg => CellsOf(Eval(arg, x, true), n.Text).Where(c => c.Row.Role != RowRole.Title && c.Row.Role != RowRole.Header).ToList()).ToList();
            var names = columns.Select(cells => cells.Count == 0 ? string.Empty : cells[0].Column.CaptionDisplay).ToList();
            var rows = new List<Operand[]>();
            for (int r = 0; r < columns.Select(cells => cells.Count).DefaultIfEmpty(0).Max(); r++)
                rows.Add(columns.Select(cells => r < cells.Count ? (Operand)ValueOf(cells[r]) : null).ToArray());
            return new DataTableOperand(names, rows);
        }

        /// <summary>
        /// TreeList(键列, 第一级列, 第二级列, ...): the rows as a tree, one level a level column,
        /// each value once under its parent; a node of the last level holds the row's key, the
        /// others their text. A row ends at its first empty level value.
        /// </summary>
        private Operand TreeList(Node n, Context x)
        {
            Arity(n, 2, int.MaxValue);
            var columns = n.Args.Select(arg => CellsOf(Eval(arg, x, true), n.Text).Where(c => c.Row.Role != RowRole.Title && c.Row.Role != RowRole.Header).ToList()).ToList();
            var roots = new List<TreeListNode>();
            for (int r = 0; r < columns[0].Count; r++)
            {
                var level = roots;
                for (int c = 1; c < columns.Count && r < columns[c].Count; c++)
                {
                    var text = ValueOf(columns[c][r]).ToStringOp().Value;
                    if (text.Length == 0)
                        break;
                    var node = level.FirstOrDefault(t => t.Text == text);
                    if (node == null)
                        level.Add(node = new TreeListNode { Text = text, Value = c == columns.Count - 1 ? ValueOf(columns[0][r]) : new StringOperand(text) });
                    level = node.Children;
                }
            }
            return new TreeListOperand(roots);
        }
    }
}
