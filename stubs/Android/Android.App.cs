// Compile-only stand-in for Mono.Android (Android.App, Android.OS, Android, Android.Manifest, Android.Resource):
// declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public sealed class Permission : Java.Lang.Object
        {
            public const string Camera = "android.permission.CAMERA";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Internet = "android.permission.INTERNET";
        }
    }

    /// <summary>The framework's own resource ids (android.R).</summary>
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int ActionBarSize = 16843499;
            public const int StateEnabled = 16842910;
            public const int StatePressed = 16842919;
            public const int StateChecked = 16842912;
            public const int StateFocused = 16842908;
            public const int SelectableItemBackground = 16843534;
        }
        public sealed class Color
        {
            public const int Transparent = 17170445;
            public const int White = 17170443;
            public const int Black = 17170444;
        }
        public sealed class String
        {
            public const int Ok = 17039370;
            public const int Cancel = 17039360;
        }
        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
        }
        public sealed class Style
        {
            public const int ThemeMaterialLightDialog = 16974393;
        }
    }
}

namespace Android.App
{
    /// <summary>
    /// Nothing in this stub reads these attributes; in Xamarin.Android the build turns Activity and
    /// IntentFilter attributes into manifest entries, which is how a launcher flag or link filter
    /// takes effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : System.Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public string Icon { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : System.Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : System.Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : System.Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : ContextWrapper
    {
        public Application() : base((Context)null) { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Throws NotSupportedException in this stub, whereas Xamarin.Android returns the
        /// application's context, so a toast posted through it fails here.
        /// </summary>
        public static Context Context => throw new NotSupportedException();
        public virtual void OnCreate() { }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base((Context)null) { }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Activity : ContextThemeWrapper
    {
        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Application Application => throw new NotSupportedException();
        public virtual Intent Intent { get; set; }
        public virtual Window Window => throw new NotSupportedException();
        public virtual LayoutInflater LayoutInflater => throw new NotSupportedException();
        public virtual MenuInflater MenuInflater => throw new NotSupportedException();
        public virtual View CurrentFocus => throw new NotSupportedException();
        /// <summary>
        /// Both are always false here, and Finish below does nothing, unlike Android, where
        /// IsFinishing turns true once Finish has been called.
        /// </summary>
        public virtual bool IsFinishing => false;
        public virtual bool IsDestroyed => false;
        public virtual ScreenOrientation RequestedOrientation { get; set; }
        public virtual string Title { get; set; }
        public virtual View FindViewById(int id) => throw new NotSupportedException();
        public T FindViewById<T>(int id) where T : View => throw new NotSupportedException();
        public virtual void SetContentView(int layoutResID) { }
        public virtual void SetContentView(View view) { }
        public virtual void Finish() { }
        public virtual void InvalidateOptionsMenu() { }
        /// <summary>
        /// Runs the action at once on the calling thread, while Android does so only on the UI
        /// thread and otherwise queues it to that thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
        public void RunOnUiThread(IRunnable action) => action.Run();
        public void SetResult(Result resultCode) { }
        public void SetResult(Result resultCode, Intent data) { }
        public virtual void StartActivityForResult(Intent intent, int requestCode) { }
        public virtual void StartActivityForResult(Type activityType, int requestCode) { }
        public virtual void StartActivity(Type type) { }
        public virtual void OnBackPressed() { }
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Android.OS.Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        /// <summary>
        /// Returns false in this stub; Android's Activity returns true by default, which is what
        /// lets the options menu be shown.
        /// </summary>
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual bool DispatchTouchEvent(MotionEvent ev) => false;
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { }
        public Dialog(Context context, int themeResId) { }
        public virtual Window Window => throw new NotSupportedException();
        public virtual Context Context => throw new NotSupportedException();
        /// <summary>
        /// Show and Dismiss do nothing and IsShowing stays false, unlike Android, where Show
        /// displays the dialog and IsShowing is true until it is dismissed.
        /// </summary>
        public virtual bool IsShowing => false;
        public virtual void Show() { }
        public virtual void Dismiss() { }
        public virtual void Cancel() { }
        public virtual void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void SetCancelable(bool flag) { }
        public virtual void SetContentView(View view) { }
        public virtual void SetContentView(int layoutResID) { }
        public virtual void SetOnShowListener(IDialogInterfaceOnShowListener listener) { }
        public virtual void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { }
        public virtual void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { }
        public T FindViewById<T>(int id) where T : View => throw new NotSupportedException();
    }

    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context) { }
        public virtual Android.Widget.Button GetButton(int whichButton) => throw new NotSupportedException();

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }
            public Builder(Context context, int themeResId) { }
            public virtual Context Context => throw new NotSupportedException();
            public virtual Builder SetTitle(string title) => this;
            public virtual Builder SetTitle(int titleId) => this;
            public virtual Builder SetMessage(string message) => this;
            public virtual Builder SetMessage(int messageId) => this;
            public virtual Builder SetView(View view) => this;
            public virtual Builder SetView(int layoutResId) => this;
            public virtual Builder SetCancelable(bool cancelable) => this;
            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => this;
            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => this;
            /// <summary>
            /// The setters above return this without keeping their arguments, and Create and Show
            /// throw, where Android builds the configured dialog and, for Show, displays it.
            /// </summary>
            public virtual AlertDialog Create() => throw new NotSupportedException();
            public virtual AlertDialog Show() => throw new NotSupportedException();
        }
    }

    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

    public class Service : ContextWrapper
    {
        public Service() : base((Context)null) { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual Android.OS.IBinder OnBind(Intent intent) => null;
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public void StopSelf() { }
        public void StopSelf(int startId) { }
    }

    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    public enum Importance { Foreground = 100, ForegroundService = 125, Visible = 200, Perceptible = 230, Service = 300, Cached = 400, Gone = 1000 }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Leaves outState untouched, so Importance keeps its default of 0, which is none of the
        /// Importance values; Android fills in the calling process's state.
        /// </summary>
        public static void GetMyMemoryState(RunningAppProcessInfo outState) { }
        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public RunningAppProcessInfo() { }
            public Importance Importance { get; set; }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context) { }
        public TimePickerDialog(Context context, int themeResId, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context) { }
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context) { }
        public virtual void UpdateTime(int hourOfDay, int minuteOfHour) { }
        public interface IOnTimeSetListener : IJavaObject { void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute); }
        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    public class NotificationManager : Java.Lang.Object { }
}

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }

    public sealed class LocaleList : Java.Lang.Object
    {
        /// <summary>
        /// Size is always 0 and Get throws, whereas Android lists the configured locales.
        /// </summary>
        public Java.Util.Locale Get(int index) => throw new NotSupportedException();
        public int Size() => 0;
    }
    public interface IBinder : IJavaObject { }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder() { }
        protected Binder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        public Bundle() { }
        public Bundle(Bundle b) { }
        /// <summary>
        /// Always empty here: the Put methods discard their values and each getter gives null, 0,
        /// false or the given default, while Android's Bundle stores and returns them.
        /// </summary>
        public bool IsEmpty => true;
        public bool ContainsKey(string key) => false;
        public Bundle GetBundle(string key) => null;
        public string GetString(string key) => null;
        public string GetString(string key, string defaultValue) => defaultValue;
        public int GetInt(string key) => 0;
        public int GetInt(string key, int defaultValue) => defaultValue;
        public bool GetBoolean(string key) => false;
        public void PutBundle(string key, Bundle value) { }
        public void PutString(string key, string value) { }
        public void PutInt(string key, int value) { }
        public void PutBoolean(string key, bool value) { }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        /// <summary>
        /// Post and PostDelayed throw in this stub instead of queuing the action on the looper's
        /// thread, and the RemoveCallbacks methods do nothing.
        /// </summary>
        public bool Post(Action action) => throw new NotSupportedException();
        public bool Post(IRunnable r) => throw new NotSupportedException();
        public bool PostDelayed(Action action, long delayMillis) => throw new NotSupportedException();
        public bool PostDelayed(IRunnable r, long delayMillis) => throw new NotSupportedException();
        public void RemoveCallbacks(Action action) { }
        public void RemoveCallbacks(IRunnable r) { }
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper => throw new NotSupportedException();
        public static Looper MyLooper() => throw new NotSupportedException();
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public class Build : Java.Lang.Object
    {
        public static string Model => throw new NotSupportedException();
        public static string Manufacturer => throw new NotSupportedException();
        public class VERSION : Java.Lang.Object
        {
            public static string Release => throw new NotSupportedException();
            public static BuildVersionCodes SdkInt => throw new NotSupportedException();
        }
    }
}
