/*
 * Dictionary helpers for a lookup with a default, for removing every entry that holds a given
 * value, and for rebuilding a dictionary with its keys in a chosen order.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Infrastructure.Helpers
{
    public static class IDictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
            => dictionary.ContainsKey(key) ? dictionary[key] : default(TValue);

        public static void RemoveByValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
        {
            // Matches are copied to an array first, so the dictionary is not changed while it is
            // being enumerated.
            var entries = dictionary
                .Where(e => e.Value.Equals(value))
                .ToArray();
            if(entries.Length == 0)
            {
                return;
            }
            foreach(var entry in entries)
            {
                dictionary.Remove(entry.Key);
            }
        }

        /// <summary>
        /// Listed keys that exist come first, in list order, followed by the rest: {a,b,c} with
        /// [c,x,a] gives c, a, b. A key listed twice makes ToDictionary throw.
        /// </summary>
        public static IDictionary<TKey, TValue> ToReorderedDictionary<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IReadOnlyList<TKey> orderedKeys)
            => orderedKeys
                .Where(dictionary.ContainsKey)
                .Concat(dictionary.Keys.Except(orderedKeys))
                .ToDictionary(k => k, k => dictionary[k]);
    }
}
