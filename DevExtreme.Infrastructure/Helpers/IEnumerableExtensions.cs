/*
 * Adds LINQ-style extensions: emptiness tests, null filtering, null-aware sequence equality, a
 * one-pass split into two projected lists, Distinct driven by delegates, and dictionaries built
 * from key-value pairs by mapping only the values. The Distinct overloads pass their delegates to
 * UniversalComparer or ByValueComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class IEnumerableExtensions
    {
        public static bool None<TSource>(this IEnumerable<TSource> source)
            => !source.Any();

        public static bool None<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
            => !source.Any(predicate);

        public static bool NoneOrNull<TSource>(this IEnumerable<TSource> source)
            => source == null || !source.Any();

        public static bool NoneOrNull<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
            => source == null || !source.Any(predicate);

        public static IEnumerable<TSource> WhereNotNull<TSource>(this IEnumerable<TSource> source)
            => source.OfType<TSource>();

        /// <summary>
        /// Two nulls count as equal, and one null against a non-null counts as unequal. A null
        /// comparer falls back to the default equality.
        /// </summary>
        public static bool EqualsSequence<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, IEqualityComparer<TSource> comparer = null)
            => first == null && second == null
            || first != null && second != null
               && first.SequenceEqual(second, comparer);

        /// <summary>
        /// Each item goes to exactly one list, and only that side's selector runs on it: [1,2,3]
        /// split by odd gives positive [1,3] and negative [2]. A null source returns two nulls, not
        /// two empty lists.
        /// </summary>
        public static (ICollection<T1> positive, ICollection<T2> negative) Split<TSource, T1, T2>(this IEnumerable<TSource> source, Predicate<TSource> predicate, Func<TSource, T1> selector1, Func<TSource, T2> selector2) {
            if(source == null) {
                return (null, null);
            }
            var collection1 = new List<T1>();
            var collection2 = new List<T2>();
            foreach(var item in source) {
                if(predicate(item)) {
                    collection1.Add(selector1(item));
                }else {
                    collection2.Add(selector2(item));
                }
            }
            return (collection1, collection2);
        }

        public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, bool> equalsFunc, Func<TSource, int> hashCodeFunc)
            => source.Distinct(new UniversalComparer<TSource>(equalsFunc, hashCodeFunc));

        public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source, Func<TSource, IComparable> valueGetter)
            => source.Distinct(new ByValueComparer<TSource>(valueGetter));

        /// <summary>
        /// Keys carry over unchanged and only the values are mapped. A key that repeats in the
        /// source sequence makes ToDictionary throw.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TSourceValue, TValue>(this IEnumerable<KeyValuePair<TKey, TSourceValue>> source, Func<TSourceValue, TValue> itemSelector)
            => source.ToDictionary(e => e.Key, e => itemSelector(e.Value));

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TSourceValue, TValue>(this IEnumerable<KeyValuePair<TKey, TSourceValue>> source, Func<TKey, TSourceValue, TValue> itemSelector)
            => source.ToDictionary(e => e.Key, e => itemSelector(e.Key, e.Value));
    }
}
