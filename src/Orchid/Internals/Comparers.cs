using System;
using System.Collections.Generic;

namespace Orchid.Internals
{
    /// <summary>
    /// Orders mixed values: null first, then numbers by value, then any other values
    /// by their own order where both are of one type, else by their text.
    /// </summary>
    internal class ObjectComparer : IComparer<object>
    {
        public int Compare(object x, object y)
        {
            if (x == null || y == null) return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            if (x.IsNumber() && y.IsNumber()) return System.Convert.ToDouble(x).CompareTo(System.Convert.ToDouble(y));
            if (x.IsNumber() != y.IsNumber()) return x.IsNumber() ? -1 : 1;
            if (x.GetType() == y.GetType() && x is IComparable comparable) return comparable.CompareTo(y);
            return string.CompareOrdinal(x.ToString(), y.ToString());
        }
    }

    /// <summary>
    /// Orders text as Windows Explorer does: runs of digits by their value, "a2" before "a10".
    /// </summary>
    internal class NaturalStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return SafeNativeMethods.StrCmpLogicalW(x, y);
        }
    }
}
