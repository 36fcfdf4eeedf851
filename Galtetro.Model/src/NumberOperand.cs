/*
 * A formula's number value: itself as a number, invariant-culture text, and true unless zero.
 */
using System.Globalization;

namespace Galtetro.Model
{
    public class NumberOperand : ValueOperand
    {
        public double Value { get; private set; }

        public NumberOperand(double value)
        {
            Value = value;
        }

        public override StringOperand ToStringOp()
        {
            // Invariant culture keeps 2.5 as "2.5" whatever decimal separator the machine's locale
            // uses.
            return new StringOperand(Value.ToString(CultureInfo.InvariantCulture));
        }

        public override NumberOperand ToNumber()
        {
            return this;
        }

        public override object Evaluate()
        {
            return Value;
        }

        public override bool? ToBool()
        {
            return Value != 0;
        }
    }
}
