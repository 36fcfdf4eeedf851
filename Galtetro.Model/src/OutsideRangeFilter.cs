/*
 * Keeps cells strictly below Value or strictly above Value2, both tested with
 * FilterValue.CompareTo. A cell that can't be compared with either bound, or that throws, is
 * dropped. It has no formula operator, so ToFormula throws NotSupportedException.
 */
using System;

namespace Galtetro.Model
{
    public class OutsideRangeFilter<T> : ComparisonFilter<T> where T : IComparable<T>
    {
        public T Value2 { get; set; }
        protected override Predicate<FilterValue> filter
        {
            get
            {
                return candidate =>
                {
                    try
                    {
                        var val1 = FilterValue.FromObject(Value);
                        var val2 = FilterValue.FromObject(Value2);

                        var cmp1 = candidate.CompareTo(val1);
                        var cmp2 = candidate.CompareTo(val2);

                        if (cmp1 == FilterValue.VALUE_CANNOT_COMPARE || cmp2 == FilterValue.VALUE_CANNOT_COMPARE)
                        {
                            return false;
                        }
                        // Bounds 10 and 20 keep 5 and 25 but not 10, 15 or 20; swapped to 20 and
                        // 10, they keep every comparable cell.
                        return (cmp1 < 0 || cmp2 > 0);
                    }
                    catch
                    {
                        return false;
                    }
                };
            }
        }

        public OutsideRangeFilter(int col,T begin, T end): base(col,begin)
        {
            this.Value2 = end;
        }
        public OutsideRangeFilter():base()
        {

        }
    }
}
