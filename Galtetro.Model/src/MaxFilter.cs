/*
 * Keeps every row holding the column's largest raw value, ties included. Max uses the default
 * comparer on raw objects, so the values must be comparable with each other, while matching rows
 * back to it uses FilterValue.Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class MaxFilter<T>:FilterBase
    {
        public MaxFilter(int col)
        {
            this.col = col;
        }
        protected internal override List<int> Apply(Dictionary<int, FilterValue> values)
        {
            var max = values.Max(t => t.Value.Value);
            FilterValue maxValue = FilterValue.FromObject(max);
            return values.Where(v => v.Value.Equals(maxValue)).Select(t => t.Key).ToList();
        }
    }
}
