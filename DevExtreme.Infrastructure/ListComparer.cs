/*
 * Compares read-only lists element by element in order, and builds a hash from the same elements
 * so that equal lists hash alike.
 */
using System.Collections.Generic;

namespace DevExtreme.Infrastructure
{
    public class ListComparer<T> : IEqualityComparer<IReadOnlyList<T>>
    {
        public bool Equals(IReadOnlyList<T> x, IReadOnlyList<T> y)
        {
            if(x == null && y == null)
            {
                return true;
            }
            if(x == null || y == null)
            {
                return false;
            }
            if(x.Count != y.Count)
            {
                return false;
            }
            for (int i = 0, length = x.Count; i < length; i++)
            {
                if (!x[i].Equals(y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(IReadOnlyList<T> obj)
        {
            int result = 17;
            unchecked
            {
                foreach (var item in obj)
                {
                    // Order matters here: [1,2] gives (17*23+1)*23+2 = 9018, while [2,1] gives
                    // 9040. unchecked lets large values wrap instead of throwing.
                    result = result * 23 + item.GetHashCode();
                }
            }
            return result;
        }
    }
}
