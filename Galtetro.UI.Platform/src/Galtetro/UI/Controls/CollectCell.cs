using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Galtetro.UI.Controls.CellCollect;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// One term of a cell's collection formula: an amount of an account in a ledger report, added
    /// or subtracted. A formula is its terms written one after another as
    /// "+科目余额表[1001].期初借方余额-明细账[2202].贷方发生额".
    /// </summary>
    public class CollectCell
    {
        public enum OperateEnum
        {
            加,
            减
        }

        private static readonly Regex TermPattern = new Regex(@"([+-])([^\[+-]+)\[([^\]]*)\]\.([^+-]+)");

        public OperateEnum Operate { get; set; }

        public CollectObjectEnum Object { get; set; }

        /// <summary>
        /// The account code.
        /// </summary>
        public string Subject { get; set; }

        public AmountEnum Amount { get; set; }

        public override string ToString()
        {
            return (Operate == OperateEnum.加 ? "+" : "-") + Object + "[" + Subject + "]." + Amount;
        }

        public static string ToFormula(IEnumerable<CollectCell> terms)
        {
            return string.Concat(terms.Select(t => t.ToString()));
        }

        /// <summary>
        /// The terms of a formula; none for an empty one. A term naming an unknown report or
        /// amount is left out.
        /// </summary>
        public static List<CollectCell> Parse(string formula)
        {
            var terms = new List<CollectCell>();
            foreach (Match m in TermPattern.Matches(formula ?? string.Empty))
            {
                CollectObjectEnum obj;
                AmountEnum amount;
                if (Enum.TryParse(m.Groups[2].Value, out obj) && Enum.TryParse(m.Groups[4].Value, out amount))
                    terms.Add(new CollectCell
                    {
                        Operate = m.Groups[1].Value == "+" ? OperateEnum.加 : OperateEnum.减,
                        Object = obj,
                        Subject = m.Groups[3].Value,
                        Amount = amount
                    });
            }
            return terms;
        }
    }
}
