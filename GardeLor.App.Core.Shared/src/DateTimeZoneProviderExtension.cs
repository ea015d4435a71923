/*
 * An extension that returns the provider's system-default time zone as NodaTime's GetSystemDefault
 * reports it, and throws ArgumentNullException for a null provider.
 */
using System;
using NodaTime;

namespace GardeLor.App.Core.Shared
{
    public static class DateTimeZoneProviderExtension
    {
        public static DateTimeZone LocalTimezone(this IDateTimeZoneProvider dateTimeZoneProvider)
        {
            if (dateTimeZoneProvider == null)
            {
                throw new ArgumentNullException(nameof(dateTimeZoneProvider));
            }

            return dateTimeZoneProvider.GetSystemDefault();
        }
    }
}
