/*
 * Converts a NodaTime Period into an approximate count of seconds.
 */
using System;
using NodaTime;

namespace GardeLor.App.Core.Model
{
    public static class PeriodExtension
    {
        public static long GetDefaultSeconds(this Period period)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }
            
            // Years count as 365 days and months as 30 days, and units below seconds are dropped.
            // For example, one month and two days gives 32 × 86400 = 2,764,800.
            return 0
                   + (period.Years * 365 * 24 * 3600)
                   + (period.Months * 30 * 24 * 3600)
                   + (period.Weeks * 7 * 24 * 3600)
                   + (period.Days * 24 * 3600)
                   + (period.Hours * 3600)
                   + (period.Minutes * 60)
                   + period.Seconds;
        }
    }
}
