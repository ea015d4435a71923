// Compile-only stand-in for Mono.Android (Android.Text, Android.Text.Method, Android.Text.Style, Android.Text.Util):
// declarations that 010 calls; nothing runs.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
    }
    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }
    public interface IEditable : ISpannable
    {
        IEditable Append(ICharSequence text);
        IEditable Insert(int where, ICharSequence text);
        IEditable Delete(int st, int en);
        IEditable Replace(int st, int en, ICharSequence text);
        void Clear();
        IInputFilter[] GetFilters();
        void SetFilters(IInputFilter[] filters);
    }
    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { }
        /// <summary>
        /// Returns null without cutting the input, so the length limit is never enforced, unlike
        /// Android's filter.
        /// </summary>
        public virtual ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) => null;
    }
    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }
    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34,
        Paragraph = 51, Composing = 256, Intermediate = 512
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        NumberFlagSigned = 4096, NumberFlagDecimal = 8192,
        TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288, TextVariationEmailAddress = 32, TextVariationUri = 16, TextVariationPassword = 128
    }

    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public class Html : Java.Lang.Object
    {
        /// <summary>
        /// Every overload throws here, while Android parses the markup into styled text.
        /// </summary>
        public static ISpanned FromHtml(string source) => throw new NotSupportedException();
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => throw new NotSupportedException();
        public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler) => throw new NotSupportedException();
        public static ISpanned FromHtml(string source, FromHtmlOptions flags, IImageGetter imageGetter, ITagHandler tagHandler) => throw new NotSupportedException();
        public interface ITagHandler : IJavaObject { void HandleTag(bool opening, string tag, IEditable output, Org.Xml.Sax.IXMLReader xmlReader); }
        public interface IImageGetter : IJavaObject { Drawable GetDrawable(string source); }
    }

    public class Layout : Java.Lang.Object
    {
        /// <summary>
        /// All metrics are 0 here; Android measures the laid-out text.
        /// </summary>
        public int LineCount => 0;
        public int GetLineForOffset(int offset) => 0;
        public int GetLineBaseline(int line) => 0;
        public float GetLineWidth(int line) => 0;
        public int GetLineStart(int line) => 0;
        public int GetLineEnd(int line) => 0;
        public int GetLineTop(int line) => 0;
        public int GetLineBottom(int line) => 0;
        public int GetEllipsisCount(int line) => 0;
        public float GetPrimaryHorizontal(int offset) => 0;
        public int Height => 0;
        public int Width => 0;
    }

    public class Selection : Java.Lang.Object
    {
        /// <summary>
        /// Always 0 here; Android gives -1 when the text holds no selection.
        /// </summary>
        public static int GetSelectionEnd(ICharSequence text) => 0;
        public static int GetSelectionStart(ICharSequence text) => 0;
        public static void SetSelection(ISpannable text, int index) { }
        public static void SetSelection(ISpannable text, int start, int stop) { }
    }

    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        /// <summary>
        /// Keeps no text, so Length stays 0 and ToString gives an empty string whatever is passed
        /// or appended, unlike Android.
        /// </summary>
        public SpannableStringBuilder() { }
        public SpannableStringBuilder(string text) { }
        public SpannableStringBuilder(ICharSequence text) { }
        public SpannableStringBuilder(ICharSequence text, int start, int end) { }
        public SpannableStringBuilder(string text, int start, int end) { }
        public char CharAt(int index) => throw new NotSupportedException();
        public int Length() => 0;
        public ICharSequence SubSequenceFormatted(int start, int end) => throw new NotSupportedException();
        public IEnumerator<char> GetEnumerator() => throw new NotSupportedException();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int GetSpanStart(Java.Lang.Object tag) => -1;
        public int GetSpanEnd(Java.Lang.Object tag) => -1;
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => 0;
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => Array.Empty<Java.Lang.Object>();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
        public void RemoveSpan(Java.Lang.Object what) { }
        public IEditable Append(ICharSequence text) => this;
        public SpannableStringBuilder Append(string text) => this;
        public SpannableStringBuilder Append(char text) => this;
        public SpannableStringBuilder Append(ICharSequence text, Java.Lang.Object what, SpanTypes flags) => this;
        public SpannableStringBuilder Append(string text, Java.Lang.Object what, SpanTypes flags) => this;
        public IEditable Insert(int where, ICharSequence text) => this;
        public SpannableStringBuilder Insert(int where, string text) => this;
        public IEditable Delete(int start, int end) => this;
        public IEditable Replace(int start, int end, ICharSequence tb) => this;
        public SpannableStringBuilder Replace(int start, int end, string tb) => this;
        public void Clear() { }
        public IInputFilter[] GetFilters() => Array.Empty<IInputFilter>();
        public void SetFilters(IInputFilter[] filters) { }
        public override string ToString() => "";
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        public SpannableString(string source) { }
        public SpannableString(ICharSequence source) { }
        public char CharAt(int index) => throw new NotSupportedException();
        public int Length() => 0;
        public ICharSequence SubSequenceFormatted(int start, int end) => throw new NotSupportedException();
        public IEnumerator<char> GetEnumerator() => throw new NotSupportedException();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public int GetSpanStart(Java.Lang.Object tag) => -1;
        public int GetSpanEnd(Java.Lang.Object tag) => -1;
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => 0;
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => Array.Empty<Java.Lang.Object>();
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
        public void RemoveSpan(Java.Lang.Object what) { }
    }

    public class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) { }
        public int BaselineShift { get; set; }
        public int LinkColor { get; set; }
        public int BgColor { get; set; }
        public float Density { get; set; }
    }

    public class TextUtils : Java.Lang.Object
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(ICharSequence str) => str == null || str.Length() == 0;
        public sealed class TruncateAt : Java.Lang.Object
        {
            /// <summary>
            /// A new object on each read, so reference comparisons fail, unlike Android's enum
            /// constants.
            /// </summary>
            public static TruncateAt End => new TruncateAt();
            public static TruncateAt Middle => new TruncateAt();
            public static TruncateAt Start => new TruncateAt();
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject { }
    public interface IKeyListener : IJavaObject { InputTypes InputType { get; } }
    public interface ITransformationMethod : IJavaObject { }

    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod { }
    /// <summary>
    /// Throws here; Android returns a shared instance.
    /// </summary>
    public class ScrollingMovementMethod : BaseMovementMethod { public static IMovementMethod Instance => throw new NotSupportedException(); }
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public LinkMovementMethod() { }
        public static new IMovementMethod Instance => throw new NotSupportedException();
    }

    public abstract class BaseKeyListener : Java.Lang.Object, IKeyListener
    {
        public abstract InputTypes InputType { get; }
    }
    public abstract class NumberKeyListener : BaseKeyListener, IInputFilter
    {
        protected NumberKeyListener() { }
        protected NumberKeyListener(IntPtr javaReference, JniHandleOwnership transfer) { }
        protected abstract char[] GetAcceptedChars();
        public virtual ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) => null;
    }
    public class DigitsKeyListener : NumberKeyListener
    {
        public DigitsKeyListener() { }
        public static DigitsKeyListener GetInstance(string accepted) => throw new NotSupportedException();
        public override InputTypes InputType => InputTypes.ClassNumber;
        /// <summary>
        /// Empty here; Android accepts the digits 0 to 9.
        /// </summary>
        protected override char[] GetAcceptedChars() => Array.Empty<char>();
    }
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod { public static PasswordTransformationMethod Instance => throw new NotSupportedException(); }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }
    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }
    public abstract class ReplacementSpan : MetricAffectingSpan
    {
        protected ReplacementSpan() { }
        protected ReplacementSpan(IntPtr javaReference, JniHandleOwnership transfer) { }
        public abstract void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint);
        public abstract int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm);
        public override void UpdateDrawState(TextPaint ds) { }
        public override void UpdateMeasureState(TextPaint p) { }
    }
    public enum SpanAlign { Baseline = 1, Bottom = 0, Center = 2 }
    public abstract class DynamicDrawableSpan : ReplacementSpan
    {
        protected DynamicDrawableSpan() { }
        protected DynamicDrawableSpan(SpanAlign verticalAlignment) { }
        protected DynamicDrawableSpan(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract Drawable Drawable { get; }
        public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint) { }
        public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm) => 0;
    }
    public class ImageSpan : DynamicDrawableSpan
    {
        public ImageSpan(Drawable drawable) { }
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment) : base(verticalAlignment) { }
        public ImageSpan(Context context, int resourceId) { }
        public ImageSpan(Context context, int resourceId, SpanAlign verticalAlignment) : base(verticalAlignment) { }
        public ImageSpan(Context context, Bitmap bitmap) { }
        public ImageSpan(Context context, Bitmap bitmap, SpanAlign verticalAlignment) : base(verticalAlignment) { }
        public ImageSpan(Context context, Android.Net.Uri uri) { }
        public ImageSpan(Context context, Android.Net.Uri uri, SpanAlign verticalAlignment) : base(verticalAlignment) { }
        public ImageSpan(Drawable drawable, string source) { }
        public ImageSpan(Drawable drawable, string source, SpanAlign verticalAlignment) : base(verticalAlignment) { }
        public ImageSpan(Bitmap b) { }
        public ImageSpan(Bitmap b, SpanAlign verticalAlignment) : base(verticalAlignment) { }
        /// <summary>
        /// Source and Drawable give null here; Android returns what was passed in.
        /// </summary>
        public virtual string Source => null;
        protected ImageSpan(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override Drawable Drawable => null;
    }
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { }
        public ForegroundColorSpan(int color) { }
        public override void UpdateDrawState(TextPaint ds) { }
    }
    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) { }
        public override void UpdateDrawState(TextPaint ds) { }
    }
    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { }
        public override void UpdateDrawState(TextPaint ds) { }
        public override void UpdateMeasureState(TextPaint paint) { }
    }
    public class TypefaceSpan : MetricAffectingSpan
    {
        public TypefaceSpan(string family) { }
        public TypefaceSpan(Typeface typeface) { }
        public override void UpdateDrawState(TextPaint ds) { }
        public override void UpdateMeasureState(TextPaint paint) { }
    }
    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion) { }
        public override void UpdateDrawState(TextPaint ds) { }
        public override void UpdateMeasureState(TextPaint ds) { }
    }
    public class AbsoluteSizeSpan : MetricAffectingSpan
    {
        public AbsoluteSizeSpan(int size) { }
        public AbsoluteSizeSpan(int size, bool dip) { }
        public override void UpdateDrawState(TextPaint ds) { }
        public override void UpdateMeasureState(TextPaint ds) { }
    }
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
        public override void UpdateDrawState(TextPaint ds) { }
    }
    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { }
        /// <summary>
        /// Null here; Android returns the URL given to the constructor.
        /// </summary>
        public virtual string URL => null;
        public override void OnClick(View widget) { }
    }
    public class UnderlineSpan : CharacterStyle
    {
        public UnderlineSpan() { }
        public override void UpdateDrawState(TextPaint ds) { }
    }
    public interface ILeadingMarginSpan : IJavaObject
    {
        void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, ICharSequence text, int start, int end, bool first, Layout layout);
        int GetLeadingMargin(bool first);
    }
    public interface ILineBackgroundSpan : IJavaObject
    {
        void DrawBackground(Canvas canvas, Paint paint, int left, int right, int top, int baseline, int bottom, ICharSequence text, int start, int end, int lineNumber);
    }
    public class BulletSpan : Java.Lang.Object, ILeadingMarginSpan
    {
        public BulletSpan() { }
        public BulletSpan(int gapWidth) { }
        public BulletSpan(int gapWidth, Color color) { }
        public BulletSpan(int gapWidth, Color color, int bulletRadius) { }
        public virtual int BulletRadius => 0;
        public virtual int GapWidth => 0;
        public virtual Color Color => default;
        public virtual void DrawLeadingMargin(Canvas canvas, Paint paint, int x, int dir, int top, int baseline, int bottom, ICharSequence text, int start, int end, bool first, Layout layout) { }
        public virtual int GetLeadingMargin(bool first) => 0;
    }
}

namespace Android.Text.Util
{
    [Flags] public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }
    public class Linkify : Java.Lang.Object
    {
        /// <summary>
        /// Always false and adds no links; Android returns true when it found some.
        /// </summary>
        public static bool AddLinks(ISpannable text, MatchOptions mask) => false;
        public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask) => false;
    }
}
