/*
 * Appends loose items to a sequence, and splits two sequences by where their items occur.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class EnumerableHelper
    {
        public static IEnumerable<TSource> Concat<TSource>(IEnumerable<TSource> source, params TSource[] items) => source.Concat(items);
        public static (IEnumerable<T>, IEnumerable<T>, IEnumerable<T>) SplitByXor<T>(this IEnumerable<T> collection1, IEnumerable<T> collection2) {
            // Intersect yields distinct items, but the two unique parts keep duplicates and stay
            // lazy: [3,3,1] and [1,4] give [3,3], [4] and {1}.
            var inBoth = new HashSet<T>(collection1.Intersect(collection2).OrderBy(i => i));
            var uniqueIn1 = collection1.Where(i => !inBoth.Contains(i)).OrderBy(i => i);
            var uniqueIn2 = collection2.Where(i => !inBoth.Contains(i)).OrderBy(i => i);
            return (uniqueIn1, uniqueIn2, inBoth);
        }
    }
}
