/*
 * Turns a bound string into a clickable link. The whole text is wrapped in a link span only when
 * the binding parameter is a System.Uri. URLSpanNoUnderline keeps the link styling but drops the
 * underline.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;

namespace GardeLor.App.UI.Droid.Converter
{
    using Android.Graphics;
    using Android.Text;
    using Android.Text.Method;
    using Android.Text.Style;

    public class URLSpanNoUnderline : URLSpan
    {
        public URLSpanNoUnderline(String url) : base(url)
        {
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            // Runs after the base styling, so only the underline is switched off and the rest of
            // the link appearance stays.
            ds.UnderlineText = false;
        }
    }

    public class LinkConverter : MvxValueConverter<String, SpannableStringBuilder>
    {
        protected override SpannableStringBuilder Convert(String value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            var url = parameter as Uri;

            if (url == null)
            {
                // Any parameter that is not a Uri gets the base converter's result, with no span.
                return base.Convert(value, targetType, parameter, culture);
            }

            var spanText = new SpannableStringBuilder(value);
            // The inclusive flags let text later inserted at either end join the link.
            spanText.SetSpan(new URLSpanNoUnderline(url.ToString()), 0, spanText.Length(), SpanTypes.InclusiveInclusive);
            return spanText;
        }
    }
}
