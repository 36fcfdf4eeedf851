/*
 * Returns value keys drawn uniformly without replacement, in draw order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class RandomFilter : FilterBase
    {
        [Newtonsoft.Json.JsonProperty]
        int value;
        public RandomFilter(int col,int value):base(col)
        {
            this.value = value;
        }
        public RandomFilter():base()
        {

        }
        protected internal override List<int> Apply(Dictionary<int, FilterValue> values )
        {
            var result = values.Keys.ToList();
            var chosen = new List<int>();
            if (value == 0)
            {
                return chosen;
            }
            // Asking for more keys than exist returns them all unshuffled; a count equal to the
            // key total still goes through the draw and comes back shuffled.
            if (value > values.Count)
            {
                return result ;
            }
            Random rdm = new Random();
            // Drawn keys are removed from this copy, so none repeats.
            var tmp = values.Keys.ToList<int>();
            while (chosen.Count < value)
            {
                var index = rdm.Next(0, tmp.Count);
                chosen.Add(tmp[index]);
                tmp.RemoveAt(index);
            }

            return chosen ;
        }
    }
}
