/*
 * Runs a table's checks. Each rule's expressions are evaluated with no row (-1), and Compare
 * orders the two values with the rule's operator. The result is recorded against every cell and
 * column that the left expression refers to.
 */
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
        /// cannot be evaluated fails. An empty side is the empty text, as the check tooltip reads it.
        /// </summary>
        public TableValidationInfo Validate()
        {
            var info = new TableValidationInfo();
            // A rule with a blank left expression gives no result at all.
            foreach (var rule in ValidationRules.Where(r => !string.IsNullOrWhiteSpace(r.LeftExpr)))
            {
                var result = new ValidationResult { Source = rule, LeftValue = string.Empty, RightValue = string.Empty };
                // References are gathered before either side is evaluated, so if a side then
                // throws, the cells and columns already gathered still receive the failed result.
                var refs = new List<object>();
                try
                {
                    var left = new FormulaEvaluator(rule.LeftExpr) { Env = NewFormulaEnvironment(-1) };
                    refs.AddRange(left.GetFormulaTooltipSegments(new FormulaReferenceModelResolver(Project), this).Item1.Select(s => s.Ref));
                    result.LeftValue = left.EvaluateValue() ?? string.Empty;
                    // A blank right expression compares against the empty text. With a left value
                    // of 0 and "=", Compare reads the empty side as 0, so the rule passes.
                    result.RightValue = (string.IsNullOrWhiteSpace(rule.RightExpr) ? null
                        : new FormulaEvaluator(rule.RightExpr) { Env = NewFormulaEnvironment(-1) }.EvaluateValue()) ?? string.Empty;
                    // A rule with no operator checks for equality.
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

        // 数值按数值比较（空值作 0），其余按文字比较。
        private static bool Compare(object left, object right, string op)
        {
            int order;
            double l, r;
            // The empty text is read as 0 before parsing. Left "12.5" against a right double of
            // 12.5 compares as numbers, and 0.1+0.2 against 0.3 counts as equal within 1e-9. If
            // either side fails to parse, the two texts are compared by ordinal order.
            if (double.TryParse(Convert.ToString(Equals(left, string.Empty) ? 0 : left, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out l)
                && double.TryParse(Convert.ToString(Equals(right, string.Empty) ? 0 : right, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out r))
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
                // Any operator text other than the five listed above, "=" included, tests
                // equality.
                default: return order == 0;
            }
        }
    }
}
