// Compile-only stand-in for Mono.Android (Android.Content, Android.Content.PM, Android.Content.Res, Android.Database,
// Android.Net, Android.Provider, Android.Locations, Android.Webkit): declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Lang;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string ClipboardService = "clipboard";
        public const string ActivityService = "activity";
        public const string InputMethodService = "input_method";
        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Context members throw NotSupportedException in this stub, where Android returns the
        /// context's resources, services and files or starts the activity, service or broadcast.
        /// </summary>
        public virtual Context ApplicationContext => throw new NotSupportedException();
        public virtual Res.AssetManager Assets => throw new NotSupportedException();
        public virtual Res.Resources Resources => throw new NotSupportedException();
        public virtual Res.Resources.Theme Theme => throw new NotSupportedException();
        public virtual ContentResolver ContentResolver => throw new NotSupportedException();
        public virtual string PackageName => throw new NotSupportedException();
        public virtual Java.IO.File CacheDir => throw new NotSupportedException();
        public virtual Java.IO.File FilesDir => throw new NotSupportedException();
        public virtual Java.IO.File GetExternalFilesDir(string type) => throw new NotSupportedException();
        public virtual Java.Lang.Object GetSystemService(string name) => throw new NotSupportedException();
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => throw new NotSupportedException();
        public string GetString(int resId) => throw new NotSupportedException();
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => throw new NotSupportedException();
        public string GetText(int resId) => throw new NotSupportedException();
        public ICharSequence GetTextFormatted(int resId) => throw new NotSupportedException();
        public Res.TypedArray ObtainStyledAttributes(int[] attrs) => throw new NotSupportedException();
        public Res.TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => throw new NotSupportedException();
        public Res.TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => throw new NotSupportedException();
        public Res.TypedArray ObtainStyledAttributes(int resid, int[] attrs) => throw new NotSupportedException();
        public virtual void StartActivity(Intent intent) => throw new NotSupportedException();
        public virtual ComponentName StartService(Intent service) => throw new NotSupportedException();
        public virtual void SendBroadcast(Intent intent) => throw new NotSupportedException();
        public virtual int CheckSelfPermission(string permission) => throw new NotSupportedException();
        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) => throw new NotSupportedException();
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// Ignores its base context, whereas Android's ContextWrapper passes every call on to that
        /// base.
        /// </summary>
        public ContextWrapper(Context @base) { }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context pkg, Type cls) { }
        public ComponentName(string pkg, string cls) { }
        public string ClassName => throw new NotSupportedException();
        public string PackageName => throw new NotSupportedException();
    }

    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768, MultiProcess = 4 }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1, GrantWriteUriPermission = 2, NoHistory = 1073741824, SingleTop = 536870912,
        NewTask = 268435456, ClearTop = 67108864, ClearTask = 32768, ReorderToFront = 131072
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public Intent() { }
        /// <summary>
        /// The constructors ignore their arguments, so Action and Data stay null unless set through
        /// the properties; Android's Intent keeps the given action, data and target component.
        /// </summary>
        public Intent(string action) { }
        public Intent(string action, Android.Net.Uri uri) { }
        public Intent(Context packageContext, Type type) { }
        public Intent(Intent o) { }
        public virtual string Action { get; set; }
        public virtual Android.Net.Uri Data { get; set; }
        public virtual Bundle Extras => throw new NotSupportedException();
        public virtual string Type { get; set; }
        public virtual ActivityFlags Flags { get; set; }
        /// <summary>
        /// These fluent methods return this without changing anything, so AddFlags leaves Flags as
        /// it was and SetData leaves Data; Android applies each change.
        /// </summary>
        public virtual Intent AddFlags(ActivityFlags flags) => this;
        public virtual Intent SetFlags(ActivityFlags flags) => this;
        public virtual Intent SetAction(string action) => this;
        public virtual Intent SetData(Android.Net.Uri data) => this;
        public virtual Intent SetType(string type) => this;
        public virtual Intent SetDataAndType(Android.Net.Uri data, string type) => this;
        public virtual Intent SetPackage(string packageName) => this;
        public virtual Intent AddCategory(string category) => this;
        /// <summary>
        /// Extras are discarded: the getters give null or the default and HasExtra is false, where
        /// Android returns what was put.
        /// </summary>
        public virtual Intent PutExtra(string name, string value) => this;
        public virtual Intent PutExtra(string name, string[] value) => this;
        public virtual Intent PutExtra(string name, int value) => this;
        public virtual Intent PutExtra(string name, long value) => this;
        public virtual Intent PutExtra(string name, bool value) => this;
        public virtual Intent PutExtra(string name, IParcelable value) => this;
        public virtual Intent PutExtra(string name, Bundle value) => this;
        public virtual int GetIntExtra(string name, int defaultValue) => defaultValue;
        public virtual string GetStringExtra(string name) => null;
        public virtual bool GetBooleanExtra(string name, bool defaultValue) => defaultValue;
        public virtual bool HasExtra(string name) => false;
        /// <summary>
        /// Returns the target itself instead of a new chooser intent that wraps it.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
        public static Intent CreateChooser(Intent target, ICharSequence title) => target;
        /// <summary>
        /// Always null here; Android returns the component that would handle the intent, and null
        /// only when none can.
        /// </summary>
        public virtual ComponentName ResolveActivity(PM.PackageManager pm) => null;
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException { public ActivityNotFoundException() { } public ActivityNotFoundException(string message) : base(message) { } }

    public interface IDialogInterface : IJavaObject { void Cancel(); void Dismiss(); }
    public interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnShowListener : IJavaObject { void OnShow(IDialogInterface dialog); }
    public interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }
    public enum DialogButtonType { Negative = -2, Neutral = -3, Positive = -1 }
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }
    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// Throws here; Android opens, types and queries content through the resolver.
        /// </summary>
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri) => throw new NotSupportedException();
        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri) => throw new NotSupportedException();
        public string GetType(Android.Net.Uri url) => throw new NotSupportedException();
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => throw new NotSupportedException();
    }

    public class ClipData : Java.Lang.Object
    {
        public static ClipData NewPlainText(string label, string text) => throw new NotSupportedException();
        public static ClipData NewPlainText(ICharSequence label, ICharSequence text) => throw new NotSupportedException();
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public virtual ClipData PrimaryClip { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags]
    public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, Keyboard = 16, ScreenSize = 1024, ScreenLayout = 256, UiMode = 512, Locale = 4 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, UserLandscape = 11, UserPortrait = 12, FullUser = 13, Locked = 14 }
    public abstract class PackageManager : Java.Lang.Object { }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Resources members throw here instead of returning the app's strings, dimensions, colours
        /// and drawables.
        /// </summary>
        public static Resources System => throw new NotSupportedException();
        public virtual DisplayMetrics DisplayMetrics => throw new NotSupportedException();
        public virtual Configuration Configuration => throw new NotSupportedException();
        public virtual int GetIdentifier(string name, string defType, string defPackage) => throw new NotSupportedException();
        public virtual string GetString(int id) => throw new NotSupportedException();
        public virtual string GetString(int id, params Java.Lang.Object[] formatArgs) => throw new NotSupportedException();
        public virtual string GetText(int id) => throw new NotSupportedException();
        public virtual float GetDimension(int id) => throw new NotSupportedException();
        public virtual int GetDimensionPixelSize(int id) => throw new NotSupportedException();
        public virtual int GetDimensionPixelOffset(int id) => throw new NotSupportedException();
        public virtual int GetInteger(int id) => throw new NotSupportedException();
        public virtual bool GetBoolean(int id) => throw new NotSupportedException();
        public virtual Color GetColor(int id) => throw new NotSupportedException();
        public virtual Color GetColor(int id, Theme theme) => throw new NotSupportedException();
        public virtual Drawable GetDrawable(int id) => throw new NotSupportedException();
        public virtual Drawable GetDrawable(int id, Theme theme) => throw new NotSupportedException();
        public virtual string[] GetStringArray(int id) => throw new NotSupportedException();

        public class Theme : Java.Lang.Object
        {
            public virtual TypedArray ObtainStyledAttributes(int[] attrs) => throw new NotSupportedException();
            public virtual TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => throw new NotSupportedException();
            public virtual bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => throw new NotSupportedException();
        }
    }

    public sealed class Configuration : Java.Lang.Object
    {
        public int Orientation;
        public int ScreenWidthDp;
        public int ScreenHeightDp;
        public Java.Util.Locale Locale { get; set; }
        public Android.OS.LocaleList Locales => throw new NotSupportedException();
    }

    public class AssetManager : Java.Lang.Object
    {
        public System.IO.Stream Open(string fileName) => throw new NotSupportedException();
        public string[] List(string path) => throw new NotSupportedException();
    }

    public class TypedArray : Java.Lang.Object
    {
        /// <summary>
        /// Each getter hands back its default or null and HasValue is false, as if no attribute
        /// were set; Android reads the styled attribute values.
        /// </summary>
        public virtual bool GetBoolean(int index, bool defValue) => defValue;
        public virtual Color GetColor(int index, int defValue) => new Color(defValue);
        public virtual ColorStateList GetColorStateList(int index) => null;
        public virtual int GetDimensionPixelSize(int index, int defValue) => defValue;
        public virtual float GetDimension(int index, float defValue) => defValue;
        public virtual Drawable GetDrawable(int index) => null;
        public virtual float GetFloat(int index, float defValue) => defValue;
        public virtual int GetInt(int index, int defValue) => defValue;
        public virtual int GetInteger(int index, int defValue) => defValue;
        public virtual int GetResourceId(int index, int defValue) => defValue;
        public virtual string GetString(int index) => null;
        public virtual string GetText(int index) => null;
        public virtual bool HasValue(int index) => false;
        public virtual void Recycle() { }
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The constructor ignores the states and colours, and ValueOf and the getters throw.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors) { }
        public static ColorStateList ValueOf(Color color) => throw new NotSupportedException();
        public virtual int DefaultColor => throw new NotSupportedException();
        public virtual int GetColorForState(int[] stateSet, Color defaultColor) => throw new NotSupportedException();
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        bool MoveToFirst();
        bool MoveToNext();
        int Count { get; }
        void Close();
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        /// <summary>
        /// Parse and FromFile throw here, whereas Android builds a Uri from the string or file.
        /// </summary>
        public static Uri Parse(string uriString) => throw new NotSupportedException();
        public static Uri FromFile(Java.IO.File file) => throw new NotSupportedException();
        public abstract string Path { get; }
        public abstract string Scheme { get; }
        public abstract string LastPathSegment { get; }
    }
}

namespace Android.Provider
{
    public sealed class ContactsContract : Java.Lang.Object
    {
        public sealed class CommonDataKinds : Java.Lang.Object
        {
            public sealed class Email : Java.Lang.Object
            {
                public static Android.Net.Uri ContentUri => throw new NotSupportedException();
                public const string Address = "data1";
                public const string InterfaceConsts_Data = "data1";
            }
        }
    }

    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { }
        public virtual double Latitude { get; set; }
        public virtual double Longitude { get; set; }
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// These throw here; Android maps file extensions to MIME types.
        /// </summary>
        public static MimeTypeMap Singleton => throw new NotSupportedException();
        public static string GetFileExtensionFromUrl(string url) => throw new NotSupportedException();
        public virtual string GetMimeTypeFromExtension(string extension) => throw new NotSupportedException();
    }
}
