/*
 * The compiler fills name with the caller's argument text, so token.EnsureNotNull() reports
 * "token".
 */
using System;
using System.Runtime.CompilerServices;

namespace GardeLor.App.Core.Shared
{
    /// <summary>
    /// Argument null checks written as extensions on the checked value.
    /// </summary>
    public static class NullCheckExtension
    {
        public static void ThrowIfNull<T>(this T value, [CallerArgumentExpression(nameof(value))] string name = null)
        {
            // A non-nullable struct never equals null here, so it never throws. A Nullable<T>
            // without a value does throw.
            if (value == null) throw new ArgumentNullException(name);
        }

        public static T EnsureNotNull<T>(this T value, [CallerArgumentExpression(nameof(value))] string name = null)
        {
            // The same value comes back, so a check fits inline in an assignment.
            value.ThrowIfNull(name);
            return value;
        }
    }
}
