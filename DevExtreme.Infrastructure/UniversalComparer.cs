/*
 * Builds equality comparers from delegates. ByValueComparer compares what a getter extracts: with
 * x => x.Name, two items named a are equal and hash alike. The equality and hash delegates must
 * agree with each other, or sets and Distinct miss matches.
 */
using System;
using System.Collections.Generic;

namespace DevExtreme.Infrastructure {
    public class UniversalComparer<T> : IEqualityComparer<T> {
        private readonly Func<T, T, bool> _equalsFunc;
        private readonly Func<T, int> _hashCodeFunc;

        public UniversalComparer(Func<T, T, bool> equalsFunc, Func<T, int> hashCodeFunc) {
            _equalsFunc = equalsFunc;
            _hashCodeFunc = hashCodeFunc;
        }

        public bool Equals(T x, T y) => _equalsFunc(x, y);

        public int GetHashCode(T obj) => _hashCodeFunc(obj);
    }

    public class ByValueComparer<T> : UniversalComparer<T> {
        public ByValueComparer(Func<T, IComparable> valueGetter)
            : base(
            (a, b) => valueGetter(a).CompareTo(valueGetter(b)) == 0,
            x => valueGetter(x).GetHashCode()) { }
    }
}
