using NodaTime;

namespace GardeLor.App.Core.Shared.Localization
{
    /// <summary>
    /// Representing the local time with NodaTime datatypes
    /// </summary>
    public interface ILocalClock
    {
        /// <summary>
        /// DateTime representation of the local time
        /// </summary>
        LocalDateTime LocalNow { get; }

        /// <summary>
        /// DateTime representation of the local timezone
        /// </summary>
        DateTimeZone LocalTimezone { get; }

        /// <summary>
        /// Local Instant (Serialization for SystemTimeZone independent moment in time)
        /// </summary>
        Instant Now { get; }
    }
}
