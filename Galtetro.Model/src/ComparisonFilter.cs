/*
 * Base for filters that compare a cell against one typed Value. Subclasses give the predicate, and
 * ToFormula turns the known subclasses into a text condition on a column reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Galtetro.Model
{
    [Serializable]
    public abstract class ComparisonFilter<T> : ByIndividualValueFilter where T : IComparable<T>
    {
        [XmlAttribute]
        public T Value { get; set; }

        public ComparisonFilter(int col, T value):base(col)
        {
            this.Value = value;
        }
        public ComparisonFilter():base()
        {
   
        }

        /// <summary>
        /// Keyed by open generic type definitions, so any EqualsFilter&lt;T&gt; maps to "="
        /// whatever T is. A type missing here, such as OutsideRangeFilter&lt;T&gt;, falls back to
        /// the base, which throws NotSupportedException for it.
        /// </summary>
        private static readonly Dictionary<Type, string> Operators = new Dictionary<Type, string>
        {
            { typeof(EqualsFilter<>), "=" }, { typeof(NotEqualsFilter<>), "<>" },
            { typeof(GreaterThanFilter<>), ">" }, { typeof(GreaterThanOrEqualsFilter<>), ">=" },
            { typeof(LessThanFilter<>), "<" }, { typeof(LessThanOrEqualsFilter<>), "<=" }
        };

        /// <summary>
        /// The comparison as a condition on the column: a number as it is, other values quoted.
        /// </summary>
        public override string ToFormula(string column)
        {
            string op;
            if (!GetType().IsGenericType || !Operators.TryGetValue(GetType().GetGenericTypeDefinition(), out op))
                return base.ToFormula(column);
            object value = Value;
            // Numbers go unquoted in invariant culture, so 1.5 on A1 gives A1>1.5. Strings, dates,
            // bools and null are quoted with inner quotes doubled, so a"b gives "a""b" and null
            // gives "".
            if (value is IConvertible && !(value is string) && !(value is DateTime) && !(value is bool))
                return column + op + Convert.ToString(value, CultureInfo.InvariantCulture);
            return column + op + "\"" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\"", "\"\"") + "\"";
        }
    }
}
