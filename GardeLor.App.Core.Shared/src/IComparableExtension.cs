/*
 * An inclusive range check: 5.InRange(1, 5) is true, and when from is above to, no value
 * qualifies.
 */
using System;

namespace GardeLor.App.Core.Shared
{
    public static class IComparableExtension
    {
        public static bool InRange<T>(this T value, T from, T to) where T : IComparable<T>
        {
            return value.CompareTo(from) >= 0 && value.CompareTo(to) <= 0;
        }
    }
}
