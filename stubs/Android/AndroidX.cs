// Compile-only stand-in for AndroidX (Xamarin.AndroidX.*: AppCompat, Core, Fragment, RecyclerView, ConstraintLayout,
// CoordinatorLayout, CardView, DrawerLayout, SwipeRefreshLayout, ViewPager): declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace AndroidX.Core.App
{
    public class ComponentActivity : Activity
    {
        public ComponentActivity() { }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        /// <summary>
        /// Does nothing in this stub, so no dialog appears and no result reaches
        /// OnRequestPermissionsResult. In AndroidX the call asks the system to show the permission
        /// request and the outcome comes back later through that callback.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) { }
        /// <summary>
        /// Always false in this stub. In AndroidX it can return true after the user has turned the
        /// permission down once.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
        public static void FinishAffinity(Activity activity) { }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Throws in this stub. In AndroidX it returns Granted or Denied for the permission.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => throw new NotSupportedException();
        public static int GetColor(Context context, int id) => throw new NotSupportedException();
        public static Drawable GetDrawable(Context context, int id) => throw new NotSupportedException();
        public static Android.Content.Res.ColorStateList GetColorStateList(Context context, int id) => throw new NotSupportedException();
    }

    public class FileProvider : ContentProvider
    {
        /// <summary>
        /// Throws in this stub. In AndroidX it returns a content URI for the file, and throws
        /// IllegalArgumentException when the file lies outside the provider's configured paths.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => throw new NotSupportedException();
    }

    /// <summary>Base of FileProvider (android.content.ContentProvider).</summary>
    public abstract class ContentProvider : Java.Lang.Object { }
}

namespace AndroidX.Core.View
{
    public class ViewCompat : Java.Lang.Object
    {
        public const int ScrollAxisNone = 0;
        public const int ScrollAxisHorizontal = 1;
        public const int ScrollAxisVertical = 2;
        public static void SetNestedScrollingEnabled(Android.Views.View view, bool enabled) { }
        public static void SetElevation(Android.Views.View view, float elevation) { }
    }
}

