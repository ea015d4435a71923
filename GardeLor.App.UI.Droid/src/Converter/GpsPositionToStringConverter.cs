/*
 * Formats an optional coordinate as text with five decimals, or shows a localized "unknown
 * location" label when there is no value.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.UI.Droid.Converter
{
    public class GpsPositionToStringConverter : MvxValueConverter<Double?, String>
    {
        protected override String Convert(Double? value, Type targetType, Object parameter, CultureInfo culture)
        {
            var mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            if (value == null)
            {
                return mvxAndroidGlobals.ApplicationContext.GetText(Resource.String.job_location_unknown_label);
            }

            // The "#.00000" format rounds to five places and omits a leading zero: 48.1234567
            // gives "48.12346" and 0.5 gives ".50000". The separator comes from the current
            // culture, not from the culture argument.
            return $"{value:#.00000}";
        }
    }
}
