using GardeLor.App.Core.Model;

namespace GardeLor.App.Core.Platform.Contract;

using System.Threading.Tasks;

/// <summary>
/// Interface for retrieving device specific information (APNS Token and so on)
/// </summary>
public interface IDeviceInformationService
{
    /// <summary>
    /// Gets the screen information.
    /// </summary>
    /// <returns></returns>
    Task<ScreenSize> GetScreenInformationAsync();

    /// <summary>
    /// Gets the platform primitive.
    /// </summary>
    /// <value>
    /// The platform.
    /// </value>
    PlatformEnum Platform { get; }

    /// <summary>
    /// Gets the type of the device.
    /// </summary>
    /// <value>
    /// The type of the device.
    /// </value>
    string DeviceType { get; }

    /// <summary>
    /// Gets the system version.
    /// </summary>
    /// <value>
    /// The system version.
    /// </value>
    string SystemVersion { get; }

    /// <summary>
    /// Gets the language.
    /// </summary>
    /// <value>
    /// The language.
    /// </value>
    string Language { get; }


    /// <summary>
    /// Gets the push registration information (e.g. APNS-Token).
    /// </summary>
    /// <param name="forceRecentPush">if set to <c>true</c> [force recent information].</param>
    /// <returns></returns>
    Task<string> GetPushRegistrationAsync(bool forceRecentPush = false);
}
