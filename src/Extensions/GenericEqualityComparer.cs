using System;
using System.Collections.Generic;

namespace CaltaNia.Extensions
{
    /// <summary>
    /// Compares items by the key the given function picks from each.
    /// </summary>
    public class GenericEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, object> key;

        public GenericEqualityComparer(Func<T, object> key)
        {
            this.key = key;
        }

        public bool Equals(T x, T y)
        {
            return object.Equals(key(x), key(y));
        }

        public int GetHashCode(T obj)
        {
            return key(obj)?.GetHashCode() ?? 0;
        }
    }
}
