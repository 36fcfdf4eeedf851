/*
 * Keeps every row holding the column's smallest raw value, ties included. The minimum is found by
 * the default comparer on raw objects and matched back to rows with FilterValue.Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class MinFilter<T> : FilterBase
    {
        public MinFilter(int col)
        {
            this.col = col;
        }
        protected internal override List<int> Apply(Dictionary<int, FilterValue> values)
        {

            var min = values.Min(t => t.Value.Value);
            FilterValue minValue = FilterValue.FromObject(min);
            return values.Where(t => t.Value.Equals(minValue)).Select(t => t.Key).ToList();
        }
    }
}
