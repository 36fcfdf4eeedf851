using System;
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that gives a set of values, each with the row it comes from.
    /// </summary>
    public class ValueSetOperand : Operand
    {
        /// <summary>
        /// The set with no values, which a list formula that fails gives.
        /// </summary>
        public static readonly ValueSetOperand Empty = new ValueSetOperand(new Tuple<Row, ValueOperand>[0]);

        public IEnumerable<Tuple<Row, ValueOperand>> Set { get; private set; }

        public ValueSetOperand(IEnumerable<Tuple<Row, ValueOperand>> set)
        {
            Set = set;
        }
    }
}
