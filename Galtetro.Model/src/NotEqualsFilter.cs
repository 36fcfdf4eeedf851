/*
 * Keeps cells not equal to Value under FilterValue.Equals, with numbers compared as decimals.
 * Unlike EqualsFilter's day match, a DateTime cell is dropped only if it matches to the tick.
 */
using System;

namespace Galtetro.Model
{
    public class NotEqualsFilter<T> : ComparisonFilter<T> where T : IComparable<T>
    {
        public NotEqualsFilter(int col,T value):base(col,value)
        {
        }
        public NotEqualsFilter():base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get 
            {
                return candidate =>
                {
                    var filterValue = FilterValue.FromObject(Value);
                    var result = !candidate.Equals(filterValue);
                    return result;
                };
            }
        }
    }
}
