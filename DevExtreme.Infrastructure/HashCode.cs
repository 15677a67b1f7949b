/*
 * Builds hash codes by chaining: Of starts from one value, And and AndEach fold more values in,
 * and the result converts to int implicitly. Null items count as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExtreme.Infrastructure {
    public struct HashCode {
        private readonly int value;

        private HashCode(int value) {
            this.value = value;
        }

        public static implicit operator int(HashCode hashCode)
            => hashCode.value;

        public static HashCode Of<T>(T item)
            => new HashCode(GetHashCode(item));

        public HashCode And<T>(T item)
            => new HashCode(CombineHashCodes(value, GetHashCode(item)));

        public HashCode AndEach<T>(IEnumerable<T> items, Func<T, int> hashCodeGetter = null) {
            if(items == null) {
                return this;
            }
            // The elements are folded among themselves first and then into the running value. An
            // empty sequence adds 0, and a null sequence leaves the value unchanged.
            int rightValue = items.Any() 
                ? items.Select(i => GetHashCode(i, hashCodeGetter))
                    .Aggregate(CombineHashCodes)
                : 0;
            return new HashCode(CombineHashCodes(value, rightValue));
        }        

        /// <summary>
        /// (h1 &lt;&lt; 5) + h1 equals h1 * 33, so Of(1).And(2) gives 33 ^ 2 = 35.
        /// </summary>
        private static int CombineHashCodes(int h1, int h2)
            => ((h1 << 5) + h1) ^ h2;

        private static int GetHashCode<T>(T item, Func<T, int> hashCodeGetter = null)
            => item != null 
                ? hashCodeGetter == null
                    ? item.GetHashCode()
                    : hashCodeGetter(item)
                : 0;
    }
}
