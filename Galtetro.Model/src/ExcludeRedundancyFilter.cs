/*
 * Keeps one row per distinct raw value, the first in dictionary enumeration order; {1:a, 2:b, 3:a}
 * gives [1, 2].
 */
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class ExcludeRedundancyFilter : FilterBase
    {
        public ExcludeRedundancyFilter(int col):base(col)
        {
        }
        public ExcludeRedundancyFilter():base()
        {

        }
        protected internal override List<int> Apply(Dictionary<int, FilterValue> values )
        {
            var groups = values.GroupBy(kv => kv.Value.Value);
            var result = groups.Select(group => group.First().Key).ToList();
            return result;
        }
    }
}
