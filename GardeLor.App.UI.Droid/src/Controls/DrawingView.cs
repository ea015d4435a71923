/*
 * Provides a pannable, zoomable finger-drawing surface for Android that keeps committed strokes in
 * an off-screen bitmap and renders that bitmap through a view transform matrix. Touches are mapped
 * back through the inverted matrix into bitmap coordinates and built into a live path. On release
 * the path is painted into the bitmap and recorded as a color plus a point array in Points, which
 * drives undo, redo, replay and export bounds. A second finger switches to pinch zoom and pan
 * while the started stroke is still short. The bitmap is created on size changes or by Initialize,
 * sized from a background image, the view or resource defaults, and gets its background before
 * strokes are replayed. Initialize has to run before anything is drawn, and the result can be
 * exported as PNG or JPEG streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using MvvmCross;
using MvvmCross.Base;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.UI.Droid.Helper;
using Color = Android.Graphics.Color;
using Path = Android.Graphics.Path;
using PointF = System.Drawing.PointF;

namespace GardeLor.App.UI.Droid.Controls
{
    public class DrawingView : View
    {
        /// <summary>
        /// Plain paint for drawing the stroke bitmap onto the view; backgroundPaint fills the
        /// bitmap area white beneath it, so transparent pixels show as white on screen.
        /// </summary>
        private readonly Paint canvasPaint = new Paint(PaintFlags.Dither);
        private readonly Paint backgroundPaint = new Paint(PaintFlags.Dither) { Color = Color.White };
        /// <summary>
        /// Stroke being drawn right now, in bitmap coordinates; OnDraw renders it live, and
        /// CommitLineAndCleanup moves it into the bitmap and empties it.
        /// </summary>
        private Path drawPath;
        /// <summary>
        /// Measures drawPath during Move, so a pinch is only treated as a zoom while the started
        /// stroke is still short.
        /// </summary>
        private PathMeasure drawPathMeasure;
        private Paint drawPaint;
        private Paint signatureLinePaint;
        private Paint signatureTextPaint;
        /// <summary>
        /// Canvas over canvasBitmap; every committed stroke and the background are painted through
        /// it, and many methods skip their work while it is null.
        /// </summary>
        private Canvas drawCanvas;
        private Bitmap canvasBitmap;

        private Color paintColor = Color.Black;
        /// <summary>
        /// Brush width: read from an integer resource in Init, scaled to the bitmap size when the
        /// canvas is created, or set in pixels converted from dips by SetBrushSize.
        /// </summary>
        private float brushSize;
        /// <summary>
        /// Only stored and handed back to callers; SetupDrawing copies brushSize into it.
        /// </summary>
        private float lastBrushSize;
        private bool erase;
        /// <summary>
        /// Background used after StartNewAsync; backgroundFilePath is used for the first canvas and
        /// also decides that canvas's size.
        /// </summary>
        private string resetBackgroundFilePath;
        private string backgroundFilePath;

        /// <summary>
        /// Maps bitmap coordinates to view coordinates; it is null until SetupDrawing runs, and
        /// OnDraw draws nothing while it is null.
        /// </summary>
        private Matrix currentMatrix;

        /// <summary>
        /// True from the moment a pinch is recognised until the last finger lifts; while it is set,
        /// moves pan and zoom instead of drawing.
        /// </summary>
        private bool zoomAndPanMode;
        /// <summary>
        /// 20 dp in pixels; a started stroke whose on-screen length reaches this can no longer turn
        /// into a pinch.
        /// </summary>
        private float minPathLengthToPreventZoomAndPanMode;
        /// <summary>
        /// Set when a stroke is ended by lifting the second finger or aborted by UndoAsync, so
        /// fingers still down cannot extend a new line; it is cleared on Down and Up.
        /// </summary>
        private bool preventNewDrawing;

        /// <summary>
        /// Snapshot of currentMatrix at pinch start; TranslateAndScale rebuilds from it on every
        /// move, so changes are relative to the gesture start and do not compound.
        /// </summary>
        private readonly Matrix savedMatrix = new Matrix();
        /// <summary>
        /// Finger distance at pinch start, used as the divisor for the zoom factor.
        /// </summary>
        private float oldDist = 1.0f;
        private PointF motionZoomMidPoint;
        /// <summary>
        /// Smallest zoom allowed: the fit-to-view scale, capped at 1.
        /// </summary>
        private float minScale = 1.0f;
        /// <summary>
        /// When set, replaces the resource image width and height as the limit in
        /// EnsureMinImageSize.
        /// </summary>
        private int? maxDimension;
        private bool showSignatureLine;
        /// <summary>
        /// Set by StartNewAsync, so DrawBackground uses the reset background from then on.
        /// </summary>
        private bool wasResetted;

        public DrawingView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public DrawingView(Context context) : base(context)
        {
            Init();
        }

        public DrawingView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public DrawingView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public DrawingView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        /// <summary>
        /// Both values come from app resources; brushSize falls back to 1 when Resources is null.
        /// </summary>
        private void Init()
        {
            paintColor = new Color(ContextCompat.GetColor(Context, Resource.Color.chartUnchecked));
            brushSize = Resources?.GetInteger(Resource.Integer.default_brush_size) ?? 1;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            GC.Collect();
        }

        /// <summary>
        /// Only when disposing is true is the stroke bitmap recycled and released; otherwise only
        /// the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
            {
                return;
            }

            canvasBitmap?.Recycle();
            canvasBitmap?.Dispose();
            canvasBitmap = null;
        }

        /// <summary>
        /// Blank only when no strokes are recorded and no reset background is set; a first
        /// background image alone does not count.
        /// </summary>
        public bool IsBlank => Points.Count == 0 && string.IsNullOrEmpty(resetBackgroundFilePath);
        public bool TransparentBackground { get; set; } = false;
        public bool HasNewDrawing => Points.Count != 0;

        /// <summary>
        /// Committed strokes in drawing order, each stored as the paint color at commit time plus
        /// its points in bitmap coordinates; DrawColorPoints replays them and the sized PNG export
        /// takes its bounds from them.
        /// </summary>
        public List<Tuple<Color, PointF[]>> Points { get; private set; } = new List<Tuple<Color, PointF[]>>();
        /// <summary>
        /// Strokes removed by UndoAsync, with the most recent last; any new drawing move empties
        /// it.
        /// </summary>
        private List<Tuple<Color, PointF[]>> RedoPoints { get; } = new List<Tuple<Color, PointF[]>>();

        /// <summary>
        /// Points of the stroke in progress; they are copied into Points on commit.
        /// </summary>
        private readonly List<PointF> currentPoints = new List<PointF>();

        /// <summary>
        /// Raised with whether Redo is possible; CanUndoChanged does the same for UndoAsync.
        /// </summary>
        public event EventHandler<bool> CanRedoChanged;

        public event EventHandler<bool> CanUndoChanged;

        public bool ShowSignatureLine
        {
            get => showSignatureLine;
            // Turning the line on builds its paints, a 1 dp grey line and a 14 sp centered
            // caption; turning it off keeps them, but OnDraw checks the flag.
            set
            {
                showSignatureLine = value;
                if (!value)
                {
                    return;
                }

                signatureLinePaint = new Paint(PaintFlags.Dither)
                {
                    Color = new Color(214, 217, 225),
                    StrokeWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1f, Resources?.DisplayMetrics)
                };
                signatureTextPaint = new Paint
                {
                    Color = new Color(ContextCompat.GetColor(Context, Resource.Color.chartUnchecked)),
                    TextAlign = Paint.Align.Center,
                    TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14f, Resources?.DisplayMetrics),
                    AntiAlias = true,
                };
            }
        }

        /// <summary>
        /// When true and there is no background image, the bitmap takes the view's own size instead
        /// of the resource default.
        /// </summary>
        public bool UseFullSize { get; set; } = false;

        /// <summary>
        /// Creates the path, measure and paint only once, so repeated calls keep them, but always
        /// replaces currentMatrix. The canvas is built here too when the view is already measured;
        /// otherwise OnSizeChanged builds it.
        /// </summary>
        private void SetupDrawing()
        {
            lastBrushSize = brushSize;
            if (drawPath == null)
            {
                drawPath = new Path();
            }

            if (drawPathMeasure == null)
            {
                drawPathMeasure = new PathMeasure(drawPath, false);
            }

            if (drawPaint == null)
            {
                drawPaint = new Paint
                {
                    Color = paintColor,
                    AntiAlias = true,
                    StrokeWidth = brushSize,
                    StrokeJoin = Paint.Join.Round,
                    StrokeCap = Paint.Cap.Round
                };
            }

            drawPaint.SetStyle(Paint.Style.Stroke);

            minPathLengthToPreventZoomAndPanMode = TypedValue.ApplyDimension(ComplexUnitType.Dip, 20f, Resources?.DisplayMetrics);

            currentMatrix = new Matrix();

            if (Width != 0 && Height != 0)
            {
                // Not awaited, so the bitmap is built asynchronously after this method returns.
                InitializeDrawCanvasAsync(Width, Height);
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // Each size change replaces the bitmap with a new one rebuilt from the background and
            // Points.
            InitializeDrawCanvasAsync(w, h);
        }

        /// <summary>
        /// Picks the bitmap size, scales the stroke width to it, creates the bitmap and canvas,
        /// paints the background, replays Points, reports undo and redo availability, and fits the
        /// view. Example: the 1920x1080 fallback with brushSize 1 gives a stroke width of
        /// 1080/100*1 = 10.8 px, and never less than 1.
        /// </summary>
        private async Task InitializeDrawCanvasAsync(int w, int h)
        {
            int width;
            int height;
            if (HasBackgroundImage)
            {
                // Decode Background Dimensions as its bigger normally.
                BitmapFactory.Options bitmapOptions = new BitmapFactory.Options { InJustDecodeBounds = true };
                // Decoding bounds only fills OutWidth and OutHeight without loading pixels.
                using (Bitmap? boundsBitmap = await BitmapFactory.DecodeFileAsync(backgroundFilePath, bitmapOptions).ConfigureAwait(true))
                {
                    width = bitmapOptions.OutWidth;
                    height = bitmapOptions.OutHeight;
                }
                // Small images are enlarged by doubling before use as the canvas size; zero sides
                // become 1.
                EnsureMinImageSize(ref width, ref height);
            }
            else if (UseFullSize)
            {
                // Uses this view's current size rather than the w and h arguments.
                width = Width;
                height = Height;
            }
            else
            {
                width = Resources?.GetInteger(Resource.Integer.default_signature_image_width) ?? 1920;
                height = Resources?.GetInteger(Resource.Integer.default_signature_image_height) ?? 1080;
            }

            if (drawPaint != null)
            {
                drawPaint.StrokeWidth = Math.Max(Math.Min(width, height) / 100f * brushSize, 1);
            }

            // ARGB_8888 keeps an alpha channel, which TransparentBackground and erasing depend on.
            canvasBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);

            drawCanvas = new Canvas(canvasBitmap);

            await DrawBackground();
            DrawColorPoints(Points);

            CanRedoChanged?.Invoke(this, RedoPoints.Count > 0);
            CanUndoChanged?.Invoke(this, Points.Count > 0);

            // The w and h passed in serve as the viewport, and the chosen bitmap size as the
            // canvas.
            SetInitialScaleAndPosition(w, h, width, height);

            PostInvalidate();
        }

        /// <summary>
        /// After StartNewAsync only the reset image is drawn, and before it only the first
        /// background. With no matching image the bitmap is filled white, unless
        /// TransparentBackground is set, in which case it stays as it is.
        /// </summary>
        private async Task DrawBackground()
        {
            if (wasResetted)
            {
                if (HasResetBackgroundImage)
                {
                    await DrawBackgroundBitmapAsync(resetBackgroundFilePath).ConfigureAwait(false);
                    return;
                }
            }
            else
            {
                if (HasBackgroundImage)
                {
                    await DrawBackgroundBitmapAsync(backgroundFilePath).ConfigureAwait(true);
                    return;
                }
            }

            if (!TransparentBackground)
            {
                drawCanvas?.DrawColor(Color.White);
            }
        }

        /// <summary>
        /// Doubles both sides together, keeping the aspect ratio, while both are below half the
        /// limit. Example: limit 2000, image 300x200 becomes 600x400, then 1200x800, where 1200 is
        /// no longer below 1000. With no limit available the null comparison is false and the size
        /// stays unchanged.
        /// </summary>
        private void EnsureMinImageSize(ref int width, ref int height)
        {
            int? halfMaxWidth = (maxDimension ?? Resources?.GetInteger(Resource.Integer.default_signature_image_width)) / 2;
            int? halfMaxHeight = (maxDimension ?? Resources?.GetInteger(Resource.Integer.default_signature_image_height)) / 2;

            if (width == 0)
            {
                width = 1;
            }

            if (height == 0)
            {
                height = 1;
            }

            while (width < halfMaxWidth && height < halfMaxHeight)
            {
                width *= 2;
                height *= 2;
            }
        }

        /// <summary>
        /// Centers the bitmap, then scales around the viewport center to fit it. Example: viewport
        /// 1080x1920 and bitmap 1920x1080 translate by (-420, 420); the ratios are 0.5625 and 1.78,
        /// so minScale is 0.5625 and the width fits exactly. Bitmaps smaller than the view stay at
        /// scale 1.
        /// </summary>
        private void SetInitialScaleAndPosition(int viewPortWidth, int viewPortHeight, int canvasWidth, int canvasHeight)
        {
            // Center Image
            currentMatrix?.Reset();
            int diffX = viewPortWidth - canvasWidth;
            int diffY = viewPortHeight - canvasHeight;
            currentMatrix?.PostTranslate(diffX / 2f, diffY / 2f);

            // Calculate min scale
            float widthRatio = (float)viewPortWidth / canvasWidth;
            float heightRatio = (float)viewPortHeight / canvasHeight;
            minScale = Math.Min(1f, Math.Min(widthRatio, heightRatio));

            // Zoom out to fit width or height completely
            currentMatrix?.PostScale(minScale, minScale, viewPortWidth / 2f, viewPortHeight / 2f);
        }

        /// <summary>
        /// Draws in bitmap space: the matrix is concatenated first, then the white base rect, the
        /// optional signature line, the committed bitmap and, clipped to the bitmap bounds, the
        /// live stroke.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if(canvas == null)
            {
                return;
            }
            int save = canvas.SaveCount;
            Matrix? cm = currentMatrix;

            if (cm == null)
            {
                return;
            }

            canvas.Concat(cm);

            Bitmap? cb = canvasBitmap;
            if(cb == null || cb.IsRecycled || drawPath == null || drawPaint == null)
            {
                return;
            }

            Rect rect = new Rect(0, 0, cb.Width, cb.Height);

            canvas.DrawRect(rect, backgroundPaint);

            if (ShowSignatureLine && signatureLinePaint != null && signatureTextPaint != null)
            {
                var hintText = AppResources.Brick_SignaturePad_CaptionText;
                // The positions use the view's Width and Height but are drawn after the matrix is
                // applied, so the line moves and scales with the bitmap.
                float position = Height * 0.67f;
                canvas.DrawLine(Width * 0.09f, position, Width * 0.91f, position, signatureLinePaint);
                canvas.DrawText(hintText, Width / 2f, position + TypedValue.ApplyDimension(ComplexUnitType.Sp, 26f, Resources?.DisplayMetrics), signatureTextPaint);
            }

            canvas.DrawBitmap(cb, 0, 0, canvasPaint);
            canvas.ClipRect(0, 0, cb.Width, cb.Height);
            canvas.DrawPath(drawPath, drawPaint);

            canvas.RestoreToCount(save);
        }

        /// <summary>
        /// Converts the touch into bitmap coordinates and runs a small state machine. Down starts a
        /// stroke, and a second finger arms pinch tracking. Move either draws, pans and zooms, or
        /// switches to zoom mode. Up, or lifting the second finger, commits the stroke. Returning
        /// true for handled actions keeps the gesture's further events coming, while other actions
        /// return false.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if(e == null)
            {
                return false;
            }
            float touchX = e.GetX();
            float touchY = e.GetY();

            // Invert the matrix to be able to map a touch event to the original bitmap
            Matrix invertMatrix = new Matrix();
            // If currentMatrix is null, invertMatrix stays the identity and view coordinates are
            // used unchanged.
            currentMatrix?.Invert(invertMatrix);
            float[] eventXY = { touchX, touchY };
            invertMatrix.MapPoints(eventXY);
            touchX = eventXY[0];
            touchY = eventXY[1];

            PointF point = new PointF(touchX, touchY);

            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    // Start Path, reset after DrawColorPoints
                    drawPath?.MoveTo(touchX, touchY);

                    currentPoints.Clear();
                    currentPoints.Add(point);
                    preventNewDrawing = false;
                    break;

                // Only a spread above 10 px records the start matrix and midpoint; otherwise
                // motionZoomMidPoint keeps its earlier value.
                case MotionEventActions.Pointer2Down:
                    // Pinch gesture started
                    oldDist = Spacing(e);
                    if (oldDist > 10f)
                    {
                        savedMatrix.Set(currentMatrix);
                        motionZoomMidPoint = MidPoint(e);
                    }

                    break;
                case MotionEventActions.Move:
                    // The measure is rebound so Length reflects the path as it is now. Switching
                    // to zoom needs all of: not already zooming, two fingers, the midpoint moved
                    // over 10 px since pinch start, and a stroke shorter than 20 dp on screen
                    // (length times scale). Example at scale 0.5: a 30 px bitmap-space path is 15
                    // px on screen and still allows zoom.
                    drawPathMeasure?.SetPath(drawPath, false);
                    // Make sure no new line is started, when it is just a pinch zoom gesture and nothing is drawn
                    if (!zoomAndPanMode
                        && e.PointerCount >= 2
                        && Spacing(motionZoomMidPoint, MidPoint(e)) > 10
                        && drawPathMeasure?.Length * GetCurrentScale() < minPathLengthToPreventZoomAndPanMode)
                    {
                        // Pinch gesture detected -> Enable gesture detection (don't start a line) until new gesture starts (ActionDown)
                        zoomAndPanMode = true;
                        // Discards the short stroke already begun, so the pinch leaves no mark.
                        drawPath?.Reset();
                        currentPoints.Clear();
                    }

                    if (zoomAndPanMode)
                    {
                        if (e.PointerCount >= 2)
                        {
                            // Each move recomputes the matrix from the pinch start, then clamps
                            // zoom and position.
                            TranslateAndScale(e);
                            EnforceMatrixLimits();
                        }
                    }
                    else if (!preventNewDrawing)
                    {
                        // Then just draw until ActionUp is detected
                        if (RedoPoints.Any())
                        {
                            // A new stroke invalidates the redo history.
                            RedoPoints.Clear();
                            CanRedoChanged?.Invoke(this, false);
                        }
                        drawPath?.LineTo(touchX, touchY);
                        currentPoints.Add(point);
                    }

                    break;
                case MotionEventActions.Up:
                    if (zoomAndPanMode)
                    {
                        zoomAndPanMode = false;
                    }
                    else
                    {
                        CommitLineAndCleanup(touchX, touchY, point);
                    }

                    preventNewDrawing = false;
                    break;
                case MotionEventActions.Pointer2Up:
                    // Fallback in case that the gesture detection wasn't enabled until the finger is released
                    if (!zoomAndPanMode)
                    {
                        // The stroke drawn so far is kept; if a finger remains down, it cannot
                        // draw until a new Down starts a stroke.
                        CommitLineAndCleanup(touchX, touchY, point);

                        if (e.PointerCount > 1)
                        {
                            preventNewDrawing = true;
                        }
                    }

                    break;
                default:
                    return false;
            }

            Invalidate();
            return true;
        }

        /// <summary>
        /// Commits only strokes whose bounds intersect the bitmap; ClipBounds of a canvas on a
        /// bitmap is the bitmap's rect. The path is emptied either way, so OnDraw stops drawing it
        /// live. Accepted strokes get the final point, are painted into the bitmap and are recorded
        /// with the current color.
        /// </summary>
        private void CommitLineAndCleanup(float touchX, float touchY, PointF point)
        {
            if (drawPath == null || drawCanvas == null || drawPaint == null)
            {
                return;
            }

            var bounds = drawCanvas.ClipBounds;
            var pathBounds = new RectF();
            drawPath.ComputeBounds(pathBounds, false);

            // Check if the path will actually be drawn in the bitmap, if not, don't add it to the points
            if (bounds.Intersects((int)pathBounds.Left, (int)pathBounds.Top, (int)pathBounds.Right, (int)pathBounds.Bottom))
            {
                // Make a last line from the current point to the end point in case the user moved the pointer quickly and the path isn't completed
                drawPath.LineTo(touchX, touchY);

                // Draw the current path to the bitmap
                drawCanvas.DrawPath(drawPath, drawPaint);

                // Finish path and lines, make sure the path isn't drawn again in the next draw operation
                drawPath.Reset();

                currentPoints.Add(point);
                Points.Add(new Tuple<Color, PointF[]>(paintColor, currentPoints.ToArray()));

                CanUndoChanged?.Invoke(this, true);
            }
            else
            {
                drawPath.Reset();
            }
        }

        /// <summary>
        /// Example: fingers 100 px apart at the start and 150 px now give a scale of 1.5 about the
        /// start midpoint, applied after panning by the midpoint's movement.
        /// </summary>
        private void TranslateAndScale(MotionEvent e)
        {
            currentMatrix?.Set(savedMatrix);

            // Handle panning
            PointF midPoint = MidPoint(e);
            float dx = midPoint.X - motionZoomMidPoint.X;
            float dy = midPoint.Y - motionZoomMidPoint.Y;
            currentMatrix?.PostTranslate(dx, dy);

            // Handle zooming
            var scale = Spacing(e) / oldDist;

            currentMatrix?.PostScale(scale, scale, motionZoomMidPoint.X, motionZoomMidPoint.Y);
        }

        private void EnforceMatrixLimits()
        {
            EnforceScale();
            EnforceTranslation();
        }

        /// <summary>
        /// Clamps the zoom between minScale and 5 by scaling back about the pinch midpoint.
        /// Example: a scale of 6 gets a further factor of 5/6, landing at 5.
        /// </summary>
        private void EnforceScale()
        {
            float currentScale = GetCurrentScale();
            if (currentScale > 5)
            {
                float scaleEnforcement = 5 / currentScale;
                currentMatrix?.PostScale(scaleEnforcement, scaleEnforcement, motionZoomMidPoint.X, motionZoomMidPoint.Y);
            }

            if (currentScale < minScale)
            {
                float scaleEnforcement = minScale / currentScale;
                currentMatrix?.PostScale(scaleEnforcement, scaleEnforcement, motionZoomMidPoint.X, motionZoomMidPoint.Y);
            }
        }

        /// <summary>
        /// Reads the X scale entry of the matrix; it returns 0 when currentMatrix is null, since
        /// the array then stays all zero.
        /// </summary>
        private float GetCurrentScale()
        {
            float[] currentMatrixValues = new float[9];
            currentMatrix?.GetValues(currentMatrixValues);
            return currentMatrixValues[0];
        }

        /// <summary>
        /// Keeps part of the bitmap on screen: its left edge may move at most to 60% of the view
        /// width, and its right edge (transX plus the scaled width) no further left than 40%; the
        /// same holds for Y. Example: width 1000 and a 2000 px bitmap at scale 0.5 allow transX
        /// from -600 to 600.
        /// </summary>
        private void EnforceTranslation()
        {
            float[] currentMatrixValues = new float[9];
            currentMatrix?.GetValues(currentMatrixValues);
            // Get translation and scale
            float scale = currentMatrixValues[Matrix.MscaleX];
            float transX = currentMatrixValues[Matrix.MtransX];
            float transY = currentMatrixValues[Matrix.MtransY];

            // Calculate max and min translation values:
            // Limit Translation: The canvas has always to be visible on at least x percent and may not exit the viewport completely
            // Parent view is already clipping everything outside of the bounds, so we don't want to glitch through our image

            // Ensure Canvas is not moved outside further than x percent of the view to the right
            float maxTransX = Width * 0.6f;
            // Ensure Canvas is not moved outside further than x percent of the view to the left
            float minTransX = Width * 0.4f - (drawCanvas?.Width ?? 0) * scale;
            if (transX > maxTransX)
            {
                currentMatrix?.PostTranslate(maxTransX - transX, 0);
            }

            if (transX < minTransX)
            {
                currentMatrix?.PostTranslate(minTransX - transX, 0);
            }

            // Ensure Canvas is not moved outside further than x percent of the view to the bottom
            float maxTransY = Height * 0.6f;
            // Ensure Canvas is not moved outside further than x percent of the view to the top
            float minTransY = Height * 0.4f - (drawCanvas?.Height ?? 0) * scale;
            if (transY > maxTransY)
            {
                currentMatrix?.PostTranslate(0, maxTransY - transY);
            }

            if (transY < minTransY)
            {
                currentMatrix?.PostTranslate(0, minTransY - transY);
            }
        }

        /// <summary>
        /// Distance between pointers 0 and 1; it is only called where two pointers are down.
        /// </summary>
        private float Spacing(MotionEvent e)
        {
            float x = e.GetX(0) - e.GetX(1);
            float y = e.GetY(0) - e.GetY(1);
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Distance between two points, used to see how far the pinch midpoint has travelled.
        /// </summary>
        private double Spacing(PointF old, PointF @new)
        {
            float x = old.X - @new.X;
            float y = old.Y - @new.Y;
            return Math.Sqrt(x * x + y * y);
        }

        private PointF MidPoint(MotionEvent e)
        {
            float x = e.GetX(0) + e.GetX(1);
            float y = e.GetY(0) + e.GetY(1);
            return new PointF(x / 2, y / 2);
        }

        /// <summary>
        /// Affects strokes committed from now on; existing strokes keep the color stored in Points.
        /// </summary>
        public void SetColor(Color color)
        {
            Invalidate();
            SetColorInternal(color);
        }

        private void SetColorInternal(Color color)
        {
            paintColor = color;
            if (drawPaint != null)
            {
                drawPaint.Color = paintColor;
            }
        }

        /// <summary>
        /// Replays each stroke as a polyline in its stored color, then restores the current color.
        /// The draw into the bitmap is posted to the main thread through MvvmCross's dispatcher.
        /// Strokes with no points are skipped after their color is applied. drawPath and
        /// drawPathMeasure are replaced with new instances here.
        /// </summary>
        private void DrawColorPoints(IEnumerable<Tuple<Color, PointF[]>> colorPoints)
        {
            if(colorPoints == null)
            {
                return;
            }

            var previousColor = paintColor;
            foreach (Tuple<Color, PointF[]> preset in colorPoints)
            {
                SetColorInternal(preset.Item1);

                PointF[] points = preset.Item2;
                if (points.Length == 0)
                {
                    continue;
                }

                drawPath = new Path();
                drawPathMeasure = new PathMeasure(drawPath, false);
                drawPath.MoveTo(points[0].X, points[0].Y);
                for (var i = 1; i < points.Length; i++)
                {
                    PointF point = points[i];
                    drawPath.LineTo(point.X, point.Y);
                }

                Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
                {
                    var paint = drawPaint;
                    if (paint != null)
                        drawCanvas?.DrawPath(drawPath, paint);
                });
                drawPath.Reset();
            }

            SetColorInternal(previousColor);
        }

        private bool HasResetBackgroundImage => !string.IsNullOrEmpty(resetBackgroundFilePath);

        private bool HasBackgroundImage => !string.IsNullOrEmpty(backgroundFilePath);

        /// <summary>
        /// Two-pass decode: bounds first, then a downsampled decode using BitmapFactoryHelper's
        /// sample size for the canvas size, followed by a resize and a draw at the origin. It
        /// returns with nothing drawn when the path or canvas is null or decoding yields no bitmap.
        /// </summary>
        private async Task DrawBackgroundBitmapAsync(string path)
        {
            if (path == null || drawCanvas == null)
            {
                return;
            }
            // Decode bitmap dimensions to determine it's size
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            await BitmapFactory.DecodeFileAsync(path, options).ConfigureAwait(true);

            int width = drawCanvas.Width;
            int height = drawCanvas.Height;

            // calculate insample size and decode stuff
            options.InSampleSize = BitmapFactoryHelper.CalculateInSampleSize(options, width, height);
            options.InJustDecodeBounds = false;

            Bitmap? decodedBitmap = await BitmapFactory.DecodeFileAsync(path, options).ConfigureAwait(true);
            if (decodedBitmap == null)
            {
                return;
            }

            Bitmap resizedBitmap = ResizeBitmap(decodedBitmap, width, height);
            if(resizedBitmap != null){
                // Commit the background as an internal color point and then draw the rest of the colorpoints
                drawCanvas.DrawBitmap(resizedBitmap, 0, 0, null);
            }

            Invalidate();

            decodedBitmap.Dispose();
            resizedBitmap?.Dispose();
        }

        /// <summary>
        /// Fixes one side to its bound and derives the other from the image aspect ratio: for a
        /// landscape bound the height is kept, otherwise the width. Example: bound 1920x1080 and
        /// image 4000x3000 (ratio 1.333) give 1440x1080. Non-positive bounds return the input
        /// itself.
        /// </summary>
        private static Bitmap ResizeBitmap(Bitmap image, int maxWidth, int maxHeight)
        {
            if (maxHeight <= 0 || maxWidth <= 0)
                return image;

            int width = image.Width;
            int height = image.Height;

            double imageAspectRatio = (double)width / (double)height;
            double maxAspectRatio = (double)maxWidth / (double)maxHeight;

            int newWidth = maxWidth;
            int newHeight = maxHeight;

            if (maxAspectRatio > 1)
                newWidth = (int)(maxHeight * imageAspectRatio);
            else
                newHeight = (int)(maxWidth / imageAspectRatio);

            return Bitmap.CreateScaledBitmap(image, newWidth, newHeight, true);
        }

        /// <summary>
        /// newSize is in dp; the resulting pixel value replaces the stroke width directly, not the
        /// size-relative width set when the canvas is created.
        /// </summary>
        public void SetBrushSize(float newSize)
        {
            float pixelAmount = TypedValue.ApplyDimension(ComplexUnitType.Dip, newSize, Resources?.DisplayMetrics);
            brushSize = pixelAmount;
            Paint? paint = drawPaint;
            if(paint != null)
            {
                paint.StrokeWidth = brushSize;
            }
        }

        /// <summary>
        /// Only stores the value for GetLastBrushSize; nothing here draws with it.
        /// </summary>
        public void SetLastBrushSize(float lastSize)
        {
            lastBrushSize = lastSize;
        }

        public float GetLastBrushSize()
        {
            return lastBrushSize;
        }

        /// <summary>
        /// Crops the bitmap to the padded bounding box of all recorded strokes, scales it uniformly
        /// to fit width x height, and centers it in a bitmap of exactly that size before PNG
        /// encoding. Points must not be empty, because Min and Max throw on an empty sequence.
        /// Background outside the box is cut off.
        /// </summary>
        public async Task<MemoryStream> GetDrawingAsPngWithSizeAsync(float width, float height)
        {
            if (canvasBitmap == null)
            {
                throw new Exception("No Bitmap to Convert");
            }

            /* Determine Bounds */
            var halfStrokeWidth = drawPaint?.StrokeWidth * 3 ?? 10;
            var minX = (int)(Points.Min(s => s.Item2.Min(p => p.X)) - halfStrokeWidth);
            var maxX = (int)(Points.Max(s => s.Item2.Max(p => p.X)) + halfStrokeWidth);
            var minY = (int)(Math.Ceiling(Points.Min(s => s.Item2.Min(p => p.Y))) - halfStrokeWidth);
            var maxY = (int)(Math.Ceiling(Points.Max(s => s.Item2.Max(p => p.Y))) + halfStrokeWidth);

            minX = minX < 0 ? 0 : minX;
            minY = minY < 0 ? 0 : minY;

            maxX = maxX < minX ? minX + 1 : maxX;
            maxY = maxY < minY ? minY + 1 : maxY;

            var boundWidth = maxX - minX;
            var boundHeight = maxY - minY;

            // Ensure these values don't exceed bitmap bounds
            boundWidth = minX + boundWidth > canvasBitmap.Width ? canvasBitmap.Width - minX : boundWidth;
            boundHeight = minY + boundHeight > canvasBitmap.Height ? canvasBitmap.Height - minY : boundHeight;

            using Bitmap? croppedBitmap = Bitmap.CreateBitmap(canvasBitmap, minX, minY, boundWidth, boundHeight);
            if (croppedBitmap == null)
            {
                throw new Exception("Error Creating cropped Bitmap");
            }

            /* Scale Bitmap to fit */
            float ratioX = width / croppedBitmap.Width;
            float ratioY = height / croppedBitmap.Height;
            float customImageRatio = Math.Min(ratioX, ratioY);

            var scaledWidth = croppedBitmap.Width * customImageRatio;
            var scaledHeight = croppedBitmap.Height * customImageRatio;

            Bitmap? scaledBitmap = Bitmap.CreateScaledBitmap(croppedBitmap, (int)scaledWidth, (int)scaledHeight, false);
            if (scaledBitmap == null)
            {
                throw new Exception("Error Creating scaled Bitmap");
            }

            var resultConfig = scaledBitmap.GetConfig();

            if (resultConfig == null)
            {
                throw new Exception("Could not get config for final Bitmap");
            }

            Bitmap? scaledBoundedBitmap = Bitmap.CreateBitmap((int)width, (int)height, resultConfig);
            if (scaledBoundedBitmap == null)
            {
                throw new Exception("Error Creating final Bitmap");
            }

            Canvas tempCanvas = new Canvas(scaledBoundedBitmap);
            float x = (width - scaledWidth) / 2f;
            float y = (height - scaledHeight) / 2f;
            tempCanvas.DrawBitmap(scaledBitmap, x, y, null);

            /* Create image file*/
            MemoryStream streamResult = new MemoryStream();
            await scaledBoundedBitmap.CompressAsync(Bitmap.CompressFormat.Png, 100, streamResult).ConfigureAwait(false);

            return streamResult;
        }

        /// <summary>
        /// Encodes the full bitmap as PNG. While the result is 4 MiB or more, it scales the
        /// original to 75% per side of the previous size and encodes again. Example: 2000x1000
        /// becomes 1500x750, then 1125x562, since Math.Round rounds 562.5 to even.
        /// </summary>
        public async Task<MemoryStream> GetDrawingAsPngAsync()
        {
            if (canvasBitmap == null)
            {
                throw new Exception("No Canvas Bitmap");
            }

            MemoryStream stream = new MemoryStream();
            Bitmap.CompressFormat format = Bitmap.CompressFormat.Png;
            await canvasBitmap.CompressAsync(format, 100, stream).ConfigureAwait(false);

            int newWidth = canvasBitmap.Width;
            int newHeight = canvasBitmap.Height;

            while (stream.Length >= 4L * 1024 * 1024)
            {
                await stream.DisposeAsync();

                // Reduce Image Size
                newWidth = (int)Math.Round(newWidth * 0.75);
                newHeight = (int)Math.Round(newHeight * 0.75);

                Bitmap? scaledBitmap = Bitmap.CreateScaledBitmap(canvasBitmap, newWidth, newHeight, false);
                if (scaledBitmap == null)
                {
                    throw new Exception("Error Creating scaled Bitmap");
                }

                stream = new MemoryStream();
                await scaledBitmap.CompressAsync(format, 100, stream).ConfigureAwait(false);

                scaledBitmap.Recycle();
            }

            return stream;
        }

        /// <summary>
        /// Single JPEG encode at quality 75 with no size limit; JPEG carries no alpha channel.
        /// </summary>
        public async Task<MemoryStream> GetDrawingAsJpegAsync()
        {
            if (canvasBitmap == null)
            {
                throw new Exception("No Canvas Bitmap");
            }

            MemoryStream stream = new MemoryStream();
            Bitmap.CompressFormat format = Bitmap.CompressFormat.Jpeg;

            await canvasBitmap.CompressAsync(format, 75, stream).ConfigureAwait(false);

            return stream;
        }

        /// <summary>
        /// Clear mode makes the paint wipe bitmap pixels to transparent instead of coloring them;
        /// null restores normal drawing.
        /// </summary>
        public void SetErase(bool isErase)
        {
            erase = isErase;
            drawPaint?.SetXfermode(erase ? new PorterDuffXfermode(PorterDuff.Mode.Clear) : null);
        }

        /// <summary>
        /// Wipes the bitmap to transparent, drops all history, replaces the view transform and then
        /// draws the reset background before refitting the view.
        /// </summary>
        public async Task StartNewAsync()
        {
            drawCanvas?.DrawColor(Color.White, PorterDuff.Mode.Clear);

            Points.Clear();
            currentPoints.Clear();
            RedoPoints.Clear();


            CanRedoChanged?.Invoke(this, false);
            CanUndoChanged?.Invoke(this, false);

            currentMatrix = new Matrix();

            wasResetted = true;
            await DrawBackground();

            if (drawCanvas != null)
            {
                SetInitialScaleAndPosition(Width, Height, drawCanvas.Width, drawCanvas.Height);
            }

            Invalidate();
        }

        /// <summary>
        /// Adopts the caller's list itself as Points, so later strokes are appended to it. It then
        /// waits on the calling thread, up to 100 times 10 ms, for the canvas before replaying. If
        /// the canvas never appears, the points are kept but not drawn.
        /// </summary>
        public void LoadPoints(List<Tuple<Color, PointF[]>> colorPoints)
        {
            Points = colorPoints;
            int count = 0;
            while (drawCanvas == null && count < 100)
            {
                count++;
                System.Threading.Thread.Sleep(10);
            }

            if (drawCanvas == null)
            {
                return;
            }

            DrawColorPoints(colorPoints);
        }

        /// <summary>
        /// Requires a non-empty redo list, since Last throws otherwise; only the restored stroke is
        /// drawn, on top of the current bitmap.
        /// </summary>
        public void Redo()
        {
            var lastPoint = RedoPoints.Last();
            RedoPoints.Remove(lastPoint);
            Points.Add(lastPoint);

            DrawColorPoints(new[] { lastPoint });
            Invalidate();

            CanRedoChanged?.Invoke(this, RedoPoints.Count > 0);
            CanUndoChanged?.Invoke(this, true);
        }

        /// <summary>
        /// A stroke in progress is only discarded. Otherwise the last committed stroke moves to the
        /// redo list, and the bitmap is rebuilt from the background plus the remaining strokes;
        /// Points must not be empty in that case, since Last throws.
        /// </summary>
        public async Task UndoAsync()
        {
            // First abort current drawing
            if (drawPath != null && !drawPath.IsEmpty)
            {
                drawPath.Reset();
                currentPoints.Clear();
                preventNewDrawing = true;
                return;
            }

            // Otherwise undo a commited color point
            var removedPoint = Points.Last();
            Points.Remove(removedPoint);
            RedoPoints.Add(removedPoint);
            // Clear the bitmap and re-draw all of them, except the last removed
            drawCanvas?.DrawColor(Color.White, PorterDuff.Mode.Clear);
            await DrawBackground();
            DrawColorPoints(Points);
            Invalidate();

            CanRedoChanged?.Invoke(this, true);
            CanUndoChanged?.Invoke(this, Points.Count > 0);
        }

        /// <summary>
        /// Read when the canvas is next created, both for its size and for its background.
        /// </summary>
        public void SetBackgroundImage(string filePath)
        {
            backgroundFilePath = filePath;
        }

        public void SetResetBackgroundImage(string filePath)
        {
            resetBackgroundFilePath = filePath;
        }

        /// <summary>
        /// Releases the bitmap and canvas; drawing and commits then do nothing until the canvas is
        /// created again.
        /// </summary>
        public void CleanUp()
        {
            canvasBitmap?.Recycle();
            canvasBitmap?.Dispose();
            drawCanvas?.Dispose();
            canvasBitmap = null;
            drawCanvas = null;
        }

        /// <summary>
        /// Until this runs, OnDraw draws nothing, since this creates the paint, path and matrix.
        /// </summary>
        public void Initialize()
        {
            SetupDrawing();
        }

        /// <summary>
        /// Takes effect on the next canvas creation that uses a background image.
        /// </summary>
        public void SetMaxDimension(int? maxImageDimension)
        {
            maxDimension = maxImageDimension;
        }
    }
}
