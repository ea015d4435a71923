// Compile-only stand-in for MvvmCross.Platforms.Android (Core, Presenters, Views, Fragments, Binding) and
// MvvmCross.DroidX (RecyclerView, SwipeRefreshLayout): declarations that 010 calls; nothing runs.
// The platform-neutral MvvmCross core stand-ins are in stubs/MvvmCross and are not repeated here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }
        Assembly ExecutableAssembly { get; }
        Context ApplicationContext { get; }
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        protected MvxAndroidSetup() { }
        /// <summary>
        /// The getter throws NotSupportedException here, whereas MvvmCross returns the application
        /// context the setup was initialized with.
        /// </summary>
        public virtual Context ApplicationContext => throw new NotSupportedException();
        public virtual string ExecutableNamespace => GetType().Namespace;
        public virtual Assembly ExecutableAssembly => GetType().Assembly;
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };
        protected virtual IDictionary<string, string> ViewNamespaceAbbreviations => new Dictionary<string, string>();
        /// <summary>
        /// This throws here, whereas MvvmCross builds a presenter from the Android view assemblies.
        /// </summary>
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => throw new NotSupportedException();
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }
        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry) { }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication
    {
        protected MvxAndroidSetup() { }
        protected override IMvxApplication CreateApp() => throw new NotSupportedException();
        public override IEnumerable<Assembly> GetViewModelAssemblies() => new[] { typeof(TApplication).Assembly };
    }

    public class MvxAndroidSetupSingleton : MvxSingleton<MvxAndroidSetupSingleton>
    {
        /// <summary>
        /// This throws here, whereas MvvmCross creates the setup singleton for the application
        /// context on the first call and returns it.
        /// </summary>
        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext) => throw new NotSupportedException();
        /// <summary>
        /// This does nothing here, whereas MvvmCross runs the setup's initialization before
        /// returning.
        /// </summary>
        public virtual void EnsureInitialized() { }
        public virtual Task EnsureInitializedAsync() => Task.CompletedTask;
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : MvvmCross.Presenters.IMvxViewPresenter { }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies) { }
        protected IMvxViewsContainer ViewsContainer => throw new NotSupportedException();
        protected virtual Activity CurrentActivity => throw new NotSupportedException();
        /// <summary>
        /// All four presenter calls throw here, whereas MvvmCross starts, closes or changes
        /// activities and fragments.
        /// </summary>
        public virtual Task<bool> Show(MvxViewModelRequest request) => throw new NotSupportedException();
        public virtual Task<bool> Show(IMvxViewModel viewModel) => throw new NotSupportedException();
        public virtual Task<bool> Close(IMvxViewModel viewModel) => throw new NotSupportedException();
        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint) => throw new NotSupportedException();
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    public enum PopBackStackImmediateFlag { None = 0, Inclusive = 1 }

    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewType { get; set; }
        public Type ViewModelType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
        public MvxActivityPresentationAttribute() { }
        public Bundle Extras { get; set; }
        public string SharedElements { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        /// <summary>
        /// The animation arguments, transitionStyle, fragmentHostViewType, isCacheableFragment and
        /// addFragment are dropped in this stub, whereas MvvmCross keeps them in properties of the
        /// attribute.
        /// </summary>
        public MvxFragmentPresentationAttribute(
            Type activityHostViewModelType = null,
            int fragmentContentId = global::Android.Resource.Id.Content,
            bool addToBackStack = false,
            int enterAnimation = int.MinValue,
            int exitAnimation = int.MinValue,
            int popEnterAnimation = int.MinValue,
            int popExitAnimation = int.MinValue,
            int transitionStyle = int.MinValue,
            Type fragmentHostViewType = null,
            bool isCacheableFragment = false,
            string tag = null,
            string popBackStackImmediateName = "",
            PopBackStackImmediateFlag popBackStackImmediateFlag = PopBackStackImmediateFlag.Inclusive,
            bool addFragment = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
            Tag = tag;
            PopBackStackImmediateName = popBackStackImmediateName;
            PopBackStackImmediateFlag = popBackStackImmediateFlag;
        }
        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; }
        public bool AddToBackStack { get; set; }
        public string Tag { get; set; }
        public string PopBackStackImmediateName { get; set; }
        public PopBackStackImmediateFlag PopBackStackImmediateFlag { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public MvxDialogFragmentPresentationAttribute(bool cancelable = true) : base() { Cancelable = cancelable; }
        public bool Cancelable { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Views.Base
{
    public class MvxActivityResultParameters
    {
        public MvxActivityResultParameters(int requestCode, Result resultCode, Intent data) { RequestCode = requestCode; ResultCode = resultCode; Data = data; }
        public int RequestCode { get; }
        public Result ResultCode { get; }
        public Intent Data { get; }
    }

    public enum MvxIntentRequestCode { PickFromFile = 30001 }

    public class MvxIntentResultEventArgs : EventArgs
    {
        public MvxIntentResultEventArgs(int requestCode, Result resultCode, Intent data) { RequestCode = requestCode; ResultCode = resultCode; Data = data; }
        public int RequestCode { get; }
        public Result ResultCode { get; }
        public Intent Data { get; }
    }

    /// <summary>Runs an activity for a result from a service (MvxAndroidTask).</summary>
    public abstract class MvxAndroidTask
    {
        /// <summary>
        /// This throws here, whereas MvvmCross starts the intent on the current top activity and
        /// routes the result back to ProcessMvxIntentResult.
        /// </summary>
        protected void StartActivityForResult(int requestCode, Intent intent) => throw new NotSupportedException();
        protected void DoOnActivity(Action<Activity> action, bool ensureOnMainThread = true) => throw new NotSupportedException();
        protected virtual void ProcessMvxIntentResult(MvvmCross.Platforms.Android.Views.Base.MvxIntentResultEventArgs result) { }
    }

    public class MvxEventSourceAppCompatActivity : AppCompatActivity
    {
        public MvxEventSourceAppCompatActivity() { }
        protected MvxEventSourceAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// The three event accessors discard their handlers here, so no handler ever runs, whereas
        /// MvvmCross raises these events from the matching activity lifecycle callbacks.
        /// </summary>
        public event EventHandler<MvxValueEventArgs<MvxActivityResultParameters>> ActivityResultCalled { add { } remove { } }
        public event EventHandler<MvxValueEventArgs<Bundle>> CreateCalled { add { } remove { } }
        public event EventHandler DestroyCalled { add { } remove { } }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner { }

    public interface IMvxMultipleViewModelCache
    {
        void Cache(IMvxViewModel toCache, string viewModelTag = "VIEWMODEL_TAG");
        IMvxViewModel GetAndClear(Type viewModelType, string viewModelTag = "VIEWMODEL_TAG");
        T GetAndClear<T>(string viewModelTag = "VIEWMODEL_TAG") where T : IMvxViewModel;
    }

    public class MvxActivity : MvvmCross.Platforms.Android.Views.Base.MvxEventSourceAppCompatActivity, IMvxAndroidView
    {
        protected MvxActivity() { }
        protected MvxActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public object DataContext { get; set; }
        /// <summary>
        /// ViewModel and DataContext are separate auto-properties here, whereas in MvvmCross
        /// setting ViewModel also sets DataContext and calls OnViewModelSet.
        /// </summary>
        public IMvxViewModel ViewModel { get; set; }
        public IMvxBindingContext BindingContext { get; set; }
        protected virtual void OnViewModelSet() { }
        /// <summary>
        /// This does nothing here, whereas MvvmCross inflates the layout through the binding
        /// context and shows it.
        /// </summary>
        public override void SetContentView(int layoutResId) { }
    }

    public class MvxActivity<TViewModel> : MvxActivity, IMvxAndroidView where TViewModel : class, IMvxViewModel
    {
        protected MvxActivity() { }
        protected MvxActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public abstract class MvxAndroidApplication : Application
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvvmCross.Platforms.Android.Core.MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        protected const int NoContent = 0;
        /// <summary>
        /// The resourceId argument is ignored here, whereas MvvmCross uses it as the splash
        /// screen's layout.
        /// </summary>
        protected MvxSplashScreenActivity(int resourceId = NoContent) { }
        protected virtual Task RunAppStartAsync(Bundle bundle) => Task.CompletedTask;
        /// <summary>
        /// This does nothing here, whereas MvvmCross continues to the app's first view model once
        /// setup has finished.
        /// </summary>
        public virtual void InitializationComplete() { }
    }

    public class MvxActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// Both constructors ignore their arguments here, whereas MvvmCross attaches the toggle to
        /// the activity, drawer layout and toolbar.
        /// </summary>
        public MvxActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        public MvxActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { }
        public virtual bool DrawerIndicatorEnabled { get; set; }
        public virtual void SyncState() { }
        /// <summary>
        /// This always returns false here, whereas the drawer toggle returns true when it handled
        /// the home item by opening or closing the drawer.
        /// </summary>
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
        /// <summary>
        /// These event accessors discard their handlers here, so no handler ever runs, whereas
        /// MvvmCross raises them from the matching drawer listener callbacks.
        /// </summary>
        public event EventHandler<ActionBarDrawerEventArgs> DrawerClosed { add { } remove { } }
        public event EventHandler<ActionBarDrawerEventArgs> DrawerOpened { add { } remove { } }
        public event EventHandler<ActionBarDrawerSlideEventArgs> DrawerSlide { add { } remove { } }
        public event EventHandler<ActionBarDrawerStateChangedEventArgs> DrawerStateChanged { add { } remove { } }
    }

    public class ActionBarDrawerEventArgs : EventArgs { public ActionBarDrawerEventArgs(View drawerView) { DrawerView = drawerView; } public View DrawerView { get; } }
    public class ActionBarDrawerSlideEventArgs : ActionBarDrawerEventArgs { public ActionBarDrawerSlideEventArgs(View drawerView, float slideOffset) : base(drawerView) { SlideOffset = slideOffset; } public float SlideOffset { get; } }
    public class ActionBarDrawerStateChangedEventArgs : EventArgs { public ActionBarDrawerStateChangedEventArgs(int newState) { NewState = newState; } public int NewState { get; } }
}

namespace MvvmCross.Platforms.Android.Views.AppCompat
{
    /// <summary>The AppCompat flavour of the drawer toggle (same shape as MvvmCross.Platforms.Android.Views.MvxActionBarDrawerToggle).</summary>
    public class MvxActionBarDrawerToggle : MvvmCross.Platforms.Android.Views.MvxActionBarDrawerToggle
    {
        public MvxActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes) { }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public interface IMvxFragmentView : IMvxBindingContextOwner, IMvxView { string UniqueImmutableCacheTag { get; } }

    public class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxFragmentView, IMvxAndroidBindingContextOwner
    {
        public MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public IMvxBindingContext BindingContext { get; set; }
        IMvxAndroidBindingContext IMvxAndroidBindingContextOwner.BindingContext { get => BindingContext as IMvxAndroidBindingContext; set => BindingContext = value; }
        public object DataContext { get; set; }
        /// <summary>
        /// This is a plain auto-property here, whereas in MvvmCross setting ViewModel also sets
        /// DataContext and calls OnViewModelSet.
        /// </summary>
        public virtual IMvxViewModel ViewModel { get; set; }
        public virtual string UniqueImmutableCacheTag => Tag;
        public virtual void OnViewModelSet() { }
        /// <summary>
        /// These event accessors discard their handlers here, so no handler ever runs, whereas
        /// MvvmCross raises them from the fragment's attach and destroy callbacks.
        /// </summary>
        public event EventHandler<MvxValueEventArgs<Context>> AttachCalled { add { } remove { } }
        public event EventHandler DestroyCalled { add { } remove { } }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public class MvxDialogFragment : AppCompatDialogFragment, IMvxFragmentView, IMvxAndroidBindingContextOwner
    {
        public MvxDialogFragment() { }
        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public IMvxBindingContext BindingContext { get; set; }
        IMvxAndroidBindingContext IMvxAndroidBindingContextOwner.BindingContext { get => BindingContext as IMvxAndroidBindingContext; set => BindingContext = value; }
        public object DataContext { get; set; }
        public virtual IMvxViewModel ViewModel { get; set; }
        public virtual string UniqueImmutableCacheTag => Tag;
        public virtual void OnViewModelSet() { }
        public event EventHandler DestroyCalled { add { } remove { } }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment where TViewModel : class, IMvxViewModel
    {
        public MvxDialogFragment() { }
        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public static class MvxFragmentExtensions
    {
        /// <summary>
        /// Both overloads do nothing here, whereas MvvmCross creates an Android binding context for
        /// the fragment when it has none.
        /// </summary>
        public static void EnsureBindingContextIsSet(this IMvxFragmentView fragment) { }
        public static void EnsureBindingContextIsSet(this IMvxFragmentView fragment, LayoutInflater inflater) { }
    }
}

namespace MvvmCross.Platforms.Android.WeakSubscription
{
    public static class MvxAndroidWeakSubscriptionExtensions
    {
        /// <summary>
        /// This throws here, whereas MvvmCross subscribes to the named event through a weak
        /// reference and returns the subscription.
        /// </summary>
        public static IDisposable WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler) where TSource : Java.Lang.Object => throw new NotSupportedException();
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    public static class MvxAndroidBindingBuilderConstants { }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxLayoutInflaterHolder { LayoutInflater LayoutInflater { get; } }

    public interface IMvxAdapter : IListAdapter, ISpinnerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        int DropDownItemTemplateId { get; set; }
        object GetRawItem(int position);
        int GetPosition(object value);
    }

    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        public MvxAdapter(Context context) { }
        /// <summary>
        /// The context and binding context are ignored here, and the Context and BindingContext
        /// getters throw.
        /// </summary>
        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext) { }
        protected MvxAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected Context Context => throw new NotSupportedException();
        protected IMvxAndroidBindingContext BindingContext => throw new NotSupportedException();
        public virtual IEnumerable ItemsSource { get; set; }
        public virtual int ItemTemplateId { get; set; }
        public virtual int DropDownItemTemplateId { get; set; }
        /// <summary>
        /// Count is always 0 and GetView gives null here, whatever ItemsSource holds, whereas
        /// MvvmCross counts the items and inflates a bound view for each.
        /// </summary>
        public override int Count => 0;
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => null;
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => null;
        public virtual object GetRawItem(int position) => null;
        public virtual int GetPosition(object value) => -1;
    }

    public class MvxSpinner : Spinner
    {
        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The adapter argument is ignored, and Adapter and ItemsSource are plain properties here
        /// that are not passed to the base Spinner, whereas MvvmCross sets the base adapter and
        /// forwards ItemsSource to it.
        /// </summary>
        public MvxSpinner(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs) { }
        protected MvxSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new IMvxAdapter Adapter { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public int ItemTemplateId { get; set; }
        public int DropDownItemTemplateId { get; set; }
        public ICommand HandleItemSelected { get; set; }
    }

    public static class MvxAttributeHelpers
    {
        public static int ReadTemplateId(Context context, IAttributeSet attrs) => throw new NotSupportedException();
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs) => throw new NotSupportedException();
        public static int ReadDropDownListItemTemplateId(Context context, IAttributeSet attrs) => throw new NotSupportedException();
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public interface IMvxAndroidBindingContextOwner : IMvxBindingContextOwner
    {
        new IMvxAndroidBindingContext BindingContext { get; set; }
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        /// <summary>
        /// The Android context and layout inflater holder are ignored here, and LayoutInflater and
        /// both BindingInflate overloads throw.
        /// </summary>
        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : base(source) { }
        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }
        public LayoutInflater LayoutInflater => throw new NotSupportedException();
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup) => throw new NotSupportedException();
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot) => throw new NotSupportedException();
    }

    public static class MvxAndroidBindingContextHelpers
    {
        public static IMvxAndroidBindingContext Current() => throw new NotSupportedException();
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup) => throw new NotSupportedException();
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot) => throw new NotSupportedException();
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public interface IMvxEditableTextView { string CurrentText { get; } }

    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
        protected global::Android.Content.Res.Resources AndroidGlobals => throw new NotSupportedException();
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxConvertingTargetBinding<TTarget, TValue> where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target) { }
    }

    public class MvxTextViewTextTargetBinding : MvxAndroidTargetBinding, IMvxEditableTextView
    {
        public MvxTextViewTextTargetBinding(TextView target) : base(target) { }
        protected TextView TextView => Target as TextView;
        public override Type TargetType => typeof(string);
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;
        public string CurrentText => TextView?.Text;
        /// <summary>
        /// Setting a value and subscribing to events do nothing here, whereas MvvmCross writes the
        /// text to the TextView and listens for its text changes for the two-way mode.
        /// </summary>
        protected override void SetValueImpl(object target, object toSet) { }
        public override void SubscribeToEvents() { }
        protected virtual bool ShouldSkipSetValueForViewSpecificReasons(object target, object value) => false;
    }

    public class MvxSpinnerSelectedItemBinding : MvxAndroidTargetBinding
    {
        public MvxSpinnerSelectedItemBinding(MvxSpinner spinner) : base(spinner) { }
        protected MvxSpinner Spinner => Target as MvxSpinner;
        public override Type TargetType => typeof(object);
        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;
        /// <summary>
        /// Setting a value and subscribing to events do nothing here, whereas MvvmCross selects the
        /// matching spinner item and listens for the user's selection.
        /// </summary>
        protected override void SetValueImpl(object target, object value) { }
        public override void SubscribeToEvents() { }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target.Construction
{
    public static class MvxAndroidTargetBindingFactoryExtensions { }
}

namespace MvvmCross.DroidX
{
    public class MvxSwipeRefreshLayout : AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context) : base(context) { }
        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected MvxSwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// RefreshCommand is a plain property here and never runs, whereas MvvmCross runs it when
        /// the user pulls to refresh.
        /// </summary>
        public ICommand RefreshCommand { get; set; }
    }
}

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }

    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector() { }
        public MvxDefaultTemplateSelector(int itemTemplateId) { ItemTemplateId = itemTemplateId; }
        public int ItemTemplateId { get; set; }
        public int GetItemViewType(object forItemObject) => 0;
        public int GetItemLayoutId(int fromViewType) => ItemTemplateId;
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    using MvvmCross.DroidX.RecyclerView.ItemTemplates;
    using RecyclerViewWidget = global::AndroidX.RecyclerView.Widget.RecyclerView;

    public interface IMvxRecyclerAdapter
    {
        bool ReloadOnAllItemsSourceSets { get; set; }
        IEnumerable ItemsSource { get; set; }
        IMvxTemplateSelector ItemTemplateSelector { get; set; }
        ICommand ItemClick { get; set; }
        ICommand ItemLongClick { get; set; }
        object GetItem(int viewPosition);
        int ItemTemplateId { get; set; }
        void NotifyDataSetChanged();
    }

    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }
        void OnAttachedToWindow();
        void OnDetachedFromWindow();
        void OnViewRecycled();
        int Id { get; set; }
        event EventHandler<EventArgs> Click;
        event EventHandler<EventArgs> LongClick;
    }

    public class MvxRecyclerViewHolder : RecyclerViewWidget.ViewHolder, IMvxRecyclerViewHolder
    {
        /// <summary>
        /// The binding context is ignored here, and the Click and LongClick accessors discard their
        /// handlers, so item taps reach no handler.
        /// </summary>
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView) { }
        protected MvxRecyclerViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }
        public IMvxBindingContext BindingContext { get; set; }
        public object DataContext { get; set; }
        public int Id { get; set; }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }
        public virtual void OnViewRecycled() { }
        public event EventHandler<EventArgs> Click { add { } remove { } }
        public event EventHandler<EventArgs> LongClick { add { } remove { } }
    }

    public class MvxRecyclerAdapter : RecyclerViewWidget.Adapter, IMvxRecyclerAdapter
    {
        public MvxRecyclerAdapter() { }
        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext) { }
        public MvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected IMvxAndroidBindingContext BindingContext => throw new NotSupportedException();
        public bool ReloadOnAllItemsSourceSets { get; set; }
        public virtual IEnumerable ItemsSource { get; set; }
        public virtual IMvxTemplateSelector ItemTemplateSelector { get; set; }
        public ICommand ItemClick { get; set; }
        public ICommand ItemLongClick { get; set; }
        public int ItemTemplateId { get; set; }
        /// <summary>
        /// ItemCount is always 0 here, whatever ItemsSource holds, and OnCreateViewHolder throws,
        /// whereas MvvmCross counts the items and inflates a bound holder for each view type.
        /// </summary>
        public override int ItemCount => 0;
        public override long GetItemId(int position) => position;
        public override int GetItemViewType(int position) => 0;
        public override RecyclerViewWidget.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => throw new NotSupportedException();
        /// <summary>
        /// Binding does nothing here, whereas MvvmCross sets the holder's DataContext to the item
        /// at that position and raises MvxViewHolderBound.
        /// </summary>
        public override void OnBindViewHolder(RecyclerViewWidget.ViewHolder holder, int position) { }
        public override void OnViewRecycled(Java.Lang.Object holder) { }
        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext) => throw new NotSupportedException();
        public virtual object GetItem(int viewPosition) => null;
        public virtual int GetViewPosition(object item) => -1;
        public virtual int GetViewPosition(int itemsSourcePosition) => itemsSourcePosition;
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) { }
        protected virtual void OnItemViewClick(object sender, EventArgs e) { }
        protected virtual void OnItemViewLongClick(object sender, EventArgs e) { }
        public event Action<MvxViewHolderBoundEventArgs> MvxViewHolderBound { add { } remove { } }
    }

    public class MvxViewHolderBoundEventArgs : EventArgs
    {
        public MvxViewHolderBoundEventArgs(int itemPosition, object dataContext, RecyclerViewWidget.ViewHolder holder) { ItemPosition = itemPosition; DataContext = dataContext; Holder = holder; }
        public int ItemPosition { get; }
        public object DataContext { get; }
        public RecyclerViewWidget.ViewHolder Holder { get; }
    }

    public class MvxRecyclerView : RecyclerViewWidget
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        /// <summary>
        /// The adapter argument is ignored, and Adapter and the other properties are plain
        /// properties here that are not connected to the base RecyclerView.
        /// </summary>
        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle) { }
        protected MvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public IMvxRecyclerAdapter Adapter { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public int ItemTemplateId { get; set; }
        public IMvxTemplateSelector ItemTemplateSelector { get; set; }
        public ICommand ItemClick { get; set; }
        public ICommand ItemLongClick { get; set; }
    }
}
