using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Repo.Storage
{
    /// <summary>
    /// Argument guard used by the asset and info repos.
    /// </summary>
    internal static class Ensure
    {
        public static void IsNotNull(object value, string argumentName) => value.ThrowIfNull(argumentName);
    }
}
