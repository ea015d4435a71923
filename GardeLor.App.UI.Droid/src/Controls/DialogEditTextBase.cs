/*
 * Base for an EditText that opens a picker dialog when tapped and reports how that dialog closed.
 * After inflation, OnInflated puts the icon from BrickBeforeIcon at the start edge and registers
 * the control as its own click listener, so each tap calls the subclass's ShowPicker. Subclasses
 * then call NotifyDismiss or NotifyValueSet, which raise DialogClosed with dialogWasCanceled true
 * or false.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using GardeLor.App.UI.Droid.Controls;
using Resource = GardeLor.App.UI.Droid.Resource;

namespace GardeLor.App.UI.Droid.Controls
{
    public abstract class DialogEditTextBase : EditText, View.IOnClickListener, GardeLor.App.UI.Droid.Helper.IDoAfterInflation
    {
        public event EmptyStateDateTimeView.DialogClosedEventHandler DialogClosed;

        protected DialogEditTextBase(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected abstract int BrickBeforeIcon { get; }

        public void OnClick(View v)
        {
            ShowPicker();
        }

        public abstract void ShowPicker();

        protected void NotifyDismiss()
        {
            DialogClosed?.Invoke(this, new EmptyStateDateTimeView.DialogClosedEventArgs
            {
                dialogWasCanceled = true
            });
        }

        protected void NotifyValueSet()
        {
            DialogClosed?.Invoke(this, new EmptyStateDateTimeView.DialogClosedEventArgs
            {
                dialogWasCanceled = false
            });
        }

        public void OnInflated(MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext mvxViewModel)
        {
            var drawableStart = AndroidX.Core.Content.ContextCompat.GetDrawable(Context, BrickBeforeIcon);
            // The relative setter puts the icon at the start edge, so its side follows the layout
            // direction.
            SetCompoundDrawablesRelativeWithIntrinsicBounds(drawableStart, null, null, null);
            RegisterListener();
        }

        private void RegisterListener()
        {
            SetOnClickListener(this);
        }
    }
}
