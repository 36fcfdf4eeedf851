using System;
using System.Collections.Generic;

namespace Galtetro.UI.CommonControls
{
    public static class ListExtensions
    {
        /// <summary>
        /// Takes the item at <paramref name="from"/> out and puts it back at
        /// <paramref name="to"/>, or at the end when that is past it; an index outside the list
        /// moves nothing.
        /// </summary>
        public static void SafeMove<T>(this List<T> list, int from, int to)
        {
            if (from < 0 || from >= list.Count || to < 0)
            {
                return;
            }
            T item = list[from];
            list.RemoveAt(from);
            list.Insert(Math.Min(to, list.Count), item);
        }
    }
}
