/*
 * Binary search over a list sorted ascending by the selected key. Returns the matching element or
 * default(T).
 */
using System;
using System.Collections.Generic;

namespace BradaRio.Utilities
{
    public static class ListExtensions
    {
        public static T BinarySearchOfDefault<T, TKey>(this IList<T> list, Func<T, TKey> keySelector,
                                                       TKey key) where TKey : IComparable<TKey>
        {
            // Default is also returned when nothing matches, or after more than 64 narrowing
            // steps. For value types, default may equal a real element.
            if (list.Count == 0)
                return default(T);

            int min = 0;
            int max = list.Count;

            int numIter = 0;
            while (min < max)
            {
                int mid = min + (((max - min) / 2));
                T curSearch = list[mid];
                TKey curKey = keySelector(curSearch);
                int result = curKey.CompareTo(key);
                if (result < 0)
                {
                    min = mid + 1;
                    numIter++;
                }
                else if (result > 0)
                {
                    max = mid - 1;
                    numIter++;
                }
                else
                {
                    return curSearch;
                }

                if (numIter > 64)
                    return default(T);
            }

            // The loop can end with min == max without testing that index. Example: keys 1,3,5,7
            // and key 4. mid 2 (5 > 4) sets max to 1, mid 0 (1 < 4) sets min to 1, and list[1] = 3
            // is checked here.
            if (min == max && min < list.Count)
            {
                if (keySelector(list[min]).CompareTo(key) == 0)
                {
                    return list[min];
                }
            }

            return default(T);
        }
    }
}
