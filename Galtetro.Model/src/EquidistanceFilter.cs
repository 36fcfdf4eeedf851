/*
 * Picks up to value keys spaced evenly through the filter's key list, stepping divider keys at a
 * time from the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class EquidistanceFilter : FilterBase
    {
        [Newtonsoft.Json.JsonProperty]
        int value;
        public EquidistanceFilter(int col,int value):base(col)
        {
            this.value = value;
        }
        public EquidistanceFilter():base()
        {

        }
        protected internal override List<int> Apply(Dictionary<int, FilterValue> values )
        {
            var keys = values.Keys.ToList();
            // With 10 keys and value 3, divider is 3, taking indices 0, 3, 6; fewer keys than
            // value gives divider 1 and every key.
            int divider = Math.Max(1, keys.Count/value);
            int step = 0;
            var result = new List<int>();
            while (result.Count<value && step<keys.Count)
            {
                result.Add(keys[step]);
                step +=divider;
            }
            return result ;
        }
    }
}
