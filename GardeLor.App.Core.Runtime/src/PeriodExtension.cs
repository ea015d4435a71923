/*
 * Renders a NodaTime Period as localized text: years, months and days from AppResources joined by
 * commas, then hours, minutes and seconds in one time resource. AsHumanReadableString always
 * builds the time part first and prepends the date part only when the period has one. The date
 * helper ends with ", " exactly when a time part follows, so the two pieces join without extra
 * separators. Only these six units are rendered.
 */
using System;
using System.Globalization;
using NodaTime;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime
{
    public static class PeriodExtension
    {
        public static string AsHumanReadableString(this Period period)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }

            var formattedTime = GetFormattedTimeString(period);
            // On the time-only path, one negative sign is prepended when any of hours, minutes or
            // seconds is negative, since the helper prints absolute values. For example, minus
            // five minutes gives the sign plus the minutes resource filled with 5 and 0.
            // Period.Zero also lands here and shows the seconds resource with 0.
            if (!period.HasDateComponent)
            {
                var formattedTimeString = 
                    (period.Hours < 0 || period.Minutes < 0 || period.Seconds < 0 ? CultureInfo.CurrentUICulture.NumberFormat.NegativeSign : string.Empty) +
                    formattedTime;

                return formattedTimeString;
            }

            return GetFormattedDateString(period) + formattedTime;
        }

        private static string GetFormattedDateString(Period period)
        {
            if (!period.HasDateComponent)
            {
                return string.Empty;
            }

            var result = string.Empty;

            if (period.Years != 0)
            {
                // Years and months are passed with their sign; days below are passed as absolute
                // values with the sign added separately.
                if (Math.Abs(period.Years) == 1)
                {
                    result += string.Format(AppResources.Period_Extension_Year, period.Years);
                }
                else
                {
                    result += string.Format(AppResources.Period_Extension_Years, period.Years);    
                }
            }

            if (period.Months != 0)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ", ";
                }

                if (Math.Abs(period.Months) == 1)
                {
                    result += string.Format(AppResources.Period_Extension_Month, period.Months);
                }
                else
                {
                    result += string.Format(AppResources.Period_Extension_Months, period.Months);
                }
            }

            if (period.Days != 0)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ", ";
                }

                // The sign here also reflects a negative time part, because the time string is
                // always unsigned.
                if (period.Days < 0 || period.Hours < 0 || period.Minutes < 0 || period.Seconds < 0)
                {
                    result += CultureInfo.CurrentUICulture.NumberFormat.NegativeSign;
                }

                if (Math.Abs(period.Days) == 1)
                {
                    result += string.Format(AppResources.Period_Extension_Day, Math.Abs(period.Days));
                }
                else
                {
                    result += string.Format(AppResources.Period_Extension_Days, Math.Abs(period.Days));
                }
            }

            // For one day and 2:03:04, the result is the day resource with 1, then this ", ", then
            // the hours resource filled with 2, 3 and 4.
            if (period.HasTimeComponent)
            {
                result += ", ";
            }

            return result;
        }

        private static string GetFormattedTimeString(Period period)
        {
            // Empty only for a date-only period; a period with neither component falls through and
            // renders seconds.
            if (!period.HasTimeComponent && period.HasDateComponent)
            {
                return string.Empty;
            }

            // Picks the shortest resource: seconds alone when hours and minutes are zero, minutes
            // and seconds when only hours are zero, otherwise all three.
            if (period.Hours == 0 && period.Minutes == 0)
            {
                return string.Format(AppResources.Period_Extension_Seconds, Math.Abs(period.Seconds));
            }

            if (period.Hours == 0)
            {
                return string.Format(AppResources.Period_Extension_Minutes, Math.Abs(period.Minutes),
                    Math.Abs(period.Seconds));
            }

            return string.Format(AppResources.Period_Extension_Hours, Math.Abs(period.Hours), Math.Abs(period.Minutes),
                Math.Abs(period.Seconds));
        }
    }
}
