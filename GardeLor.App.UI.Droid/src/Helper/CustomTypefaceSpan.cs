/*
 * Applies a given typeface to a span of text, scaled by a relative size factor, and does so both
 * when the text is drawn and when it is measured, so layout and rendering use the same metrics. If
 * the paint's current typeface is bold or italic, that style is kept by faking it with bold
 * strokes and a negative skew before the new typeface replaces it.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace GardeLor.App.UI.Droid.Helper
{
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        private readonly Typeface typeface;
        private readonly float relativeSize;

        public CustomTypefaceSpan(Typeface typeface, float relativeSize=1.0f)
        {
            this.typeface = typeface;
            this.relativeSize = relativeSize;
        }

        public override void UpdateDrawState(TextPaint tp)
        {
            applyCustomTypeface(tp);
        }

        public override void UpdateMeasureState(TextPaint p)
        {
            applyCustomTypeface(p);
        }
        
        private void applyCustomTypeface(TextPaint paint)
        {
            // With no paint or no current typeface the span changes nothing at all, so the size is
            // not scaled either.
            if (paint?.Typeface == null) return;

            if (paint.Typeface.IsBold)
            {
                paint.FakeBoldText = true;
            }

            if (paint.Typeface.IsItalic)
            {
                paint.TextSkewX = ((float)-0.25f);
            }
            paint.TextSize *= relativeSize;
            // Offsets the baseline for the size change, using the ascent of the already scaled
            // paint. For example, relativeSize 2 with an ascent of -20 gives (1 * -20) / 4 = -5,
            // so BaselineShift grows by 5.
            paint.BaselineShift -= (int) ((relativeSize-1) * paint.Ascent() / (2 * relativeSize));
            paint.SetTypeface(typeface);
        }
    }
}
