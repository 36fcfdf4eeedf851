/*
 * Holds a formula's text value, which is never null, and converts it: to text as itself, and to a
 * number only when the trimmed text parses as a float in the invariant culture.
 */
using System.Globalization;

namespace Galtetro.Model
{
    public class StringOperand : ValueOperand
    {
        public static readonly StringOperand Empty = new StringOperand(string.Empty);

        public string Value { get; private set; }

        public StringOperand(string value)
        {
            // A null value becomes the empty text, so ToString and ToNumber never see null; the
            // empty text parses as no number, so ToNumber gives null for it.
            Value = value ?? string.Empty;
        }

        public override string ToString()
        {
            return Value;
        }

        public override StringOperand ToStringOp()
        {
            return this;
        }

        /// <summary>
        /// Text that reads as a number ("12.5", " 3 ") gives that number; other text gives null.
        /// </summary>
        public override NumberOperand ToNumber()
        {
            double number;
            if (double.TryParse(Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return new NumberOperand(number);
            return null;
        }
    }
}
