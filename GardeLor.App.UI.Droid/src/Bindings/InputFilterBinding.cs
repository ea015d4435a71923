/*
 * Applies a bound list of input filters to a text view through a one-way binding.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class InputFilterBinding : MvxAndroidTargetBinding
    {
        private TextView TextView => this.Target as TextView;

        public InputFilterBinding(TextView target) : base(target)
        {
        }

        public override Type TargetType => typeof(List<IInputFilter>);
        public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // Values that are not a List of IInputFilter are ignored. An empty list clears all
            // filters.
            if (value is List<IInputFilter> filters)
            {
                this.TextView?.SetFilters(filters.ToArray());
            }
        }

    }
}
