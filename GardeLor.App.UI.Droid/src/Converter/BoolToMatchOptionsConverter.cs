/*
 * Chooses which link kinds a bound text view detects: true enables web URLs, email addresses and
 * phone numbers together, while false returns the empty flag set, value 0.
 */
using Android.Text.Method;
using Android.Text.Util;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace GardeLor.App.UI.Droid.Converter
{
    public class BoolToMatchOptionsConverter : MvxValueConverter<bool, MatchOptions>
    {
        protected override MatchOptions Convert(bool value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return value
                ? MatchOptions.WebUrls | MatchOptions.EmailAddresses | MatchOptions.PhoneNumbers
                : default(MatchOptions);
        }
    }
}
