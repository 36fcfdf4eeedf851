/*
 * Keeps an ordered chain of filters and runs it over a grid passed as one dictionary per column,
 * each mapping a row key to its cell. First, And and Or build the chain fluently and stamp the
 * relation onto the filter object itself. Apply walks the chain left to right with no precedence,
 * so First(A).And(B).Or(C) means (A and B) or C.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    [Serializable]
    public class C1FlexGridFilters
    {
        public List<FilterBase> filters { get; set; }
        public int ResultCount { get; set; }
        public int Count => filters.Count;

        public C1FlexGridFilters()
        {
            filters = new List<FilterBase>();

        }
        public void Clear()
        {
            filters.Clear();
        }
        /// <summary>
        /// Empties the chain and leaves the filter's relation as it was; Apply reads that relation
        /// to decide whether to start from all rows or from none.
        /// </summary>
        public C1FlexGridFilters First(FilterBase filter)
        {
            filters.Clear();
            filters.Add(filter);
            return this;
        }
        public C1FlexGridFilters And(FilterBase filter)
        {
            filter.relation = FilterRelation.And;
            filters.Add(filter);
            return this;
        }
        public C1FlexGridFilters Or(FilterBase filter)
        {
            filter.relation = FilterRelation.Or;
            filters.Add(filter);
            return this;
        }

        /// <summary>
        /// Exact type match, so a subclass of these types is applied as an ordinary filter.
        /// </summary>
        public bool IsExtract(FilterBase filter)
        {
            return filter.GetType() == typeof(RandomFilter) || filter.GetType() == typeof(EquidistanceFilter) || filter.GetType() == typeof(PPSFilter);
        }

        public List<int> Apply(List<Dictionary<int, FilterValue>> source)
        {
            List<int> result = source[0].Keys.ToList();


            if (filters.Count == 0)
            {
                ResultCount = result.Count();
                return result;
            }

            // An Or first filter starts from no rows, so it unions into an empty set; otherwise
            // the first filter intersects with every row key of column 0.
            if (filters.First().relation == FilterRelation.Or)
            {
                result.Clear();
            }

            foreach (var filter in filters)
            {
                // A filter on a column beyond the source is skipped silently.
                if (filter.col < source.Count)
                {
                    if (filter.relation == FilterRelation.And)
                    {
                        // Extract filters see only the rows still in the result, and their output
                        // replaces the result whatever the relation.
                        if (IsExtract(filter))
                        {
                            var tmp = source[filter.col].Where(t => result.Contains(t.Key)).ToDictionary(t => t.Key, t => t.Value);
                            result = filter.Apply(tmp);
                        }
                        else
                        {
                            List<int> tmp = filter.Apply(source[filter.col]);
                            // Example: {1,2,3,4} And {2,3,5} gives {2,3}; a later Or with {4}
                            // gives {2,3,4}.
                            result = result.Intersect(tmp).ToList();
                        }
                    }
                    else if (filter.relation == FilterRelation.Or)
                    {
                        if (IsExtract(filter))
                        {
                            var tmp = source[filter.col].Where(t => result.Contains(t.Key)).ToDictionary(t => t.Key, t => t.Value);
                            result = filter.Apply(tmp);
                        }
                        else
                        {
                            List<int> tmp = filter.Apply(source[filter.col]);
                            result = result.Union(tmp).ToList();
                        }
                    }
                }
            }
            ResultCount = result.Count();
            return result;
        }

        public string Serialize()
        {
            // TypeNameHandling.All writes a $type on every object, which Deserialize reads to
            // rebuild each concrete and generic filter type.
            string result = JsonConvert.SerializeObject(filters, Formatting.Indented,
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
            return result;
        }
        public void Deserialize(string SerializeData)
        {
            filters = string.IsNullOrEmpty(SerializeData) ? new List<FilterBase>() : JsonConvert.DeserializeObject<List<FilterBase>>(SerializeData,
            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        }
    }
}
