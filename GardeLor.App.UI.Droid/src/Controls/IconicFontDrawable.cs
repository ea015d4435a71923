/*
 * Draws a glyph string from the font service's typeface as a vector path sized to fit the
 * drawable's bounds. Each Draw recomputes the padded bounds and sizes the text so its path fits
 * inside them. It then shifts the canvas vertically to centre the path and strokes an optional
 * contour under the filled glyph. iconPadding carries the contour width while the contour is on.
 * The contour, icon and size setters call InvalidateSelf; the colour, alpha and padding setters
 * leave redrawing to the caller.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using GardeLor.App.UI.Droid.Services;
using MvvmCross;
using Typeface = Android.Graphics.Typeface;

namespace GardeLor.App.UI.Droid.Controls
{
    public class IconicFontDrawable : Drawable
    {
        private readonly bool doubleTextSize;
        private readonly Context context;
        private readonly Paint contourPaint;
        private readonly Paint iconPaint;
        private readonly Rect paddingBounds;
        private readonly Path path;
        private readonly RectF pathBounds;
        private int contourWidth;
        private bool drawContour;
        private char[] icon;
        private int iconPadding;

        /// <summary>
        /// Stays -1 until SetSizePx runs, and the intrinsic size properties report that value.
        /// </summary>
        private int targetSizeX = -1;

        private int targetSizeY = -1;

        public IconicFontDrawable(Context context, char[] icon, bool doubleTextSize = true)
        {
            this.context = context;
            iconPaint = new Paint(PaintFlags.AntiAlias);
            
            IFontService fontService = Mvx.IoCProvider.Resolve<IFontService>();
            // The typeface comes from the font service under the "gardelor-android" name.
            iconPaint.SetTypeface(fontService.Get(this.context, "gardelor-android"));

            contourPaint = new Paint(PaintFlags.AntiAlias);
            contourPaint.SetStyle(Paint.Style.Stroke);

            path = new Path();
            pathBounds = new RectF();
            paddingBounds = new Rect();
            this.doubleTextSize = doubleTextSize;
            this.icon = icon;
        }

        public override int Opacity => -1;

        public override void Draw(Canvas canvas)
        {
            Rect viewBounds = Bounds;
            UpdatePaddingBounds(viewBounds);
            UpdateTextSize(viewBounds);
            float verticalIconOffset = GetVerticalIconOffset(viewBounds);
            path.Close();

            canvas.Translate(0, verticalIconOffset);
            if (drawContour)
            {
                canvas.DrawPath(path, contourPaint);
            }

            canvas.DrawPath(path, iconPaint);
        }

        /// <summary>
        /// Each call moves iconPadding by contourWidth. Turning the contour on makes room for the
        /// stroke inside the bounds, and turning it off gives that room back.
        /// </summary>
        public void DrawContour(bool contour)
        {
            drawContour = contour;

            if (drawContour)
            {
                iconPadding += contourWidth;
            }
            else
            {
                iconPadding -= contourWidth;
            }

            InvalidateSelf();
        }

        public override void SetAlpha(int alpha)
        {
            iconPaint.Alpha = alpha;
        }

        public override void SetColorFilter(ColorFilter cf)
        {
            iconPaint.SetColorFilter(cf);
        }

        public void SetContour(Color contourColor, int width)
        {
            SetContourColor(contourColor);
            SetContourWidth(width);
            InvalidateSelf();
        }

        public void SetContourColor(Color contourColor)
        {
            contourPaint.Color = contourColor;
            InvalidateSelf();
        }

        public void SetContourWidth(int width)
        {
            contourWidth = width;
            contourPaint.StrokeWidth = width;
            InvalidateSelf();
        }

        public void SetIcon(char[] value)
        {
            icon = value;
            InvalidateSelf();
        }

        public void SetIconColor(Color color)
        {
            iconPaint.Color = color;
        }

        /// <summary>
        /// contourWidth is added on top while the contour is on, keeping the same relation that
        /// DrawContour maintains.
        /// </summary>
        public void SetIconPadding(int padding)
        {
            iconPadding = padding;

            if (drawContour)
            {
                iconPadding += contourWidth;
            }
        }

        public void SetSizePx(int sizeX, int sizeY)
        {
            targetSizeX = sizeX;
            targetSizeY = sizeY;
            SetBounds(0, 0, sizeX, sizeY);
            InvalidateSelf();
        }

        public void SetSizeResource(int dimenRes)
        {
            // Falls back to 48 pixels when no context or resources are available. The one value is
            // used for both width and height.
            int val = context?.Resources?.GetDimensionPixelSize(dimenRes) ?? 48;
            SetSizePx(val, val);
        }

        private float GetVerticalIconOffset(Rect viewBounds)
        {
            // Moves the path's vertical centre onto the bounds' centre. With a bounds centre of
            // 24, a path height of 30 and a path top of -28, the offset is 24 - 15 + 28 = 37.
            return viewBounds.CenterY() - (pathBounds.Height() / 2) - pathBounds.Top;
        }

        private void UpdatePaddingBounds(Rect viewBounds)
        {
            // Padding is applied only when it is non-negative and leaves room on both axes.
            // Otherwise the previously set paddingBounds stay in use.
            if (iconPadding >= 0 && iconPadding * 2 <= viewBounds.Width() && iconPadding * 2 <= viewBounds.Height())
            {
                paddingBounds.Set(viewBounds.Left + iconPadding, viewBounds.Top + iconPadding, viewBounds.Right - iconPadding,
                    viewBounds.Bottom - iconPadding);
            }
        }

        /// <summary>
        /// Works in two passes. The glyph path is first built at the bounds height, doubled when
        /// doubleTextSize is set. The text size is then scaled by the smaller of the width and
        /// height ratios between paddingBounds and that path, and the path is rebuilt. For 40x40
        /// padding bounds and a first path 60 wide and 80 tall, the ratios are 0.67 and 0.5, so a
        /// text size of 96 shrinks to 48.
        /// </summary>
        private void UpdateTextSize(Rect viewBounds)
        {
            int textSizeMultiplier = doubleTextSize ? 2 : 1;

            float textSize = viewBounds.Height() * textSizeMultiplier;
            iconPaint.TextSize = textSize;
            iconPaint
                .GetTextPath(icon, 0, icon.Length, 0, viewBounds.Height(), path);
            path.ComputeBounds(pathBounds, true);
            float widthRatio = (float) paddingBounds.Width() / pathBounds.Width();
            float heightRatio = (float) paddingBounds.Height() / pathBounds.Height();
            float pathShrink = widthRatio < heightRatio ? widthRatio : heightRatio;

            textSize *= pathShrink;
            iconPaint.TextSize = textSize;
            path.Reset();

            iconPaint
                .GetTextPath(icon, 0, icon.Length, 0, viewBounds.Height(), path);
            path.ComputeBounds(pathBounds, true);
        }

        public override int IntrinsicHeight => targetSizeY;

        public override int IntrinsicWidth => targetSizeX;
    }
}
