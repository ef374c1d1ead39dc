using System;
using System.Collections.Generic;
using System.Linq;

namespace VRLauncher.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items of the first list whose key no item of the second list has.
        /// </summary>
        public static IEnumerable<T> ExceptByProperty<T, TKey>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, TKey> keySelector)
        {
            HashSet<TKey> keys = second.Select(keySelector).ToHashSet();
            return first.Where(item => !keys.Contains(keySelector(item)));
        }
    }
}
