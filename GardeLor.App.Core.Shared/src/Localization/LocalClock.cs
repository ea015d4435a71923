/*
 * Supplies the current instant and its local date and time by combining an injected NodaTime
 * IClock with a time zone provider. Each property queries them again on every read, so nothing is
 * cached and a changed local zone shows on the next access.
 */
using NodaTime;
using GardeLor.App.Core.Shared.IoC;
using System;

namespace GardeLor.App.Core.Shared.Localization
{
    /// <inheritdoc />
    [Service(
        typeof(ILocalClock),
        ServiceBehaviour.Singleton,
        ServiceScope.Every)]
    public class LocalClock : ILocalClock
    {
        private readonly IClock clock;
        private readonly IDateTimeZoneProvider dateTimeZoneProvider;

        public LocalClock(
            IClock clock,
            IDateTimeZoneProvider dateTimeZoneProvider)
        {
            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
            this.dateTimeZoneProvider = dateTimeZoneProvider ?? throw new ArgumentNullException(nameof(dateTimeZoneProvider));
        }

        /// <summary>
        /// Calls clock.Now() separately from the Now property, so two reads can differ slightly.
        /// </summary>
        public LocalDateTime LocalNow => this.clock.Now().InZone(this.dateTimeZoneProvider.LocalTimezone()).LocalDateTime;
        public DateTimeZone LocalTimezone => this.dateTimeZoneProvider.LocalTimezone();
        public Instant Now => this.clock.Now();
    }
}
