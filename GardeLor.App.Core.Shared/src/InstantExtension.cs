/*
 * Adds two extension methods on a NodaTime Instant that hand formatting to a
 * HumanReadableInstantConverter, one for its full form and one for its short form. Each throws
 * ArgumentNullException on a null converter, and otherwise the converter decides all of the text.
 */
using System;
using System.Text;
using NodaTime;
using NodaTime.Text;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Shared
{
    public static class InstantExtension
    {
        public static string ToHumanReadable(this Instant instant, HumanReadableInstantConverter humanReadableInstantConverter)
        {
            if (humanReadableInstantConverter == null) throw new ArgumentNullException(nameof(humanReadableInstantConverter));
            return humanReadableInstantConverter.Convert(instant);
        }

        public static string ToHumanReadableShort(this Instant instant, HumanReadableInstantConverter humanReadableInstantConverter)
        {
            if (humanReadableInstantConverter == null) throw new ArgumentNullException(nameof(humanReadableInstantConverter));
            return humanReadableInstantConverter.ConvertToShortFormat(instant);
        }
    }
}
