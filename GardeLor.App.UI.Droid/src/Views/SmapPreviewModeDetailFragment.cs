/*
 * Shows a preview-mode confirmation screen whose text comes from an HTML string resource. Its list
 * items are drawn with custom bullets. SetText parses the HTML into a SpannableStringBuilder. It
 * uses legacy-mode parsing on Android N and later, and the older overload with LiTagHandler below
 * that, which turns <li> tags into BulletSpan ranges. ReplaceBulletSpansWithImprovedVersion then
 * replaces every BulletSpan with an ImprovedBulletSpan sized in density-independent pixels. The
 * toolbar's up arrow pops the fragment back stack through OnClick.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.App;
using Java.Lang;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Org.Xml.Sax;
using JavaObject = Java.Lang.Object;

namespace GardeLor.App.UI.Droid.Views
{
    using Core.Runtime.ViewModel;
    using Core.Runtime.ViewModel.PreviewMode;

    [MvxFragmentPresentation(
        typeof(SmapHostViewModel),
        Resource.Id.topLevelLayout,
        AddToBackStack = true)]
    [Register("gardelor.app.ui.droid.views.SmapPreviewModeDetailFragment")]
    [MvxViewFor(typeof(PreviewModeDetailViewModel))]
    public class SmapPreviewModeDetailFragment : BaseNoDrawerFragment<PreviewModeDetailViewModel>, View.IOnClickListener
    {
        protected override int FragmentId => Resource.Layout.preview_mode_detail_view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // The up arrow is enabled on the activity's support action bar. Its clicks land in
            // OnClick because this fragment is registered as the toolbar's navigation listener.
            CompatActivity?.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            CompatActivity?.SupportActionBar.SetDisplayShowHomeEnabled(true);
            Toolbar?.SetNavigationOnClickListener(this);
            SetText(view);

            return view;
        }

        private void SetText(View view)
        {
            // On N and later the framework parser handles the markup in legacy mode. The tag
            // handler is only supplied to the older overload.
            var text = GetString(Resource.String.preview_mode_confirmation_content);
            var builder = new SpannableStringBuilder((ICharSequence)(Build.VERSION.SdkInt >= BuildVersionCodes.N ? 
                Html.FromHtml(text, FromHtmlOptions.ModeLegacy) : 
                Html.FromHtml(text, null, new LiTagHandler())));

            // Bullet spans are swapped after parsing, so items from either parse path get the same
            // custom drawing.
            ReplaceBulletSpansWithImprovedVersion(builder);

            var textView = view.FindViewById<Android.Widget.TextView>(Resource.Id.textView);
            if (textView != null)
                textView.TextFormatted = builder;
        }

        private void ReplaceBulletSpansWithImprovedVersion(SpannableStringBuilder spannableBuilder)
        {
            // Every BulletSpan in the whole text is collected. A null result means there is
            // nothing to replace.
            var spans = spannableBuilder.GetSpans(0, spannableBuilder.Length(), Java.Lang.Class.FromType(typeof(BulletSpan)));
            if (spans == null)
                return;

            foreach (var span in spans)
            {
                // Each span's range is read before it is removed, so the replacement covers
                // exactly the same characters.
                int start = spannableBuilder.GetSpanStart(span);
                int end = spannableBuilder.GetSpanEnd(span);
                spannableBuilder.RemoveSpan(span);
                // The bullet radius is 3dp and the gap is 8dp. At a density of 2.0 that gives a
                // 6px radius and a 16px gap.
                spannableBuilder.SetSpan(new ImprovedBulletSpan(Dip(3), Dip(8)), start, end, SpanTypes.InclusiveExclusive);
            }
        }

        /// <summary>
        /// Converts dp to pixels with the current display metrics. For example, 8dp at density 2.0
        /// gives 16f.
        /// </summary>
        private float Dip(int dp) => TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Resources.DisplayMetrics);

        public void OnClick(View? v)
        {
            // Navigation goes back by popping the activity's fragment back stack, not by
            // dismissing a dialog.
            CompatActivity?.SupportFragmentManager.PopBackStack();
        }

        /// <summary>
        /// Builds bullet ranges for &lt;li&gt; tags in two steps. An opening tag leaves an empty
        /// BulletSpan at the current end as a marker. The closing tag takes the last BulletSpan
        /// that GetSpans returns, removes it, and spans from the marker's start to the new end.
        /// </summary>
        private class LiTagHandler : JavaObject, Html.ITagHandler
        {
            public void HandleTag(bool opening, string tag, IEditable? output, IXMLReader? xmlReader)
            {
                if (output == null)
                    return;

                if (tag is "li" && opening)
                    output.SetSpan(new BulletSpan(), output.Length(), output.Length(), SpanTypes.InclusiveExclusive);

                if (tag is "li" && !opening)
                {
                    var spans = output.GetSpans(0, output.Length(), Java.Lang.Class.FromType(typeof(BulletSpan)));
                    var last = spans?.LastOrDefault();
                    if (last == null)
                        return;

                    int start = output.GetSpanStart(last);
                    output.RemoveSpan(last);

                    // An item that added no text since its opening tag gets no bullet at all,
                    // because only the marker is removed.
                    if (start != output.Length())
                        output.SetSpan(new BulletSpan(), start, output.Length(), SpanTypes.InclusiveExclusive);
                }
            }
        }

        /// <summary>
        /// A bullet span with float radius and gap that draws a filled circle only on the first
        /// line of its range. The leading margin is the diameter plus the gap.
        /// </summary>
        private class ImprovedBulletSpan : BulletSpan
        {
            private readonly float bulletRadius;
            private readonly float gapWidth;
            private Path? bulletPath;

            public ImprovedBulletSpan(float bulletRadius, float gapWidth)
            {
                this.bulletRadius = bulletRadius;
                this.gapWidth = gapWidth;
            }

            /// <summary>
            /// The float sizes are truncated to whole pixels for callers that read these
            /// properties.
            /// </summary>
            public override int BulletRadius => (int)bulletRadius;
            public override int GapWidth => (int)gapWidth;

            /// <summary>
            /// The margin applies to every line of the item. With a 6px radius and a 16px gap it is
            /// 28px.
            /// </summary>
            public override int GetLeadingMargin(bool first) => (int)(2 * bulletRadius + gapWidth);

            public override void DrawLeadingMargin(Canvas? canvas, Paint? paint, int x, int dir, int top, int baseline, int bottom, ICharSequence? text, int start, int end, bool first, Android.Text.Layout? layout)
            {
                // Only the line where this span starts gets a circle, so wrapped continuation
                // lines keep the indent without a bullet.
                if ((text as ISpanned)?.GetSpanStart(this) != start)
                    return;

                // The paint's style is saved and then set to fill, and it is put back at the end,
                // because the same paint is used to draw the text.
                var style = paint.GetStyle();

                paint.SetStyle(Paint.Style.Fill);

                // Without a layout, the bullet sits at the vertical middle of the line. With a
                // layout, it sits one diameter above the baseline of the line holding the span
                // start.
                var yPosition = (layout == null) ? (float)(top + bottom) / 2 : layout.GetLineBaseline(layout.GetLineForOffset(start)) - bulletRadius * 2;
                // The centre is moved one radius from the margin edge in the text direction, so
                // the circle's edge touches x.
                var xPosition = (float)x + dir * bulletRadius;

                if (canvas!.IsHardwareAccelerated)
                {
                    // On hardware-accelerated canvases, a circle path around the origin is built
                    // once, reused, and translated into place for each draw.
                    if (bulletPath == null)
                    {
                        bulletPath = new Path();
                        bulletPath.AddCircle(0, 0, bulletRadius, Path.Direction.Cw);
                    }
                    canvas.Save();
                    canvas.Translate(xPosition, (float)yPosition);
                    canvas.DrawPath(bulletPath, paint);
                    canvas.Restore();
                }
                else
                {
                    canvas.DrawCircle(xPosition, (float)yPosition, bulletRadius, paint);
                }

                paint.SetStyle(style);
            }
        }
    }
}
