/*
 * Pushes bound GravityFlags one way into a TextView's Gravity, which positions the text inside the
 * view. Values of any other type are ignored, and the previous gravity stays.
 */
using System;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

// ReSharper disable once CheckNamespace
namespace GardeLor.App.UI.Droid.Bindings
{
    public class TextViewGravityBinding : MvxAndroidTargetBinding
	{

		public TextViewGravityBinding(TextView target) : base(target)
		{
		}

		public override Type TargetType => typeof(GravityFlags);

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
		{
			var textView = target as TextView;
			if (textView != null && value is GravityFlags)
			{
				textView.Gravity = (GravityFlags)value;
			}
		}
	}
}
