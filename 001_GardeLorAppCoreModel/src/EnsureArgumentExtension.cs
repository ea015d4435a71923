using System;
using System.Runtime.CompilerServices;

namespace GardeLor.App.Core.Model
{
    /// <summary>
    /// Argument guards for the watchers: throw ArgumentNullException naming the checked argument.
    /// </summary>
    public static class EnsureArgumentExtension
    {
        public static void EnsureArgumentNotNull<T>(this T argument, [CallerArgumentExpression(nameof(argument))] string argumentName = null)
        {
            if (argument == null) throw new ArgumentNullException(argumentName);
        }

        public static T EnsureArgumentNotNullAndReturn<T>(this T argument, [CallerArgumentExpression(nameof(argument))] string argumentName = null)
        {
            if (argument == null) throw new ArgumentNullException(argumentName);
            return argument;
        }
    }
}
