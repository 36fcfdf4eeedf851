using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Orders items by a cell value the way a table column sorts: numbers before text, values of
    /// one type by their own order, empty values last.
    /// </summary>
    public static class CellValueOrderExtensions
    {
        public static IEnumerable<T> OrderByCellValue<T>(this IEnumerable<T> source, Func<T, object> keySelector)
        {
            return source.OrderBy(keySelector, Comparer<object>.Create((a, b) => RowCollection.CompareValues(a, b, false)));
        }

        public static IEnumerable<T> OrderByCellValueDescending<T>(this IEnumerable<T> source, Func<T, object> keySelector)
        {
            return source.OrderBy(keySelector, Comparer<object>.Create((a, b) => RowCollection.CompareValues(a, b, true)));
        }
    }
}
