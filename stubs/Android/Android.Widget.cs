// Compile-only stand-in for Mono.Android (Android.Widget): declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum InputMethod { FromFocusable = 0, Needed = 1, NotNeeded = 2 }

    public class Toast : Java.Lang.Object
    {
        public Toast(Context context) { }
        /// <summary>
        /// Each MakeText overload throws NotSupportedException in this stub, unlike Android, which
        /// returns a new Toast that can be shown; Show and Cancel below do nothing.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => throw new NotSupportedException();
        public static Toast MakeText(Context context, ICharSequence text, ToastLength duration) => throw new NotSupportedException();
        public static Toast MakeText(Context context, int resId, ToastLength duration) => throw new NotSupportedException();
        public virtual ToastLength Duration { get; set; }
        public virtual View View { get; set; }
        public virtual void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public virtual void SetText(string s) { }
        public virtual void Show() { }
        public virtual void Cancel() { }
    }

    public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Drawable is always null here, and SetImageDrawable, SetImageBitmap and the other image
        /// setters keep nothing; on Android, Drawable returns the image last set.
        /// </summary>
        public virtual Drawable Drawable => null;
        public virtual Matrix ImageMatrix { get; set; }
        public virtual bool AdjustViewBounds { get; set; }
        public virtual int MaxHeight { get; set; }
        public virtual int MaxWidth { get; set; }
        /// <summary>
        /// GetScaleType always gives FitCenter and SetScaleType ignores its argument; Android also
        /// starts at FitCenter but then returns whatever scale type was last set.
        /// </summary>
        public virtual ScaleType GetScaleType() => ScaleType.FitCenter;
        public virtual void SetScaleType(ScaleType scaleType) { }
        public virtual void SetImageDrawable(Drawable drawable) { }
        public virtual void SetImageResource(int resId) { }
        public virtual void SetImageBitmap(Bitmap bm) { }
        public virtual void SetImageURI(Android.Net.Uri uri) { }
        public virtual void SetColorFilter(Color color) { }
        public virtual void SetColorFilter(ColorFilter cf) { }
        public virtual void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public virtual void ClearColorFilter() { }
        public virtual void SetMaxHeight(int maxHeight) { }
        public virtual void SetMaxWidth(int maxWidth) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string Text { get; set; }
        public virtual ICharSequence TextFormatted { get; set; }
        public string Hint { get; set; }
        public virtual ICharSequence HintFormatted { get; set; }
        /// <summary>
        /// EditableText, Layout, LineCount and LineHeight give a fixed null or zero here, whereas
        /// on Android they reflect the current text and its laid-out lines.
        /// </summary>
        public virtual IEditable EditableText => null;
        public virtual GravityFlags Gravity { get; set; }
        public virtual Layout Layout => null;
        public virtual int LineCount => 0;
        public virtual int LineHeight => 0;
        public virtual float LineSpacingExtra => 0;
        public virtual int MaxLines { get; set; }
        public virtual float TextSize { get; set; }
        public virtual Typeface Typeface { get; set; }
        public virtual ColorStateList TextColors => null;
        public virtual int CurrentTextColor => 0;
        public virtual IKeyListener KeyListener { get; set; }
        public virtual IMovementMethod MovementMethod { get; set; }
        public virtual ITransformationMethod TransformationMethod { get; set; }
        public virtual InputTypes InputType { get; set; }
        public virtual TextUtils.TruncateAt Ellipsize { get; set; }
        public virtual bool LinksClickable { get; set; }
        public virtual Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
        public virtual int CompoundDrawablePadding { get; set; }
        public virtual int CompoundPaddingBottom => 0;
        public virtual int CompoundPaddingLeft => 0;
        public virtual int CompoundPaddingRight => 0;
        public virtual int CompoundPaddingTop => 0;
        public virtual int SelectionStart => 0;
        public virtual int SelectionEnd => 0;
        /// <summary>
        /// Both getters return an empty array in this stub, while Android returns an array of four
        /// entries (left, top, right, bottom, or start, top, end, bottom), any of which may be
        /// null.
        /// </summary>
        public virtual Drawable[] GetCompoundDrawables() => Array.Empty<Drawable>();
        public virtual Drawable[] GetCompoundDrawablesRelative() => Array.Empty<Drawable>();
        /// <summary>
        /// These SetText overloads and Append ignore their arguments and leave Text unchanged,
        /// unlike Android; only assigning the Text property stores a value in this stub.
        /// </summary>
        public virtual void SetText(string text, BufferType type) { }
        public virtual void SetText(ICharSequence text, BufferType type) { }
        public void SetText(int resid) { }
        public virtual void SetTextColor(Color color) { }
        public virtual void SetTextColor(ColorStateList colors) { }
        public virtual void SetHintTextColor(Color color) { }
        public virtual void SetTextSize(ComplexUnitType unit, float size) { }
        public virtual void SetTypeface(Typeface tf) { }
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public virtual void SetTextAppearance(int resId) { }
        public virtual void SetTextAppearance(Context context, int resId) { }
        public virtual void SetLineSpacing(float add, float mult) { }
        public virtual void SetMaxLines(int maxLines) { }
        public virtual void SetMinLines(int minLines) { }
        public virtual void SetLines(int lines) { }
        public virtual void SetSingleLine(bool singleLine) { }
        public virtual void SetMaxHeight(int maxPixels) { }
        public virtual void SetMaxWidth(int maxPixels) { }
        public virtual void SetFilters(IInputFilter[] filters) { }
        /// <summary>
        /// GetFilters always returns an empty array because SetFilters keeps nothing; Android
        /// returns the filters last set.
        /// </summary>
        public virtual IInputFilter[] GetFilters() => Array.Empty<IInputFilter>();
        public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public virtual void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public virtual void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) { }
        public virtual void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) { }
        public virtual void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public virtual void AddTextChangedListener(ITextWatcher watcher) { }
        public virtual void RemoveTextChangedListener(ITextWatcher watcher) { }
        public virtual void SetHorizontallyScrolling(bool whether) { }
        public virtual void Append(string text) { }
        /// <summary>
        /// Handlers added to these events are dropped, so they are never raised in this stub,
        /// unlike Android, which raises them as the text changes or an editor action arrives.
        /// </summary>
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged { add { } remove { } }
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged { add { } remove { } }
        public event EventHandler<TextChangedEventArgs> TextChanged { add { } remove { } }
        public event EventHandler<EditorActionEventArgs> EditorAction { add { } remove { } }
        public sealed class BufferType : Java.Lang.Object
        {
            public static BufferType Normal => new BufferType();
            public static BufferType Spannable => new BufferType();
            public static BufferType Editable => new BufferType();
        }
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void SetSelection(int index) { }
        public virtual void SetSelection(int start, int stop) { }
        public virtual void SelectAll() { }
        protected virtual void OnSelectionChanged(int selStart, int selEnd) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public interface ICheckable : IJavaObject { bool Checked { get; set; } void Toggle(); }

    public abstract class CompoundButton : Button, ICheckable
    {
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool Checked { get; set; }
        /// <summary>
        /// Toggle does nothing here, so Checked keeps its value, unlike Android, which flips the
        /// checked state; CheckedChange below also drops its handlers.
        /// </summary>
        public virtual void Toggle() { }
        public virtual Drawable ButtonDrawable => null;
        public virtual void SetButtonDrawable(Drawable d) { }
        public virtual void SetButtonDrawable(int resId) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange { add { } remove { } }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected RadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual Orientation Orientation { get; set; }
        public virtual GravityFlags Gravity { get; set; }
        public virtual void SetGravity(GravityFlags gravity) { }
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public GravityFlags Gravity { get; set; }
            public float Weight { get; set; }
        }
    }

    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18, AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void SetGravity(GravityFlags gravity) { }
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(ViewGroup.MarginLayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public virtual void AddRule(LayoutRules verb) { }
            public virtual void AddRule(LayoutRules verb, int subject) { }
            public virtual void RemoveRule(LayoutRules verb) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void ScrollTo(int x, int y) { }
        public virtual void SmoothScrollTo(int x, int y) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual int Max { get; set; }
        public virtual int Progress { get; set; }
        public virtual bool Indeterminate { get; set; }
        public virtual void SetProgress(int progress, bool animate) { }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsSeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected SeekBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged { add { } remove { } }
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch { add { } remove { } }
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch { add { } remove { } }
        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
        public class StartTrackingTouchEventArgs : EventArgs { public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; } public SeekBar SeekBar { get; } }
        public class StopTrackingTouchEventArgs : EventArgs { public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; } public SeekBar SeekBar { get; } }
    }

    public class RatingBar : AbsSeekBar
    {
        public RatingBar(Context context) : base(context) { }
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RatingBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// defStyleRes is dropped and the three-argument base constructor is called, whereas
        /// Android passes the style resource on to the superclass.
        /// </summary>
        public RatingBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { }
        protected RatingBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual float Rating { get; set; }
        public virtual int NumStars { get; set; }
        public virtual float StepSize { get; set; }
        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange { add { } remove { } }
    }

    public class RatingBarChangeEventArgs : EventArgs
    {
        public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser) { RatingBar = ratingBar; Rating = rating; FromUser = fromUser; }
        public RatingBar RatingBar { get; }
        public float Rating { get; }
        public bool FromUser { get; }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TimePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual int Hour { get; set; }
        public virtual int Minute { get; set; }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }
    public interface IListAdapter : IAdapter { }
    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// GetDropDownView returns null here, while Android's BaseAdapter returns GetView for the
        /// same position; NotifyDataSetChanged below also does nothing, unlike Android, which tells
        /// registered observers.
        /// </summary>
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => null;
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual bool HasStableIds => false;
        public virtual void NotifyDataSetChanged() { }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// SelectedItemPosition is fixed at -1 and SelectedItem at null, and SetSelection ignores
        /// its argument; Android reports the current selection and gives -1 only when nothing is
        /// selected.
        /// </summary>
        public virtual int SelectedItemPosition => -1;
        public virtual Java.Lang.Object SelectedItem => null;
        public virtual void SetSelection(int position) { }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected { add { } remove { } }
        public event EventHandler<NothingSelectedEventArgs> NothingSelected { add { } remove { } }
        public event EventHandler<ItemClickEventArgs> ItemClick { add { } remove { } }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public class NothingSelectedEventArgs : EventArgs { public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; } public AdapterView Parent { get; } }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual T Adapter { get; set; }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void SetSelection(int position, bool animate) { }
    }

    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, View anchor) { }
        public PopupMenu(Context context, View anchor, GravityFlags gravity) { }
        /// <summary>
        /// Menu and MenuInflater throw NotSupportedException in this stub, unlike Android, which
        /// returns the popup's menu and an inflater for it.
        /// </summary>
        public virtual IMenu Menu => throw new NotSupportedException();
        public virtual MenuInflater MenuInflater => throw new NotSupportedException();
        public virtual void Inflate(int menuRes) { }
        public virtual void Show() { }
        public virtual void Dismiss() { }
        public virtual void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) { }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick { add { } remove { } }
        public interface IOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }
        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }

    public class PopupWindow : Java.Lang.Object
    {
        public const int InputMethodNeeded = 1;
        public const int InputMethodNotNeeded = 2;
        public PopupWindow() { }
        public PopupWindow(Context context) { }
        public PopupWindow(View contentView, int width, int height) { }
        public PopupWindow(View contentView, int width, int height, bool focusable) { }
        public virtual View ContentView { get; set; }
        public virtual float Elevation { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual bool OutsideTouchable { get; set; }
        public virtual InputMethod InputMethodMode { get; set; }
        /// <summary>
        /// IsShowing is always false because ShowAtLocation and ShowAsDropDown do nothing, unlike
        /// Android, where it becomes true once the window is shown and false again after Dismiss.
        /// </summary>
        public virtual bool IsShowing => false;
        public virtual int Width { get; set; }
        public virtual int Height { get; set; }
        public virtual void SetBackgroundDrawable(Drawable background) { }
        public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) { }
        public virtual void ShowAsDropDown(View anchor) { }
        public virtual void ShowAsDropDown(View anchor, int xoff, int yoff) { }
        public virtual void Update() { }
        public virtual void Update(int x, int y, int width, int height) { }
        public virtual void Dismiss() { }
        public event EventHandler DismissEvent { add { } remove { } }
    }
}
