using System;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Runtime
{
    /// <summary>
    /// Two tokens are the same entry when their names (case-sensitive) and document classes match; a null and an
    /// empty document class are the same.
    /// </summary>
    internal class TokenComparer : IEqualityComparer<RuntimeToken>
    {
        public bool Equals(RuntimeToken x, RuntimeToken y)
        {
            if (x == null || y == null)
                return x == y;
            return String.Equals(x.Name, y.Name, StringComparison.Ordinal)
                && String.Equals(x.DocumentClass ?? String.Empty, y.DocumentClass ?? String.Empty, StringComparison.Ordinal);
        }

        public int GetHashCode(RuntimeToken obj)
        {
            return obj == null || obj.Name == null ? 0 : obj.Name.GetHashCode();
        }
    }
}
