/*
 * Exposes the culture in effect for culture-aware formatting and parsing.
 */
using System.Globalization;

namespace GardeLor.App.Core.Shared.Localization
{
    public interface IRegionalSettings
    {
        CultureInfo CurrentCulture { get; }
    }
}
