/*
 * Pushes a bound integer one way into a SmapMenuLine's DataCount property. Null values and values
 * of any other type are ignored, so the previous count stays in place.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Bindings
{
	public class DataCountBinding : MvxAndroidTargetBinding
	{
		public DataCountBinding(SmapMenuLine target) : base(target)
		{
		}

		public override Type TargetType => typeof(int);

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		protected override void SetValueImpl(object target, object value)
		{
			var menulineView = target as SmapMenuLine;
			if (menulineView != null && value is int)
			{
				menulineView.DataCount = (int)value;
			}
		}
	}
}
