/*
 * Treats two values as equal only when they are the same non-null instance, and hashing uses the
 * object's own GetHashCode.
 */
using System.Collections.Generic;

namespace DevExtreme.Infrastructure {
    public class ReferenceComparer<T> : IEqualityComparer<T> {
        public bool Equals(T x, T y)
            => object.ReferenceEquals(x, y) && (x != null || y != null);

        public int GetHashCode(T obj) => obj.GetHashCode();
    }
}
