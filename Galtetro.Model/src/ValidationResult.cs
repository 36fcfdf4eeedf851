using System;
using System.Globalization;

namespace Galtetro.Model
{
    /// <summary>
    /// The outcome of one check rule: the values of its two sides and whether the comparison held.
    /// </summary>
    public class ValidationResult
    {
        public ValidationRule Source { get; set; }

        public object LeftValue { get; set; }

        public object RightValue { get; set; }

        public bool Passed { get; set; }

        /// <summary>
        /// A side's value as the check tooltip shows it: numbers plainly (no exponent, at most 15
        /// decimals), other values as their text, null as empty.
        /// </summary>
        public static string ValueToString(object value)
        {
            if (value is double)
                return ((double)value).ToString("0.###############", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
