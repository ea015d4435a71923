using System;
using System.Globalization;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using MvvmCross.Converters;
using Java.Util.Regex;

namespace GardeLor.App.UI.Droid.Converter
{
    /// <summary>
    /// Wraps each line of the text in a span that cuts it with an ellipsis at the right edge of the
    /// drawing area.
    /// </summary>
    public class LineEllipseConverter : MvxValueConverter<string, Android.Text.SpannableStringBuilder>
    {
        protected override SpannableStringBuilder Convert(string value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var builder = new SpannableStringBuilder(value);

            // Find each line in the text.
            var matcher = Pattern.Compile("^.*$", RegexOptions.Multiline).Matcher(builder);

            // For each line, apply the custom line ellipsize span.
            while (matcher.Find())
                builder.SetSpan(new EllipsizeLineSpan(), matcher.Start(), matcher.End(), SpanTypes.ExclusiveExclusive);

            return builder;
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // A span that will ellipsize the line that it is attached to on draw.
        /////////////////////////////////////////////////////////////////////////////////////
        class EllipsizeLineSpan : ReplacementSpan, Android.Text.Style.ILineBackgroundSpan
        {
            int layoutLeft;
            int layoutRight;

            public override void Draw(Canvas canvas,
                Java.Lang.ICharSequence text,
                int start,
                int end,
                float x,
                int top,
                int y,
                int bottom,
                Paint paint)
            {
                if (text == null)
                    return;

                // Measure the span.
                var spanWidth = paint.MeasureText(text, start, end);

                // If it fits within the layout, just draw the text unmodified.
                if (x + (int) Math.Ceiling(spanWidth) < layoutRight)
                {
                    canvas.DrawText(text, start, end, x, y, paint);
                    return;
                }

                // If it does not fit, back up until it does. Leave room for the ellipsize character by measuring it first.
                var ellipsisWidth = paint.MeasureText("…");
                // BreakText counts how many characters fit in the width that remains after the
                // ellipsis.
                end = start +
                      paint.BreakText(text, start, end,
                          true, layoutRight - x - ellipsisWidth, null);

                // Draw the text along with the ellipsize character.
                canvas.DrawText(text, start, end, x, y, paint);
                canvas.DrawText("…", x + paint.MeasureText(text, start, end), y, paint);
            }

            // Unused width measurement since we dont actually remove any chars.
            public override int GetSize(Paint paint,
                Java.Lang.ICharSequence text,
                int start,
                int end,
                Paint.FontMetricsInt fm)
            {
                // The span claims the whole layout width read at the last background pass; before
                // any drawing this is zero.
                return layoutRight - layoutLeft;
            }

            // Reads the width of the entire draw area. A background span is necessary to get this info.
            public void DrawBackground(Canvas c,
                Paint p,
                int left,
                int right,
                int top,
                int baseline,
                int bottom,
                Java.Lang.ICharSequence text,
                int start,
                int end,
                int lnum)
            {
                var clipBounds = new Rect();
                c.GetClipBounds(clipBounds);
                layoutLeft = clipBounds.Left;
                layoutRight = clipBounds.Right;
            }
        }
    }
}
