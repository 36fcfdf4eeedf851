/*
 * Draws value keys at random with probability proportional to each entry's numeric value, so
 * larger values are likelier to be picked. Apply builds running totals of the weights, draws a
 * point below the total, and takes the first key whose running total reaches it; AddToSum supplies
 * the weights and getRdmDecimal the point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    public class PPSFilter : FilterBase
    {
        [Newtonsoft.Json.JsonProperty]
        int value { get; set; }
        Dictionary<int, object> dic { get; set; }
        public PPSFilter(int col, int value)
            : base(col)
        {
            this.value = value;
        }

        protected internal override List<int> Apply(Dictionary<int, FilterValue> values )
        {
            decimal sum=0;
            List<int> result = values.Keys.ToList();
            // Each key maps to the running total after its own weight, e.g. values 2, text, 3 give
            // 2, 3, 6, so a point of 2.5 lands on the second key.
            Dictionary<int, decimal> cumulativeWeights = values.ToDictionary(t => t.Key, t => AddToSum(t,ref sum));
            Random rdm = new System.Random();
            var chosen = new List<int>();
            while (chosen.Count < value && chosen.Count < values.Count)
            {
                decimal pointer = getRdmDecimal(rdm, sum);
                var pickedKey = cumulativeWeights.First(t => Convert.ToDecimal(t.Value) >= pointer).Key;
                if (!chosen.Contains(pickedKey))
                {
                    chosen.Add(pickedKey);
                    result.Remove(pickedKey);
                }
                else
                {
                    // A repeat hit falls back to a uniform pick among keys not yet chosen, so
                    // every pass adds exactly one key.
                    int randomKey = result[rdm.Next(0, result.Count)];
                    chosen.Add(randomKey);
                    result.Remove(randomKey);
                }
            }

            return chosen;
        }

        decimal AddToSum(KeyValuePair<int, FilterValue> v,ref decimal sum)
        {
            decimal val;
            if (decimal.TryParse(v.Value.ToString(), out val))
            {
                return sum += val;
            }
            else
            {
                // Values that don't parse as decimals weigh 1.
                return sum += decimal.One;
            }
        }
        decimal getRdmDecimal(Random rdm, decimal max)
        {
            if (max < Int32.MaxValue)
            {
                return (decimal)rdm.NextDouble() * max;
            }

            decimal c = max / Int32.MaxValue;
            decimal m = max % Int32.MaxValue;
            decimal tmp = 0;
            for (int i = 0; i < c; i++)
            {
                tmp += rdm.Next(0, Int32.MaxValue);
            }
            tmp += rdm.Next(0, (int)m);
            return tmp;
        }
    }
}
