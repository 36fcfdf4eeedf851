/*
 * Keeps every row whose raw value appears in more than one row of the column; {1:a, 2:b, 3:a}
 * gives [1, 3].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class DuplicateValueFilter : FilterBase
    {
        public DuplicateValueFilter(int col):base(col)
        {
        }
        public DuplicateValueFilter():base()
        {

        }
        protected internal override List<int> Apply(Dictionary<int, FilterValue> values )
        {
            // Groups on the raw object with default equality rather than FilterValue.Equals, so
            // int 1 and decimal 1 are not duplicates.
            var groups = values.GroupBy(kv => kv.Value.Value);
            var filteredGroups = groups.Where(group => group.Count() > 1);
            var duplicated = filteredGroups.SelectMany(group => group, (group, kv) => kv.Key).ToList();
            return duplicated;
        }
    }
}
