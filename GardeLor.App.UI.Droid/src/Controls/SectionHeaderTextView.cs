/*
 * Clickable text view that opens a section dialog in the current screen. OnInflated stores the
 * binding context. A click then finds the SmapPresenterFragment in the hosting AppCompatActivity
 * and calls OpenSectionDialog with the binding context's DataContext.
 */
using System;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using GardeLor.App.UI.Droid.Helper;
using GardeLor.App.UI.Droid.Views;

namespace GardeLor.App.UI.Droid.Controls
{
    public class SectionHeaderTextView : TextView, IMvxBindingContextOwner, IDoAfterInflation
    {
        /// <summary>
        /// The handle constructor also registers the click handler, so instances created from a
        /// Java handle stay clickable.
        /// </summary>
        protected SectionHeaderTextView(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            RegisterEvents();
        }

        public SectionHeaderTextView(Context context) : this(context, null) { }

        public SectionHeaderTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public SectionHeaderTextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public SectionHeaderTextView(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            RegisterEvents();
        }

        public IMvxBindingContext BindingContext { get; set; }

        private void RegisterEvents()
        {
            Clickable = true;
            Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            // Nothing happens when the context isn't an AppCompatActivity.
            if (Context is not AppCompatActivity activity) { return; }
            // The fragment is looked up by the name in its Register attribute. If no fragment is
            // found the call is skipped, and with BindingContext unset it receives null data.
            string fragmentTag = typeof(SmapPresenterFragment).GetCustomAttribute<RegisterAttribute>().Name;
            (activity?.SupportFragmentManager.FindFragmentByTag(fragmentTag) as SmapPresenterFragment)?.OpenSectionDialog(((IMvxDataConsumer)BindingContext)?.DataContext, System.EventArgs.Empty);
        }

        public void OnInflated(IMvxAndroidBindingContext mvxViewModel)
        {
            BindingContext = mvxViewModel;
        }
    }
}
