using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Formulas of a chart dashboard: they also read the selection of the dashboard's list boxes
    /// and button groups (GetValue) and give tables (Table, its summary TableH and cross table
    /// TableCross) and trees (TreeList, also the drop-down lists of table cells) of values.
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
            var columns = DataColumns(n, x);
            var names = columns.Select(Caption).ToList();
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
            var columns = DataColumns(n, x);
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

        /// <summary>
        /// TableH(分类列, 值列1, ...): the summary (汇总) of Table: one row a category, first as it
        /// comes, each value column the sum of the category's rows.
        /// </summary>
        private Operand SummaryTable(Node n, Context x)
        {
            Arity(n, 2, int.MaxValue);
            var columns = DataColumns(n, x);
            var rows = new List<Operand[]>();
            foreach (var group in Groups(columns[0]))
                rows.Add(new Operand[] { new StringOperand(group.Key) }.Concat(columns.Skip(1).Select(c => (Operand)new NumberOperand(Sum(c, group)))).ToArray());
            return new DataTableOperand(columns.Select(Caption).ToList(), rows);
        }

        /// <summary>
        /// TableCross(行分类列, 列分类列, 值列): the cross table (交叉表): one row a category of the
        /// first column, one column a category of the second, each cell the sum of the values of
        /// the rows of both.
        /// </summary>
        private Operand CrossTable(Node n, Context x)
        {
            Arity(n, 3, 3);
            var columns = DataColumns(n, x);
            var across = Groups(columns[1]);
            var rows = new List<Operand[]>();
            foreach (var group in Groups(columns[0]))
                rows.Add(new Operand[] { new StringOperand(group.Key) }.Concat(across.Select(a => (Operand)new NumberOperand(Sum(columns[2], group.Intersect(a))))).ToArray());
            var names = new[] { Caption(columns[0]) }.Concat(across.Select(a => a.Key)).ToList();
            return new DataTableOperand(names, rows);
        }

        /// <summary>
        /// The cells of each column argument, without the title and header rows that caption the
        /// table.
        /// </summary>
        private List<List<Cell>> DataColumns(Node n, Context x)
        {
            return n.Args.Select(arg => CellsOf(Eval(arg, x, true), n.Text).Where(c => c.Row.Role != RowRole.Title && c.Row.Role != RowRole.Header).ToList()).ToList();
        }

        /// <summary>
        /// The caption of a column argument's column; empty when it has no cells.
        /// </summary>
        private static string Caption(List<Cell> cells)
        {
            return cells.Count == 0 ? string.Empty : cells[0].Column.CaptionDisplay;
        }

        /// <summary>
        /// The positions of the cells by their text, the texts in the order they come; empty texts
        /// are left out.
        /// </summary>
        private static List<IGrouping<string, int>> Groups(List<Cell> cells)
        {
            return Enumerable.Range(0, cells.Count).GroupBy(i => ValueOf(cells[i]).ToStringOp().Value).Where(g => g.Key.Length > 0).ToList();
        }

        private static double Sum(List<Cell> cells, IEnumerable<int> positions)
        {
            return positions.Where(i => i < cells.Count).Select(i => ValueOf(cells[i]).ToNumber()).Where(v => v != null).Sum(v => v.Value);
        }
    }
}