namespace AndroidX.Core.Widget
{
    public class TextViewCompat : Java.Lang.Object
    {
        public static void SetTextAppearance(TextView textView, int resId) { }
    }
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected NestedScrollView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Core.App.ComponentActivity
    {
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Throws here, so any code path that reaches it cannot run against this stub. In AndroidX
        /// it returns the activity's fragment manager.
        /// </summary>
        public virtual FragmentManager SupportFragmentManager => throw new NotSupportedException();
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;
        public abstract int BackStackEntryCount { get; }
        public abstract IList<Fragment> Fragments { get; }
        public abstract IBackStackEntry GetBackStackEntryAt(int index);
        public abstract Fragment FindFragmentByTag(string tag);
        public abstract Fragment FindFragmentById(int id);
        public abstract FragmentTransaction BeginTransaction();
        public abstract void PopBackStack();
        public abstract void PopBackStack(string name, int flags);
        public abstract bool PopBackStackImmediate();
        public abstract bool PopBackStackImmediate(string name, int flags);
        public abstract bool ExecutePendingTransactions();
        public interface IBackStackEntry : IJavaObject
        {
            int Id { get; }
            string Name { get; }
        }
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Remove(Fragment fragment);
        public abstract FragmentTransaction AddToBackStack(string name);
        public abstract int Commit();
        public abstract int CommitAllowingStateLoss();
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public FragmentActivity Activity => throw new NotSupportedException();
        public Context Context => throw new NotSupportedException();
        public FragmentManager FragmentManager => throw new NotSupportedException();
        public FragmentManager ParentFragmentManager => throw new NotSupportedException();
        public FragmentManager ChildFragmentManager => throw new NotSupportedException();
        public Fragment ParentFragment => throw new NotSupportedException();
        public Android.Content.Res.Resources Resources => throw new NotSupportedException();
        public LayoutInflater LayoutInflater => throw new NotSupportedException();
        public virtual Android.Views.View View => throw new NotSupportedException();
        public virtual Bundle Arguments { get; set; }
        public virtual bool HasOptionsMenu { get; set; }
        public virtual bool RetainInstance { get; set; }
        /// <summary>
        /// This property and the four below always read false in this stub. In AndroidX they follow
        /// the fragment's lifecycle and attachment state.
        /// </summary>
        public bool IsAdded => false;
        public bool IsDetached => false;
        public bool IsRemoving => false;
        public bool IsVisible => false;
        public bool IsResumed => false;
        /// <summary>
        /// Always null in this stub. In AndroidX it returns the tag passed to Add or Replace.
        /// </summary>
        public string Tag => null;
        public string GetString(int resId) => throw new NotSupportedException();
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => throw new NotSupportedException();
        public virtual void SetHasOptionsMenu(bool hasMenu) { }
        public void RequestPermissions(string[] permissions, int requestCode) { }
        public virtual void StartActivity(Intent intent) { }
        public virtual void StartActivityForResult(Intent intent, int requestCode) { }
        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
    }

    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Dialog Dialog => throw new NotSupportedException();
        public virtual bool Cancelable { get; set; }
        public virtual bool ShowsDialog { get; set; }
        public virtual int Theme => 0;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => throw new NotSupportedException();
        /// <summary>
        /// Does nothing in this stub. In AndroidX it commits a transaction that adds the dialog
        /// fragment under the given tag.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag) { }
        public virtual int Show(FragmentTransaction transaction, string tag) => 0;
        public virtual void Dismiss() { }
        public virtual void DismissAllowingStateLoss() { }
        /// <summary>
        /// Ignores both arguments in this stub, so Theme keeps reading 0. In AndroidX the style and
        /// theme are stored and used when the dialog is created.
        /// </summary>
        public virtual void SetStyle(int style, int theme) { }
        public virtual void OnCancel(IDialogInterface dialog) { }
        public virtual void OnDismiss(IDialogInterface dialog) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void SetDisplayShowHomeEnabled(bool showHome);
        public abstract void SetDisplayShowTitleEnabled(bool showTitle);
        public virtual void SetHomeAsUpIndicator(Drawable indicator) { }
        public virtual void SetHomeAsUpIndicator(int resId) { }
        public virtual void SetHomeButtonEnabled(bool enabled) { }
        public abstract string Title { get; set; }
        public abstract void Hide();
        public abstract void Show();
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual ActionBar SupportActionBar => throw new NotSupportedException();
        public virtual void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) { }
        public virtual bool OnSupportNavigateUp() => false;
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment() { }
        protected AppCompatDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    public class AlertDialog : AppCompatDialog
    {
        protected AlertDialog(Context context) : base(context) { }
        public virtual Button GetButton(int whichButton) => throw new NotSupportedException();
        public virtual void SetMessage(string message) { }
        public virtual void SetTitle(string title) { }
        public virtual void SetView(Android.Views.View view) { }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }
            public Builder(Context context, int themeResId) { }
            public virtual Context Context => throw new NotSupportedException();
            /// <summary>
            /// This setter and every other Builder setter return the builder without storing
            /// anything. Create and Show throw, so no dialog is ever built here.
            /// </summary>
            public virtual Builder SetTitle(string title) => this;
            public virtual Builder SetTitle(int titleId) => this;
            public virtual Builder SetMessage(string message) => this;
            public virtual Builder SetMessage(int messageId) => this;
            public virtual Builder SetMessage(ICharSequence message) => this;
            public virtual Builder SetView(Android.Views.View view) => this;
            public virtual Builder SetView(int layoutResId) => this;
            public virtual Builder SetCancelable(bool cancelable) => this;
            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => this;
            public virtual Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => this;
            public virtual AlertDialog Create() => throw new NotSupportedException();
            public virtual AlertDialog Show() => throw new NotSupportedException();
        }
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public sealed class AppCompatResources : Java.Lang.Object
    {
        public static Drawable GetDrawable(Context context, int resId) => throw new NotSupportedException();
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual string Title { get; set; }
        public virtual IMenu Menu => throw new NotSupportedException();
        public virtual Drawable NavigationIcon { get; set; }
        public virtual void SetNavigationOnClickListener(Android.Views.View.IOnClickListener listener) { }
        public virtual void SetNavigationIcon(int resId) { }
        public virtual void InflateMenu(int resId) { }
        /// <summary>
        /// Add and remove discard the handler, so a handler attached here never runs. AndroidX
        /// raises the event when the navigation button is clicked.
        /// </summary>
        public event EventHandler<NavigationClickEventArgs> NavigationClick { add { } remove { } }
        public class NavigationClickEventArgs : EventArgs { }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatRatingBar : RatingBar
    {
        public AppCompatRatingBar(Context context) : base(context) { }
        public AppCompatRatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatRatingBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatRatingBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class PopupMenu : Java.Lang.Object
    {
        public PopupMenu(Context context, Android.Views.View anchor) { }
        public virtual IMenu Menu => throw new NotSupportedException();
        public virtual MenuInflater MenuInflater => throw new NotSupportedException();
        public virtual void Show() { }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual float CardElevation { get; set; }
        public virtual float Radius { get; set; }
        public virtual void SetCardBackgroundColor(Color color) { }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }
    }

    public class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0;
        public const int Left = 1;
        public const int Right = 2;
        public const int Top = 3;
        public const int Bottom = 4;
        public const int Baseline = 5;
        public const int Start = 6;
        public const int End = 7;
        public const int MatchConstraint = 0;
        public const int WrapContent = -2;
        public ConstraintSet() { }
        public virtual void Clone(ConstraintLayout constraintLayout) { }
        public virtual void Clone(ConstraintSet set) { }
        public virtual void Clone(Context context, int constraintLayoutId) { }
        public virtual void ApplyTo(ConstraintLayout constraintLayout) { }
        public virtual void Clear(int viewId) { }
        public virtual void Clear(int viewId, int anchor) { }
        public virtual void Connect(int startID, int startSide, int endID, int endSide) { }
        public virtual void Connect(int startID, int startSide, int endID, int endSide, int margin) { }
        public virtual void SetVisibility(int viewId, int visibility) { }
        public virtual void ConstrainWidth(int viewId, int width) { }
        public virtual void ConstrainHeight(int viewId, int height) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams p) : base(p) { }
            public virtual Behavior Behavior { get; set; }
            public int Gravity { get; set; }
            public int AnchorGravity { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, IAttributeSet attrs) { }
            protected Behavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, Android.Views.View dependency) => false;
            public virtual bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, Android.Views.View dependency) => false;
            public virtual void OnDependentViewRemoved(CoordinatorLayout parent, Java.Lang.Object child, Android.Views.View dependency) { }
            public virtual bool OnLayoutChild(CoordinatorLayout parent, Java.Lang.Object child, int layoutDirection) => false;
            public virtual bool OnStartNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, Android.Views.View directTargetChild, Android.Views.View target, int axes, int type) => false;
            public virtual void OnNestedPreScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, Android.Views.View target, int dx, int dy, int[] consumed, int type) { }
            public virtual void OnNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, Android.Views.View target, int dxConsumed, int dyConsumed, int dxUnconsumed, int dyUnconsumed, int type, int[] consumed) { }
            public virtual void OnStopNestedScroll(CoordinatorLayout coordinatorLayout, Java.Lang.Object child, Android.Views.View target, int type) { }
        }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DrawerLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void AddDrawerListener(IDrawerListener listener) { }
        public virtual void RemoveDrawerListener(IDrawerListener listener) { }
        public virtual void CloseDrawers() { }
        public virtual void CloseDrawer(int gravity) { }
        public virtual void CloseDrawer(Android.Views.View drawerView) { }
        public virtual void OpenDrawer(int gravity) { }
        public virtual void OpenDrawer(Android.Views.View drawerView) { }
        /// <summary>
        /// Both overloads always return false in this stub. In AndroidX they report whether the
        /// drawer is open.
        /// </summary>
        public virtual bool IsDrawerOpen(int drawerGravity) => false;
        public virtual bool IsDrawerOpen(Android.Views.View drawer) => false;
        public virtual void SetDrawerLockMode(int lockMode) { }
        public virtual void SetDrawerLockMode(int lockMode, int edgeGravity) { }
        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// A plain stored flag in this stub. In AndroidX, setting it also shows or hides the
        /// refresh indicator.
        /// </summary>
        public virtual bool Refreshing { get; set; }
        public virtual bool CanChildScrollUp() => false;
        public new virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
        public new void SetMeasuredDimension(int measuredWidth, int measuredHeight) { }
        public virtual void SetColorSchemeResources(params int[] colorResIds) { }
        /// <summary>
        /// Handlers are discarded in this stub, so a pull gesture can never raise it.
        /// </summary>
        public event EventHandler Refresh { add { } remove { } }
        public interface IOnRefreshListener : IJavaObject { void OnRefresh(); }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Returns null even after SetAdapter, because SetAdapter keeps nothing. GetLayoutManager
        /// behaves the same way. In AndroidX both return the object that was last set.
        /// </summary>
        public virtual Adapter GetAdapter() => null;
        public virtual void SetAdapter(Adapter adapter) { }
        public virtual LayoutManager GetLayoutManager() => null;
        public virtual void SetLayoutManager(LayoutManager layout) { }
        public virtual bool HasFixedSize { get; set; }
        public virtual bool NestedScrollingEnabled { get; set; }
        public virtual void AddItemDecoration(ItemDecoration decor) { }
        public virtual void RemoveItemDecoration(ItemDecoration decor) { }
        public virtual void AddOnScrollListener(OnScrollListener listener) { }
        public virtual void RemoveOnScrollListener(OnScrollListener listener) { }
        public virtual void ClearOnScrollListeners() { }
        public virtual void ScrollToPosition(int position) { }
        public virtual void SmoothScrollToPosition(int position) { }
        public virtual ViewHolder FindViewHolderForLayoutPosition(int position) => null;
        public virtual ViewHolder FindViewHolderForAdapterPosition(int position) => null;
        public virtual ViewHolder GetChildViewHolder(Android.Views.View child) => null;
        /// <summary>
        /// Always NoPosition in this stub. In AndroidX it returns the child's position in the
        /// adapter, or NoPosition only when the child has none.
        /// </summary>
        public virtual int GetChildAdapterPosition(Android.Views.View child) => NoPosition;
        public virtual int GetChildLayoutPosition(Android.Views.View child) => NoPosition;
        public virtual int ComputeVerticalScrollExtent() => 0;
        public virtual int ComputeVerticalScrollOffset() => 0;
        public virtual int ComputeVerticalScrollRange() => 0;
        public virtual ItemAnimator GetItemAnimator() => null;
        public virtual void SetItemAnimator(ItemAnimator animator) { }
        public event EventHandler<RecyclerEventArgs> ViewRecycled { add { } remove { } }
        public event EventHandler<ScrollEventArgs> Scroll { add { } remove { } }

        public class RecyclerEventArgs : EventArgs
        {
            public RecyclerEventArgs(ViewHolder holder) { Holder = holder; }
            public ViewHolder Holder { get; }
        }
        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(int dx, int dy) { Dx = dx; Dy = dy; }
            public int Dx { get; }
            public int Dy { get; }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public abstract int ItemCount { get; }
            public virtual bool HasStableIds { get; set; }
            public virtual long GetItemId(int position) => NoPosition;
            public virtual int GetItemViewType(int position) => 0;
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) { }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
            /// <summary>
            /// This method and every other Notify method below do nothing in this stub. In AndroidX
            /// they tell the attached RecyclerView to rebind or animate the changed items.
            /// </summary>
            public void NotifyDataSetChanged() { }
            public void NotifyItemChanged(int position) { }
            public void NotifyItemInserted(int position) { }
            public void NotifyItemRemoved(int position) { }
            public void NotifyItemRangeChanged(int positionStart, int itemCount) { }
            public void NotifyItemRangeInserted(int positionStart, int itemCount) { }
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) { }
            public void NotifyItemMoved(int fromPosition, int toPosition) { }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// Accepts a null itemView. In AndroidX the ViewHolder constructor throws
            /// IllegalArgumentException for null.
            /// </summary>
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public Android.Views.View ItemView { get; set; }
            /// <summary>
            /// ItemViewType is fixed at 0, and the positions and ItemId below are fixed at -1. In
            /// AndroidX they reflect the holder's current binding.
            /// </summary>
            public int ItemViewType => 0;
            public int AdapterPosition => NoPosition;
            public int BindingAdapterPosition => NoPosition;
            public int LayoutPosition => NoPosition;
            public long ItemId => NoPosition;
            /// <summary>
            /// Auto-property that starts false in this stub. In AndroidX a holder is recyclable by
            /// default.
            /// </summary>
            public bool IsRecyclable { get; set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual Android.Views.View FindViewByPosition(int position) => null;
            public virtual int ChildCount => 0;
            public virtual int ItemCount => 0;
            public virtual Android.Views.View GetChildAt(int index) => null;
            public virtual void ScrollToPosition(int position) { }
            public virtual bool CanScrollVertically() => false;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration() { }
            protected ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
            public virtual void GetItemOffsets(Rect outRect, Android.Views.View view, RecyclerView parent, State state) { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            protected OnScrollListener() { }
            protected OnScrollListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object { }

        public class State : Java.Lang.Object { public int ItemCount => 0; }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(ViewGroup.MarginLayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        /// <summary>
        /// Orientation starts at 0 here, which equals Horizontal. In AndroidX this constructor
        /// gives a vertical layout.
        /// </summary>
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// Ignores orientation and reverseLayout, so Orientation and ReverseLayout keep their
        /// defaults of 0 and false.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual int Orientation { get; set; }
        public virtual bool StackFromEnd { get; set; }
        public virtual bool ReverseLayout { get; set; }
        /// <summary>
        /// This method and the three below always return NoPosition in this stub. In AndroidX they
        /// return adapter positions of the visible items.
        /// </summary>
        public virtual int FindFirstVisibleItemPosition() => RecyclerView.NoPosition;
        public virtual int FindFirstCompletelyVisibleItemPosition() => RecyclerView.NoPosition;
        public virtual int FindLastVisibleItemPosition() => RecyclerView.NoPosition;
        public virtual int FindLastCompletelyVisibleItemPosition() => RecyclerView.NoPosition;
        public virtual void ScrollToPositionWithOffset(int position, int offset) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// Both constructors ignore spanCount, so SpanCount reads 0. In AndroidX the span count is
        /// stored, and a value below 1 is rejected.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { }
        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual int SpanCount { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        /// <summary>
        /// Ignores the orientation, and Drawable starts null. In AndroidX the divider drawable is
        /// taken from the context's theme.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation) { }
        public virtual Drawable Drawable { get; set; }
        public virtual void SetDrawable(Drawable drawable) { }
    }
}
