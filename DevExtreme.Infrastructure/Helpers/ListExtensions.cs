/*
 * Replaces the first occurrence of value in a list with newValue, and the value must be present in
 * the list.
 */
using System.Collections.Generic;

namespace DevExtreme.Infrastructure.Helpers {
    public static class ListExtensions {
        public static void Replace<T>(this IList<T> list, T value, T newValue) {
            int index = list.IndexOf(value);
            list[index] = newValue;
        }
    }
}
