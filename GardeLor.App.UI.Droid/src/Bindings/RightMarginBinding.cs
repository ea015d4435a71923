/*
 * Pushes a bound integer one way into a view's right margin, in pixels.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace GardeLor.App.UI.Droid.Bindings
{
    public class RightMarginBinding : MvxAndroidTargetBinding
	{

        public RightMarginBinding(View target) : base(target)
		{
		}

		public override Type TargetType => typeof(int);

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		protected override void SetValueImpl(object target, object value)
		{
            var view = target as View;
            if (view == null)
            {
                return;
            }

			int margin = (int)value;
            // If the view has no layout parameters yet, the margin is stored as a tag under
            // Resource.Id.RightMargin instead of being applied. Once parameters exist, the margin
            // is set directly if they support margins and ignored otherwise.
            if (view.LayoutParameters == null)
            {
                view.SetTag(Resource.Id.RightMargin, margin);
            }
            else
			{
				var marginLayoutParms = view.LayoutParameters as ViewGroup.MarginLayoutParams;
                if (marginLayoutParms == null)
                {
                    return;
                }

                marginLayoutParms.RightMargin = margin;
            }
		}
	}
}
