/*
 * Keeps cells equal to Value, trying the rules in turn. Null matches only null, and identical
 * display text always matches. After that the filter value's type decides: bools by value, dates
 * by day, numbers by parsed display text, and anything else by display text.
 */
using System;

namespace Galtetro.Model
{
    [Serializable]
    public class EqualsFilter<T> : ComparisonFilter<T> where T : IComparable<T>
    {
        public EqualsFilter(int col,T value):base(col,value)
        {
        }
        public EqualsFilter():base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get
            {
                return candidate =>
                {
                    // Rebuilt for every candidate; if Value is already a FilterValue, that
                    // instance is used as is.
                    var filterValue = FilterValue.FromObject(Value);
                    if (filterValue.Value == null)
                    {
                        return candidate.Value == null;
                    }
                    else
                    {
                        // Display text decides first, so a cell showing "5" matches an int 5
                        // filter whatever its Value type is.
                        if (candidate.DisplayValue == filterValue.DisplayValue)
                            return true;
                        var filterType = filterValue.Value.GetType();
                        if (filterType == typeof(bool))     //bool
                        {
                            if (candidate.Value != null && candidate.Value.GetType() == typeof(bool))
                            {
                                return candidate.Value.Equals(filterValue.Value);
                            }
                            return false;
                        }
                        else if (filterType == typeof(DateTime))//date
                        {
                            if (candidate.Value != null && candidate.Value.GetType() == typeof(DateTime))
                            {
                                // Only the date parts are compared, so two times on the same day
                                // match.
                                return ((DateTime)candidate.Value).Date.Equals(((DateTime)filterValue.Value).Date);
                            }
                            return false;
                        }
                        else
                        {
                            decimal c, f;
                            if (FilterValue.TryConvertDecimal(filterValue.Value, out f))
                            {
                                // Both display texts are parsed with the current culture, and f is
                                // reused for the candidate, so c holds the filter and f the cell.
                                // A filter of 5 and a cell showing "5.00" match; a cell whose text
                                // doesn't parse never matches.
                                if (decimal.TryParse(filterValue.DisplayValue, out c) &&
                                    decimal.TryParse(candidate.DisplayValue, out f))
                                {
                                    return c.Equals(f);
                                }
                                return false;
                            }
                            else
                            {
                                return candidate.DisplayValue == filterValue.DisplayValue;
                            }

                        }
                    }
                };
            }
        }
    }
}
