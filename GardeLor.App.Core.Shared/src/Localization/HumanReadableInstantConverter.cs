/*
 * Turns an Instant into display text in the local time zone and current culture. Convert joins a
 * relative day label with the short time through a localized format string, while
 * ConvertToShortFormat gives short date plus short time. Both take the zone and today's date from
 * the injected clock, so the same Instant can yield different text as time passes.
 */
using NodaTime;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Shared.Localization
{
    /// <summary>
    /// Generates human readable relativ dates
    /// </summary>
    [Service(
        typeof(HumanReadableInstantConverter),
        ServiceBehaviour.Singleton,
        ServiceScope.Every)]
    public class HumanReadableInstantConverter
    {
        private const string LongDayPattern = "dddd";
        private readonly ILocalClock localClock;
        private readonly IRegionalSettings regionalSettings;
        /// <summary>
        /// Read through the settings object on every use rather than cached in this class.
        /// </summary>
        private System.Globalization.DateTimeFormatInfo BclDateFormat => this.regionalSettings.CurrentCulture.DateTimeFormat;

        public HumanReadableInstantConverter(
            ILocalClock localClock,
            IRegionalSettings regionalSettings)
        {
            this.localClock = localClock ?? throw new System.ArgumentNullException(nameof(localClock));
            this.regionalSettings = regionalSettings ?? throw new System.ArgumentNullException(nameof(regionalSettings));
        }

        public string Convert(Instant instant)
        {
            var zonedTime = instant.InZone(this.localClock.LocalTimezone);
            var day = GenerateDayString(zonedTime);
            var time = zonedTime.ToString(this.BclDateFormat.ShortTimePattern, regionalSettings.CurrentCulture);
            return AppResources.RecordViewModel_TimeToString_Format.FormatWith(
                day,
                time);
        }

        public string ConvertToShortFormat(Instant instant)
        {
            var dateFormat = this.BclDateFormat.ShortDatePattern;
            var timeFormat = this.BclDateFormat.ShortTimePattern;
            var zonedTime = instant.InZone(this.localClock.LocalTimezone);
            // The two BCL patterns are joined with a space into one custom pattern, for example
            // "M/d/yyyy h:mm tt" under en-US.
            return zonedTime.ToString(dateFormat + " " + timeFormat, regionalSettings.CurrentCulture);
        }

        private string GenerateDayString(ZonedDateTime zonedTime)
        {
            // Dates are compared as calendar dates, so the time of day plays no part in choosing
            // the label.
            if (zonedTime.Date == this.localClock.LocalNow.Date)
            {
                return AppResources.RecordViewModel_TimeToString_Today;
            }

            var yesterday = this.localClock.LocalNow.Date.Minus(Period.FromDays(1));
            if (zonedTime.Date == yesterday)
            {
                return AppResources.RecordViewModel_TimeToString_Yesterday;
            }

            // Example: if today is Monday, anchorDate is the previous Tuesday; Tuesday to Saturday
            // get the weekday name, since Sunday and Monday were handled above.
            var anchorDate = this.localClock.LocalNow.Date.Minus(Period.FromDays(6));
            if (zonedTime.Date >= anchorDate)
            {
                return zonedTime.ToString(LongDayPattern, this.regionalSettings.CurrentCulture);
            }

            // Only dates more than six days before today reach this short-date form.
            return zonedTime.ToString(this.BclDateFormat.ShortDatePattern, regionalSettings.CurrentCulture);
        }
    }
}
