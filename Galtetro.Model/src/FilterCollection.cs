using System.Collections;
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// A grid's column filters as a list: the filters of C1FlexGridFilters, counted and walked in
    /// order, each after the first joined to those before by its relation.
    /// </summary>
    public class FilterCollection : C1FlexGridFilters, IEnumerable<FilterBase>
    {
        public int Count
        {
            get { return filters.Count; }
        }

        /// <summary>
        /// Replaces the filters with the saved ones; a table without saved filters (null or empty
        /// text) has none.
        /// </summary>
        public new void Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
                Clear();
            else
                base.Deserialize(text);
        }

        public IEnumerator<FilterBase> GetEnumerator()
        {
            return filters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
