using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Compares sequences item by item, so lists of the same values are one key.
    /// </summary>
    public class SequenceEqualsComparer<TList, TItem> : IEqualityComparer<TList> where TList : IEnumerable<TItem>
    {
        public static readonly SequenceEqualsComparer<TList, TItem> Instance = new SequenceEqualsComparer<TList, TItem>();

        public bool Equals(TList x, TList y)
        {
            if (x == null || y == null)
                return x == null && y == null;
            return x.SequenceEqual(y);
        }

        public int GetHashCode(TList list)
        {
            return list == null ? 0 : list.Aggregate(17, (h, item) => h * 31 + (item == null ? 0 : item.GetHashCode()));
        }
    }
}
