/*
 * Produces display text: a value with visible characters is shown as is, while a null, empty or
 * whitespace-only value is replaced by the string passed as converter parameter, rendered in
 * italics as a placeholder.
 */
using System;
using System.Globalization;
using Android.Text.Style;
using MvvmCross.Converters;

namespace GardeLor.App.UI.Droid.Converter
{
    public class DefaultTextConverter : MvxValueConverter<string, Android.Text.SpannableStringBuilder>
    {
        protected override Android.Text.SpannableStringBuilder Convert(string value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return new Android.Text.SpannableStringBuilder(value);

            var text = parameter as string;
            if (parameter is string p)
            {
                text = p;
            }
            else
            {
                // Only reached for a blank value, so bindings that always carry text work without
                // a parameter.
                throw new ArgumentException("parameter needs to be an string");
            }
                

            var builder = new Android.Text.SpannableStringBuilder(text);
            builder.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Italic),
                0,
                builder.Length(),
                Android.Text.SpanTypes.InclusiveInclusive);

            return builder;
        }
    }
}
