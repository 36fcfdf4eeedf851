/*
 * Wraps one cell as its raw Value plus the text shown for it, and defines the equality and
 * ordering the value filters rely on. Any listed numeric type is compared as a decimal, so 3 and
 * 3.0 are equal, while other values compare only with their own type. When two values can't be
 * ordered, CompareTo returns a sentinel instead of throwing, and the comparison filters treat it
 * as no match.
 */
using System;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    [Serializable]
    public class FilterValue : IComparable<FilterValue>
    {
        /// <summary>
        /// Returned by CompareTo when two values can't be ordered; the comparison filters test for
        /// it before reading the sign.
        /// </summary>
        public const int VALUE_CANNOT_COMPARE = -2;

        [JsonProperty("value")]
        public Object Value { get; set; }
        [JsonProperty("display")]
        public string DisplayValue { get; set; }

        public FilterValue()
        {
            DisplayValue = string.Empty;
        }
        /// <summary>
        /// Trims string values only, in place; DisplayValue keeps its text.
        /// </summary>
        public FilterValue Trim()
        {
            string val = Value as string;
            if (val != null)
            {
                Value = val.Trim();
            }
            return this;
        }
        public static FilterValue FromObject(object value)
        {

            // An existing FilterValue is returned as the same instance, not wrapped again.
            FilterValue result = value as FilterValue;
            if (result != null)
            {
                return result;
            }
            return new FilterValue() { Value = value, DisplayValue = value == null ? string.Empty : value.ToString() };
        }
        public static FilterValue FromObject(object value, string displayValue)
        {

            FilterValue result = value as FilterValue;
            if (result != null)
            {
                // Here the existing instance's DisplayValue is overwritten in place.
                result.DisplayValue = displayValue ?? string.Empty;
                return result;
            }
            return new FilterValue() { Value = value, DisplayValue = displayValue ?? string.Empty };
        }

        public int CompareTo(FilterValue other)
        {
            // Nulls order first: null against null is 0, null against a value is -1, and a value
            // against null is 1.
            if (Value == null)
            {
                return other.Value == null ? 0 : -1;
            }
            if (other.Value == null)
            {
                return Value == null ? 0 : 1;
            }
            decimal val_this, val_other;
            // If both values are numeric types that TryConvertDecimal knows, they compare as
            // decimals: int 3 against double 2.5 gives 1.
            if (TryConvertDecimal(Value, out val_this) && TryConvertDecimal(other.Value, out val_other))
            {
                return val_this.CompareTo(val_other);
            }
            var valueType = other.Value.GetType();
            var thisValueType=Value.GetType(); 
            // From here the runtime types must match exactly, which keeps the DateTime cast below
            // valid; a string "3" against int 3 gives the sentinel.
            if (thisValueType!=valueType)
                return VALUE_CANNOT_COMPARE ;
            var result = VALUE_CANNOT_COMPARE;
            
            switch (Value)
            {
                case bool       val:
                    result = val.CompareTo(other.Value);
                    break;
                case char       val:
                    result = val.CompareTo(other.Value);
                    break;
                case string     val:
                    result = val.CompareTo(other.Value);
                    break;
                case DateTime   val:
                    // Time of day is ignored.
                    result = val.Date.CompareTo(((DateTime)other.Value).Date);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Widens the listed numeric types to decimal; any other type, sbyte and the unsigned types
        /// besides byte included, returns false. A float or double that is NaN or outside decimal's
        /// range throws OverflowException, which the comparison filters catch.
        /// </summary>
        public static bool TryConvertDecimal(Object value, out decimal dec)
        {
            switch (value)
            {
                case byte   val:
                    dec = new Decimal(val);
                    return true;
                case short  val:
                    dec = new Decimal(val);
                    return true;
                case int    val:
                    dec = new Decimal(val);
                    return true;
                case long   val:
                    dec = new Decimal(val);
                    return true;
                case float  val:
                    dec = new Decimal(val);
                    return true;
                case double val:
                    dec = new Decimal(val);
                    return true;
                case decimal val:
                    dec = val;
                    return true;
                default:
                    dec = default(Decimal);
                    return false;
            }
        }

        public override bool Equals(object value)
        {
            if (this == value)
                return true;
            var valueFilterValue = value as FilterValue;
            decimal val_this, val_other;

            // A FilterValue argument is compared by its Value: numbers as decimals, so 0 equals
            // 0.0m, and anything else with the value's own Equals.
            if (valueFilterValue != null)
            {
                if (Value == null)
                {
                    return valueFilterValue.Value == null;
                }

                if (TryConvertDecimal(Value, out val_this) && TryConvertDecimal(valueFilterValue.Value, out val_other))
                {
                    return val_this.Equals(val_other);
                }
                return Value.Equals(valueFilterValue.Value);
            }
            else
            {
                // A raw object is compared to Value the same way, which is what lets filters write
                // candidate.Equals(0).
                if (Value == null)
                {
                    return value == null;
                }
                if (TryConvertDecimal(Value, out val_this) && TryConvertDecimal(value, out val_other))
                {
                    return val_this.Equals(val_other);
                }
                return Value.Equals(value);
            }

        }
    

    public override string ToString()
    {
        // Returns null, not DisplayValue, when Value is null.
        return Value?.ToString();
    }
}

public class DifferentDataTypeException : Exception
{
    public DifferentDataTypeException() : base() { }
}
}
