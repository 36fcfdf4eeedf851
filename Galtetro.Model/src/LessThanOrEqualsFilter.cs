/*
 * Keeps cells that order at or before Value by FilterValue.CompareTo, with numbers compared as
 * decimals, so long 10 passes against int 10. Null cells pass because they order first. A type
 * mismatch or a thrown exception counts as no match.
 */
using System;

namespace Galtetro.Model
{
    public class LessThanOrEqualsFilter<T> : ComparisonFilter<T> where T : IComparable<T>
    {
        public LessThanOrEqualsFilter(int col,T value):base(col,value)
        {
        }
        public LessThanOrEqualsFilter():base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get 
            {
                return candidate =>
                    {
                        try
                        {
                            var val = FilterValue.FromObject(Value);
                            var cmp = candidate.CompareTo(val);
                            if (cmp == FilterValue.VALUE_CANNOT_COMPARE)
                                return false;
                            return cmp <= 0;
                        }
                        catch
                        {
                            return false;
                        }
                    };
            }
        }
    }
}
