/*
 * Copies a bound string into a view's accessibility content description through a one-way binding.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class ContentDescriptionBinding : MvxAndroidTargetBinding
    {
        public ContentDescriptionBinding(Android.Views.View target) : base(target)
        {
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            var castValue = value as string;
            // A null value leaves the old description in place. A non-null value that is not a
            // string still passes this check, and because castValue is then null, the description
            // is cleared.
            if (target is View view && value != null)
            {
                view.ContentDescription = castValue;
            }
        }
    }
}
