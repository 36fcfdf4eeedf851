/*
 * Keeps cells whose value is null, an empty string or the bool false. The checks go through
 * FilterValue.Equals against raw objects, so " " is not empty.
 */
using System;

namespace Galtetro.Model
{
    [Serializable]
    public class EmptyFilter : ByIndividualValueFilter
    {
        public EmptyFilter(int col):base(col)
        {
        }
        public EmptyFilter()
            : base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get
            {
                return candidate => candidate.Equals(null) || candidate.Equals(string.Empty) || candidate.Equals(false);
            }
        }
    }
}
