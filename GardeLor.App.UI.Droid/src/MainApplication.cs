using System;
using Android.App;
using Android.Runtime;
using MvvmCross.Platforms.Android.Views;
using GardeLor.App.Core.Runtime.MvxApp;

namespace GardeLor.App.UI.Droid
{
    /// <summary>
    /// The Android application. Its base registers Setup as the app's MvvmCross setup type, so
    /// MvxAndroidSetupSingleton.EnsureSingletonAvailable(...).EnsureInitialized(), which the
    /// launcher and the activities that Android may start on their own call, knows which setup to
    /// create and run.
    /// </summary>
    [Application(Label = "@string/ApplicationName", Theme = "@style/Theme.AppTheme")]
    public class MainApplication : MvxAndroidApplication<Setup.Setup, MvxApp>
    {
        /// <summary>
        /// Android creates the application through this constructor, before any activity.
        /// </summary>
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
