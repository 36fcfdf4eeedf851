/*
 * Keeps cells that are null, an empty string or numerically zero. FilterValue.Equals compares
 * numbers as decimals, so 0L and 0.0 match too.
 */
using System;

namespace Galtetro.Model
{
    [Serializable]
    public class EmptyOrZeroFilter : ByIndividualValueFilter
    {
        public EmptyOrZeroFilter(int col):base(col)
        {
        }
        public EmptyOrZeroFilter()
            : base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get { return candidate => candidate.Equals(null) || candidate.Equals(string.Empty) || candidate.Equals(decimal.Zero) || candidate.Equals(0); }
        }
    }
}
