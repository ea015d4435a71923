/*
 * Makes a view open a bound URI with the system's view action when it is tapped. The binding keeps
 * the last URI it received, makes the view clickable only while that URI is non-null, and starts
 * the activity from a weakly subscribed click handler.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Webkit;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.WeakSubscription;
using Uri = System.Uri;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class HyperlinkBinding : MvxAndroidTargetBinding<View, Uri>
    {
        private Uri uri;
        private MvxWeakEventSubscription<View> clickSubscription;

        public HyperlinkBinding(View target) : base(target)
        {
            // A weak subscription keeps the view's Click event from holding this binding alive. It
            // is disposed in Dispose.
            this.clickSubscription = target.WeakSubscribe(nameof(View.Click), this.ViewOnClick);
        }

        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;

        protected override void SetValueImpl(View view, Uri value)
        {
            this.uri = value;
            // A null URI makes the view non-clickable. Any click that still arrives is ignored in
            // ViewOnClick.
            view.Clickable = this.uri != null;
        }

        private void ViewOnClick(object sender, EventArgs e)
        {
            if (this.uri == null)
            {
                return;
            }

            var intent = new Intent(Intent.ActionView);
            // The System.Uri is passed to Android by its string form, because the two Uri types
            // are different.
            intent.SetData(Android.Net.Uri.Parse(this.uri.ToString()));
            this.Target.Context?.StartActivity(intent);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                this.clickSubscription?.Dispose();
                this.clickSubscription = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
