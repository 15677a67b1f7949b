/*
 * Extension that turns a sequence into an array sorted by a key, giving null instead of an empty
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExtreme.Infrastructure.Helpers;

namespace DevExtreme.IntegrationDataGenerator.Infrastructure {

    static class SerializationExtensions {

        /// <summary>
        /// A source that NoneOrNull reports as having no items gives null; otherwise items are
        /// sorted by keyGetter and copied into an array.
        /// </summary>
        public static T[] ToSerializableArray<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keyGetter) =>
            !source.NoneOrNull() ? source.OrderBy(keyGetter).ToArray() : null;
    }
}
