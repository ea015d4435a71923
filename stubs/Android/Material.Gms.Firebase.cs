// Compile-only stand-in for Google.Android.Material (Xamarin.Google.Android.Material), Android.Gms (Google Play
// services base/tasks) and Firebase (Xamarin.Firebase.Common/Iid/Messaging): declarations that 010 calls; nothing runs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.AppBar
{
    /// <summary>
    /// Declares Material, Play services and Firebase types so calling code compiles. Setters and
    /// listener registration do nothing, so no listener is ever called, and TotalScrollRange is 0
    /// where the library reports the real range.
    /// </summary>
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppBarLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual int TotalScrollRange => 0;
        public virtual void AddOnOffsetChangedListener(IOnOffsetChangedListener listener) { }
        public virtual void RemoveOnOffsetChangedListener(IOnOffsetChangedListener listener) { }
        public virtual void SetExpanded(bool expanded) { }
        public interface IOnOffsetChangedListener : IJavaObject { void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset); }

        public class ScrollingViewBehavior : CoordinatorLayout.Behavior
        {
            public ScrollingViewBehavior() { }
            public ScrollingViewBehavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
            protected ScrollingViewBehavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }
    }
}

namespace Google.Android.Material.Button
{
    public class MaterialButton : AndroidX.AppCompat.Widget.AppCompatButton
    {
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected MaterialButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.CheckBox
{
    public class MaterialCheckBox : AndroidX.AppCompat.Widget.AppCompatCheckBox
    {
        public MaterialCheckBox(Context context) : base(context) { }
        public MaterialCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected MaterialCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.RadioButton
{
    public class MaterialRadioButton : AndroidX.AppCompat.Widget.AppCompatRadioButton
    {
        public MaterialRadioButton(Context context) : base(context) { }
        public MaterialRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MaterialRadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected MaterialRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.DatePicker
{
    public interface IMaterialPickerOnPositiveButtonClickListener : IJavaObject
    {
        void OnPositiveButtonClick(Java.Lang.Object selection);
    }

    public sealed class MaterialDatePicker : AndroidX.Fragment.App.DialogFragment
    {
        /// <summary>
        /// Listeners are not stored and each call returns true, and Selection stays null, unlike
        /// the library, which calls the positive-button listener with the picked date.
        /// </summary>
        public bool AddOnPositiveButtonClickListener(IMaterialPickerOnPositiveButtonClickListener listener) => true;
        public bool AddOnDismissListener(IDialogInterfaceOnDismissListener listener) => true;
        public bool AddOnCancelListener(IDialogInterfaceOnCancelListener listener) => true;
        public Java.Lang.Object Selection => null;

        public sealed class Builder : Java.Lang.Object
        {
            public static Builder DatePicker() => new Builder();
            public Builder SetSelection(Java.Lang.Object selection) => this;
            public Builder SetTitleText(string titleText) => this;
            public Builder SetTitleText(int titleTextResId) => this;
            public MaterialDatePicker Build() => new MaterialDatePicker();
        }
    }
}

namespace Google.Android.Material.Dialog
{
    public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context) : base(context) { }
        public MaterialAlertDialogBuilder(Context context, int overrideThemeResId) : base(context, overrideThemeResId) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected NavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        /// <summary>
        /// Throws NotSupportedException, where Play services returns the singleton and a
        /// ConnectionResult code.
        /// </summary>
        public static GoogleApiAvailability Instance => throw new NotSupportedException();
        public virtual int IsGooglePlayServicesAvailable(Context context) => throw new NotSupportedException();
    }
}

namespace Android.Gms.Tasks
{
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }
        public abstract bool IsSuccessful { get; }
        public abstract Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Both overloads throw NotSupportedException instead of awaiting the Play services task.
        /// </summary>
        public static Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : class, IJavaObject => throw new NotSupportedException();
        public static Task AsAsync(this Android.Gms.Tasks.Task task) => throw new NotSupportedException();
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        /// <summary>
        /// Throws NotSupportedException, where Firebase initializes and returns the app.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context) => throw new NotSupportedException();
        public static FirebaseApp Instance => throw new NotSupportedException();
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult : IJavaObject
    {
        string Id { get; }
        string Token { get; }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        /// <summary>
        /// Throws NotSupportedException, where Firebase returns the instance, its ID task and its
        /// token.
        /// </summary>
        public static FirebaseInstanceId Instance => throw new NotSupportedException();
        public virtual Android.Gms.Tasks.Task GetInstanceId() => throw new NotSupportedException();
        public virtual string Token => throw new NotSupportedException();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public FirebaseMessagingService() { }
        protected FirebaseMessagingService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
        public virtual void OnDeletedMessages() { }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        /// <summary>
        /// Message fields throw NotSupportedException and Notification Title and Body are null,
        /// where Firebase returns the received payload.
        /// </summary>
        public IDictionary<string, string> Data => throw new NotSupportedException();
        public string From => throw new NotSupportedException();
        public string MessageId => throw new NotSupportedException();
        public Notification GetNotification() => throw new NotSupportedException();
        public class Notification : Java.Lang.Object
        {
            public string Title => null;
            public string Body => null;
        }
    }
}
