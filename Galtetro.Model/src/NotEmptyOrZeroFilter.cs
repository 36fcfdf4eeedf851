/*
 * Keeps cells whose value is neither an empty string nor numerically zero. FilterValue.Equals
 * compares numbers as decimals, so 0.0 and 0L are dropped too.
 */
using System;

namespace Galtetro.Model
{
    [Serializable]
    public class NotEmptyOrZeroFilter : ByIndividualValueFilter
    {
        public NotEmptyOrZeroFilter(int col):base(col)
        {
        }
        public NotEmptyOrZeroFilter() : base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get { return candidate => (!candidate.Equals(string.Empty) && !candidate.Equals(decimal.Zero) && !candidate.Equals(0)); }
        }
    }
}
