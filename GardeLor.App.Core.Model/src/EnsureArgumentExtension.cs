using System.Runtime.CompilerServices;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Model
{
    /// <summary>
    /// Argument guards for the watchers: throw ArgumentNullException naming the checked argument.
    /// </summary>
    public static class EnsureArgumentExtension
    {
        public static void EnsureArgumentNotNull<T>(this T argument, [CallerArgumentExpression(nameof(argument))] string argumentName = null)
            => argument.ThrowIfNull(argumentName);

        public static T EnsureArgumentNotNullAndReturn<T>(this T argument, [CallerArgumentExpression(nameof(argument))] string argumentName = null)
            => argument.EnsureNotNull(argumentName);
    }
}
