using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Galtetro.Model
{
    public partial class Table
    {
        /// <summary>
        /// Runs the table's checks: each rule compares the values of its two expressions, and
        /// the cells and columns its left expression refers to carry the result. A rule whose expressions
        /// cannot be evaluated fails.
        /// </summary>
        public TableValidationInfo Validate()
        {
            var info = new TableValidationInfo();
            foreach (var rule in ValidationRules.Where(r => !string.IsNullOrWhiteSpace(r.LeftExpr)))
            {
                var result = new ValidationResult { Source = rule };
                var refs = new List<object>();
                try
                {
                    var left = new FormulaEvaluator(rule.LeftExpr) { Env = NewFormulaEnvironment(-1) };
                    refs.AddRange(left.GetFormulaTooltipSegments(new FormulaReferenceModelResolver(Project), this).Item1.Select(s => s.Ref));
                    result.LeftValue = left.EvaluateValue();
                    result.RightValue = string.IsNullOrWhiteSpace(rule.RightExpr) ? null
                        : new FormulaEvaluator(rule.RightExpr) { Env = NewFormulaEnvironment(-1) }.EvaluateValue();
                    result.Passed = Compare(result.LeftValue, result.RightValue, rule.Operator?.Display ?? "=");
                }
                catch (FormulaException)
                {
                    result.Passed = false;
                }
                info.Cells.AddRange(refs.OfType<Cell>().Select(c => Tuple.Create(c, result)));
                info.Columns.AddRange(refs.OfType<Column>().Select(c => Tuple.Create(c, result)));
            }
            return info;
        }

        // 数值按数值比较，其余按文字比较。
        private static bool Compare(object left, object right, string op)
        {
            int order;
            double l, r;
            if (double.TryParse(Convert.ToString(left ?? 0, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out l)
                && double.TryParse(Convert.ToString(right ?? 0, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out r))
                order = Math.Abs(l - r) < 1e-9 ? 0 : l.CompareTo(r);
            else
                order = string.CompareOrdinal(Convert.ToString(left), Convert.ToString(right));
            switch (op)
            {
                case "<>": return order != 0;
                case ">": return order > 0;
                case ">=": return order >= 0;
                case "<": return order < 0;
                case "<=": return order <= 0;
                default: return order == 0;
            }
        }
    }
}
