/*
 * Base for filters that judge each cell on its own. A subclass supplies the per-cell predicate,
 * and the sealed Apply returns the row keys whose value passes it, in the dictionary's enumeration
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    [Serializable]
    public abstract class ByIndividualValueFilter : FilterBase
    {
        protected abstract Predicate<FilterValue> filter { get; }

        public ByIndividualValueFilter(int col) : base(col)
        {
        }
        public ByIndividualValueFilter():base()
        {

        }

        protected internal sealed override List<int> Apply(Dictionary<int, FilterValue> values)
        {
            return values.Where(kv=> filter(kv.Value)).Select(kv=>kv.Key).ToList();
        }
    }
}
