using System.Globalization;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Shared.Localization
{
    /// <inheritdoc />
    [Service(
       typeof(IRegionalSettings),
       ServiceBehaviour.Singleton,
       ServiceScope.Every)]
    public class RegionalSettings : IRegionalSettings
    {
        /// <inheritdoc />
        public CultureInfo CurrentCulture { get; } = CultureInfo.CurrentCulture;
    }
}
