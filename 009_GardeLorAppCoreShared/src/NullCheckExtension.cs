using System;

namespace GardeLor.App.Core.Shared
{
    /// <summary>
    /// Argument null checks written as extensions on the checked value.
    /// </summary>
    public static class NullCheckExtension
    {
        public static void ThrowIfNull<T>(this T value, string name) where T : class
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static T EnsureNotNull<T>(this T value, string name) where T : class
        {
            value.ThrowIfNull(name);
            return value;
        }
    }
}
