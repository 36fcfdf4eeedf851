using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// A value a formula evaluates to. Values that are not text or a number read as empty text
    /// and as no number.
    /// </summary>
    public abstract class Operand
    {
        public virtual StringOperand ToStringOp()
        {
            return StringOperand.Empty;
        }

        /// <summary>
        /// The value as a number, or null when it is not one.
        /// </summary>
        public virtual NumberOperand ToNumber()
        {
            return null;
        }

        /// <summary>
        /// A formula's =: as numbers when both values read as numbers, else as text. The result
        /// is the number 1 when they are equal and 0 when not.
        /// </summary>
        public Operand Equal(Operand other)
        {
            other = other ?? StringOperand.Empty;
            NumberOperand a = ToNumber(), b = other.ToNumber();
            bool equal = a != null && b != null ? a.Value == b.Value : ToStringOp().Value == other.ToStringOp().Value;
            return new NumberOperand(equal ? 1 : 0);
        }

        /// <summary>
        /// The value as a condition: a number is true unless it is 0; other values give null.
        /// </summary>
        public virtual bool? ToBool()
        {
            return null;
        }

        /// <summary>
        /// The plain value (a number as double, else its text), as cell values are held.
        /// </summary>
        public virtual object Evaluate()
        {
            return ToStringOp().Value;
        }

        /// <summary>
        /// Text as a value (an empty list, a chart's selection).
        /// </summary>
        public static implicit operator Operand(string text)
        {
            return new StringOperand(text);
        }

        /// <summary>
        /// The value as a set of values ordered by the rows they come from (the items of a
        /// drop-down list): the cells' values, a set's values, or the one value.
        /// </summary>
        public Operand ToValueSetOrderByRowIndex()
        {
            IEnumerable<Tuple<Row, ValueOperand>> set = this is CellsOperand ? ((CellsOperand)this).Cells.Select(c => Tuple.Create(c.Row, Cell.ChangeToValueOperand(c.Value, null)))
                : this is ValueSetOperand ? ((ValueSetOperand)this).Set
                : this is ValueOperand ? new[] { Tuple.Create((Row)null, (ValueOperand)this) }
                : Enumerable.Empty<Tuple<Row, ValueOperand>>();
            return new ValueSetOperand(set.OrderBy(t => t.Item1?.Index ?? -1).ToList());
        }
    }
}
