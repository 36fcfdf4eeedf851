/*
 * Keeps cells that order before Value by FilterValue.CompareTo; with int 10, a decimal 9.5 passes.
 * Because CompareTo puts null first, a null cell passes against any non-null Value. Values of
 * another type, and any thrown exception, count as no match.
 */
using System;

namespace Galtetro.Model
{
    public class LessThanFilter<T> : ComparisonFilter<T> where T:IComparable<T>
    {
        public LessThanFilter(int col,T value):base(col,value)
        {
        }
        public LessThanFilter():base()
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
                            return cmp < 0;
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
