/*
 * Pushes a bound integer one way into a TextView as its maximum line count through SetMaxLines.
 * Values of any other type are ignored.
 */
using System;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings
{
	public class TextViewMaxlinesBinding : MvxAndroidTargetBinding
	{

		public TextViewMaxlinesBinding(TextView target) : base(target)
		{
		}

		public override Type TargetType => typeof(int);

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		protected override void SetValueImpl(object target, object value)
		{
			var textView = target as TextView;
			if (textView != null && value is int)
			{
				textView.SetMaxLines((int)value);
			}
		}
	}
}
