// Compile-only stand-in for Mono.Android (Android.Views, Android.Views.Animations, Android.Views.InputMethods):
// declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Lang;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Top = 48, Bottom = 80, Left = 3, Right = 5, Start = 8388611, End = 8388613,
        CenterVertical = 16, CenterHorizontal = 1, Center = 17, FillVertical = 112, FillHorizontal = 7, Fill = 119
    }
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = -2147483648 }
    [Flags] public enum SoftInput { StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }
    [Flags] public enum SystemUiFlags { Visible = 0, LightStatusBar = 8192, LayoutFullscreen = 1024, LayoutStable = 256 }
    public enum Keycode { Back = 4, Focus = 80, Enter = 66, Menu = 82, Camera = 27 }
    [Flags]
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Pointer2Down = 261, Pointer2Up = 262, Mask = 255 }
    public enum ImportantForAccessibility { Auto = 0, Yes = 1, No = 2 }

    public class KeyEvent : Java.Lang.Object { public virtual Keycode KeyCode => throw new NotSupportedException(); }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action => throw new NotSupportedException();
        public MotionEventActions ActionMasked => throw new NotSupportedException();
        public int PointerCount => throw new NotSupportedException();
        public float GetX() => throw new NotSupportedException();
        public float GetY() => throw new NotSupportedException();
        public float GetX(int pointerIndex) => throw new NotSupportedException();
        public float GetY(int pointerIndex) => throw new NotSupportedException();
        public float RawX => throw new NotSupportedException();
        public float RawY => throw new NotSupportedException();
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
        void Clear();
        int Size();
        IMenuItem GetItem(int index);
        void RemoveItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(string title);
        void SetGroupVisible(int group, bool visible);
        bool HasVisibleItems { get; }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetActionView(View view);
        IMenuItem SetActionView(int resId);
        IMenuItem SetTitle(int title);
        IMenuItem SetTitle(string title);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetIcon(int iconRes);
        View ActionView { get; }
        ICharSequence TitleFormatted { get; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }
        public virtual void Inflate(int menuRes, IMenu menu) { }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        /// <summary>
        /// Both factory methods throw here, unlike Android, which returns an inflater for the
        /// context.
        /// </summary>
        public static LayoutInflater From(Context context) => throw new NotSupportedException();
        public static LayoutInflater FromContext(Context context) => throw new NotSupportedException();
        public virtual Context Context => throw new NotSupportedException();
        public virtual View Inflate(int resource, ViewGroup root) => throw new NotSupportedException();
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => throw new NotSupportedException();
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public virtual void GetMetrics(DisplayMetrics outMetrics) { }
        public virtual void GetRealMetrics(DisplayMetrics outMetrics) { }
        public virtual void GetSize(Point outSize) { }
    }

    public abstract class Window : Java.Lang.Object
    {
        public virtual View DecorView => throw new NotSupportedException();
        public virtual void AddFlags(WindowManagerFlags flags) { }
        public virtual void ClearFlags(WindowManagerFlags flags) { }
        public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
        public virtual void SetLayout(int width, int height) { }
        public virtual void SetSoftInputMode(SoftInput mode) { }
        public virtual void SetStatusBarColor(Color color) { }
        public virtual void SetBackgroundDrawable(Drawable drawable) { }
        public virtual void SetBackgroundDrawableResource(int resId) { }
        public virtual WindowManagerLayoutParams Attributes { get; set; }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(0, 0) { }
        public GravityFlags Gravity;
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { }
        public View(Context context, IAttributeSet attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected static int[] EmptyStateSet => Array.Empty<int>();
        protected static int[] EnabledStateSet => new[] { Android.Resource.Attribute.StateEnabled };
        protected static int[] PressedStateSet => new[] { Android.Resource.Attribute.StatePressed };

        /// <summary>
        /// Throws here, unlike Android, which returns the context the view was created with.
        /// </summary>
        public Context Context => throw new NotSupportedException();
        public virtual Resources Resources => throw new NotSupportedException();
        public virtual int Id { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; }
        public virtual bool Clickable { get; set; }
        public virtual bool LongClickable { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public virtual bool Activated { get; set; }
        /// <summary>
        /// HasFocus, IsFocused, IsShown, IsAttachedToWindow and IsLaidOut are always false here,
        /// whatever state the view is in, unlike Android, which reports the view's real state.
        /// </summary>
        public virtual bool HasFocus => false;
        public virtual bool IsFocused => false;
        public virtual bool IsShown => false;
        public virtual bool IsAttachedToWindow => false;
        public virtual bool IsLaidOut => false;
        public virtual float Alpha { get; set; }
        public virtual float Elevation { get; set; }
        public virtual float TranslationX { get; set; }
        public virtual float TranslationY { get; set; }
        public virtual float ScaleX { get; set; }
        public virtual float ScaleY { get; set; }
        public virtual float Rotation { get; set; }
        public virtual float GetX() => 0;
        public virtual float GetY() => 0;
        public virtual void SetX(float x) { }
        public virtual void SetY(float y) { }
        public virtual Drawable Background { get; set; }
        public virtual ICharSequence ContentDescriptionFormatted { get; set; }
        public string ContentDescription { get; set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent => throw new NotSupportedException();
        public virtual View RootView => throw new NotSupportedException();
        public virtual LayoutDirection LayoutDirection { get; set; }
        public virtual ImportantForAccessibility ImportantForAccessibility { get; set; }
        public virtual int Left => 0;
        public virtual int Top => 0;
        public virtual int Right => 0;
        public virtual int Bottom => 0;
        /// <summary>
        /// Width, Height and the measured sizes are always 0 here, even after Measure or Layout,
        /// unlike Android, which reports the laid-out and measured pixel sizes.
        /// </summary>
        public int Width => 0;
        public int Height => 0;
        public int MeasuredWidth => 0;
        public int MeasuredHeight => 0;
        public virtual int PaddingLeft => 0;
        public virtual int PaddingTop => 0;
        public virtual int PaddingRight => 0;
        public virtual int PaddingBottom => 0;
        public virtual int PaddingStart => 0;
        public virtual int PaddingEnd => 0;
        public virtual int ScrollX { get; set; }
        public virtual int ScrollY { get; set; }
        public virtual int MinimumHeight { get; set; }
        public virtual int MinimumWidth { get; set; }
        public virtual Handler Handler => throw new NotSupportedException();
        public virtual IBinder WindowToken => throw new NotSupportedException();
        public virtual SystemUiFlags SystemUiVisibility { get; set; }
        public virtual Android.Views.Animations.Animation Animation { get; set; }
        public virtual ViewPropertyAnimator Animate() => throw new NotSupportedException();

        /// <summary>
        /// Throws here, unlike Android, which searches this view and its descendants and returns
        /// null when no view has the id.
        /// </summary>
        public View FindViewById(int id) => throw new NotSupportedException();
        public T FindViewById<T>(int id) where T : View => throw new NotSupportedException();
        public View FindViewWithTag(Java.Lang.Object tag) => throw new NotSupportedException();
        public virtual Java.Lang.Object GetTag(int key) => null;
        public virtual void SetTag(int key, Java.Lang.Object tag) { }
        public virtual void SetPadding(int left, int top, int right, int bottom) { }
        public virtual void SetPaddingRelative(int start, int top, int end, int bottom) { }
        public virtual void SetBackgroundResource(int resid) { }
        public virtual void SetBackgroundColor(Color color) { }
        public virtual void SetBackgroundDrawable(Drawable background) { }
        public virtual void SetOnClickListener(IOnClickListener l) { }
        public virtual void SetOnLongClickListener(IOnLongClickListener l) { }
        public virtual void SetOnTouchListener(IOnTouchListener l) { }
        public virtual void SetOnFocusChangeListener(IOnFocusChangeListener l) { }
        public virtual IOnFocusChangeListener OnFocusChangeListener { get; set; }
        public virtual void SetMinimumHeight(int minHeight) { }
        public virtual void SetLayerType(LayerType layerType, Paint paint) { }
        public virtual void Invalidate() { }
        public virtual void PostInvalidate() { }
        public virtual void RequestLayout() { }
        /// <summary>
        /// Always false here, unlike Android, which returns true when the view actually took focus.
        /// </summary>
        public bool RequestFocus() => false;
        public virtual void ClearFocus() { }
        public virtual bool PerformClick() => false;
        public virtual void ClearAnimation() { }
        public virtual void StartAnimation(Android.Views.Animations.Animation animation) { }
        /// <summary>
        /// Post and PostDelayed throw here, unlike Android, which queues the action on the UI
        /// thread and returns true when it was queued.
        /// </summary>
        public bool Post(Action action) => throw new NotSupportedException();
        public bool Post(IRunnable action) => throw new NotSupportedException();
        public bool PostDelayed(Action action, long delayMillis) => throw new NotSupportedException();
        public bool PostDelayed(IRunnable action, long delayMillis) => throw new NotSupportedException();
        public bool RemoveCallbacks(Action action) => false;
        public bool RemoveCallbacks(IRunnable action) => false;
        /// <summary>
        /// Does nothing and never calls OnMeasure, unlike Android, which calls OnMeasure to set the
        /// measured size.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
        public void Layout(int l, int t, int r, int b) { }
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { }
        public virtual void GetLocationInWindow(int[] outLocation) { }
        public virtual void GetLocationOnScreen(int[] outLocation) { }
        public virtual void GetWindowVisibleDisplayFrame(Rect outRect) { }
        public virtual bool GetGlobalVisibleRect(Rect r) => false;
        public virtual void GetHitRect(Rect outRect) { }
        public virtual void BringToFront() { }
        public virtual void JumpDrawablesToCurrentState() { }
        public virtual void Draw(Canvas canvas) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual void OnWindowFocusChanged(bool hasWindowFocus) { }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        protected virtual void OnFinishInflate() { }
        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect) { }
        protected virtual int[] OnCreateDrawableState(int extraSpace) => Array.Empty<int>();
        protected virtual void DrawableStateChanged() { }
        /// <summary>
        /// Always returns 0 here, unlike Android, which returns a new non-zero id on each call.
        /// </summary>
        public static int GenerateViewId() => 0;

        /// <summary>
        /// Adding or removing handlers on any of these events does nothing here, so handlers never
        /// run, unlike Android, which raises them on user input and attach changes.
        /// </summary>
        public event EventHandler Click { add { } remove { } }
        public event EventHandler<LongClickEventArgs> LongClick { add { } remove { } }
        public event EventHandler<TouchEventArgs> Touch { add { } remove { } }
        public event EventHandler<FocusChangeEventArgs> FocusChange { add { } remove { } }
        public event EventHandler<LayoutChangeEventArgs> LayoutChange { add { } remove { } }
        public event EventHandler<KeyEventArgs> KeyPress { add { } remove { } }
        public event EventHandler ViewAttachedToWindow { add { } remove { } }
        public event EventHandler ViewDetachedFromWindow { add { } remove { } }

        public interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
        public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener : IJavaObject { void OnFocusChange(View v, bool hasFocus); }
        public interface IOnLayoutChangeListener : IJavaObject { void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom); }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }
        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            { Left = left; Top = top; Right = right; Bottom = bottom; OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom; }
            public int Left { get; } public int Top { get; } public int Right { get; } public int Bottom { get; }
            public int OldLeft { get; } public int OldTop { get; } public int OldRight { get; } public int OldBottom { get; }
        }
        public static class MeasureSpec
        {
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        }
    }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }
    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        /// <summary>
        /// The chained calls record nothing and Start does nothing, so the view never changes and
        /// the end action never runs, unlike Android, which animates and then runs the end action.
        /// </summary>
        public ViewPropertyAnimator Alpha(float value) => this;
        public ViewPropertyAnimator TranslationY(float value) => this;
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator WithEndAction(IRunnable runnable) => this;
        public void Start() { }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// ChildCount stays 0, GetChildAt gives null and AddView discards the child here, unlike
        /// Android, where added children are counted and returned.
        /// </summary>
        public virtual int ChildCount => 0;
        public virtual View GetChildAt(int index) => null;
        public virtual int IndexOfChild(View child) => -1;
        public virtual void AddView(View child) { }
        public virtual void AddView(View child, int index) { }
        public virtual void AddView(View child, LayoutParams @params) { }
        public virtual void AddView(View child, int index, LayoutParams @params) { }
        public virtual void RemoveView(View view) { }
        public virtual void RemoveViewAt(int index) { }
        public virtual void RemoveAllViews() { }
        public virtual bool ClipChildren { get; set; }
        public virtual bool ClipToPadding { get; set; }
        public virtual DescendantFocusability DescendantFocusability { get; set; }
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
        IViewParent IViewParent.Parent => null;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            /// <summary>
            /// Copies nothing, so Width and Height stay 0, unlike Android, which copies them from
            /// source.
            /// </summary>
            public LayoutParams(LayoutParams source) { }
            public LayoutParams(Context c, IAttributeSet attrs) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// Neither copy constructor copies the margins or sizes here, unlike Android, which
            /// copies them from source.
            /// </summary>
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public MarginLayoutParams(MarginLayoutParams source) : base(source) { }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public virtual int MarginStart { get; set; }
            public virtual int MarginEnd { get; set; }
            /// <summary>
            /// Ignores its arguments, so every margin stays 0, unlike Android, which sets the four
            /// margins.
            /// </summary>
            public virtual void SetMargins(int left, int top, int right, int bottom) { }
        }
    }

    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        protected Animation() { }
        public Animation(Context context, IAttributeSet attrs) { }
        public virtual long Duration { get; set; }
        public virtual bool FillAfter { get; set; }
        public virtual IInterpolator Interpolator { get; set; }
        public virtual void SetAnimationListener(IAnimationListener listener) { }
        public virtual bool WillChangeBounds() => false;
        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
        public virtual void Start() { }
        public virtual void Cancel() { }
        /// <summary>
        /// Handlers added to these events never run here, unlike Android, which raises them when
        /// the animation starts and ends.
        /// </summary>
        public event EventHandler<AnimationEndEventArgs> AnimationEnd { add { } remove { } }
        public event EventHandler<AnimationStartEventArgs> AnimationStart { add { } remove { } }
        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation animation) { Animation = animation; } public Animation Animation { get; } }
        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation animation) { Animation = animation; } public Animation Animation { get; } }
    }
    public interface IInterpolator : IJavaObject { float GetInterpolation(float input); }
    public class Transformation : Java.Lang.Object { public virtual float Alpha { get; set; } }
    /// <summary>
    /// Throws here, unlike Android, which loads the animation from the resource id.
    /// </summary>
    public class AnimationUtils : Java.Lang.Object { public static Animation LoadAnimation(Context context, int id) => throw new NotSupportedException(); }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always false and hides nothing, unlike Android, which returns true when the keyboard was
        /// hidden.
        /// </summary>
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
        public bool ShowSoftInput(View view, ShowFlags flags) => false;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
    [Flags] public enum ImeAction { None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
}
