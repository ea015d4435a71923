/*
 * Shows an Android drawable resource as a view's background through a one-way MvvmCross binding,
 * taking the bound value as a resource id.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class BackgroundResourceBinding : MvxAndroidTargetBinding
    {
        public BackgroundResourceBinding(View target) : base(target)
        {
        }

        public override Type TargetType => typeof(View);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var view = target as View;
            // A value that is not an int changes nothing, so the view keeps its previous
            // background.
            if (value is int resourceId)
            {
                view?.SetBackgroundResource(resourceId);
            }
        }
    }
}
