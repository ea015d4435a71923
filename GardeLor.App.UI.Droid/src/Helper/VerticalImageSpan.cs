/*
 * An image span that centers its drawable vertically on the text line. Draw translates the canvas
 * so the drawable's middle meets the middle of the font's ascent-to-descent box, and GetSize
 * reports the drawable's width while setting the line's font metrics so that a taller drawable
 * fits, centered, on the same axis. The constructors only pass their arguments to ImageSpan.
 */
using System;
using System.Diagnostics;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Style;
using Android.Text;
using Android.Content;
using Java.Interop;
using Android.Runtime;

namespace GardeLor.App.UI.Droid.Helper
{
    /// <summary>
    /// <para>This class is an ImageSpan with vertical align</para>
    /// <para>Because the old ImageSpan cannot align its bottom with the text baseline,
    /// it aligns its bottom with font descent, as a result, the ImageSpan will look
    /// a little lower</para>
    /// 
    /// <para>This class supports baseline align for the ImageSpan</para>
    /// </summary>
    public class VerticalImageSpan : ImageSpan
    {
        /// <summary>
        /// The handle constructor lets the Xamarin.Android runtime wrap an existing Java instance
        /// of this span.
        /// </summary>
        protected VerticalImageSpan(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public VerticalImageSpan(Context context, Bitmap bitmap) : base(context, bitmap)
        {
        }

        public VerticalImageSpan(Context context, Bitmap bitmap, SpanAlign verticalAlignment) : base(context, bitmap, verticalAlignment)
        {
        }

        public VerticalImageSpan(Context context, Android.Net.Uri uri) : base(context, uri)
        {
        }

        public VerticalImageSpan(Context context, Android.Net.Uri uri, SpanAlign verticalAlignment) : base(context, uri, verticalAlignment)
        {
        }

        public VerticalImageSpan(Context context, int resourceId) : base(context, resourceId)
        {
        }

        public VerticalImageSpan(Context context, int resourceId, SpanAlign verticalAlignment) : base(context, resourceId, verticalAlignment)
        {
        }

        public VerticalImageSpan(Drawable drawable) : base(drawable)
        {
        }

        public VerticalImageSpan(Drawable drawable, SpanAlign verticalAlignment) : base(drawable, verticalAlignment)
        {
        }

        public VerticalImageSpan(Drawable drawable, string source) : base(drawable, source)
        {
        }

        public VerticalImageSpan(Drawable drawable, string source, SpanAlign verticalAlignment) : base(drawable, source, verticalAlignment)
        {
        }

        public override void Draw(Canvas canvas, Java.Lang.ICharSequence text, int start, int end, float x, int top, int y, int bottom,
            Paint paint)
        {
            var fm = paint.GetFontMetricsInt();
            var drawable = Drawable;
            if (fm == null || drawable == null)
                return;

            // Save and Restore keep the translation from shifting whatever the canvas draws after
            // this span.
            canvas.Save();
            var fHeight = fm.Descent - fm.Ascent;
            // Example: baseline 100, ascent -40, descent 10 gives a font height of 50; a drawable
            // 20 high is drawn from 75 to 95, centered on 85 like the text box from 60 to 110.
            var yPos = y + fm.Descent - fHeight / 2 - (drawable.Bounds.Bottom - drawable.Bounds.Top) / 2;
            canvas.Translate(x, yPos);
            drawable.Draw(canvas);
            canvas.Restore();
        }

        public override int GetSize(Paint paint, Java.Lang.ICharSequence text, int start, int end, Paint.FontMetricsInt fontMetricsInt)
        {
            if (Drawable == null)
            {
                Debug.WriteLine("VerticalImageSpan: drawable can't be null");
                return 0;
            }

            var rect = Drawable.Bounds;
            var metrics = paint.GetFontMetricsInt();
            // A null metrics object means only the width is asked for, so the line metrics are
            // left alone.
            if (fontMetricsInt == null || metrics == null) return rect.Right;
            var fontHeight = metrics.Descent - metrics.Ascent;
            var drHeight = rect.Bottom - rect.Top;
            var centerY = metrics.Ascent + fontHeight / 2;

            // Example: ascent -40, descent 10 gives centerY -15; a drawable 60 high sets ascent
            // and top to -45 and descent and bottom to 15, making room above and below.
            fontMetricsInt.Ascent = centerY - drHeight / 2;
            fontMetricsInt.Top = fontMetricsInt.Ascent;
            fontMetricsInt.Bottom = centerY + drHeight / 2;
            fontMetricsInt.Descent = fontMetricsInt.Bottom;

            return rect.Right;
        }
    }
}
