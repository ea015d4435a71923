/*
 * Pushes a bound integer one way into an ImageView, where it is used as a drawable resource id.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

// ReSharper disable once CheckNamespace
namespace GardeLor.App.UI.Droid.Bindings
{
	public class MvxCompatImageViewDrawableTargetBinding : MvxAndroidTargetBinding<ImageView, int>
	{
		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		public MvxCompatImageViewDrawableTargetBinding(ImageView imageView)
            : base(imageView)
        {
        }

        protected override void SetValueImpl(ImageView target, int value)
        {
	        ImageView image = target;
            // Zero means no image and clears the drawable. Any other value, such as an id from
            // Resource.Drawable, is loaded with SetImageResource.
            if (value == 0)
            {
				image.SetImageDrawable(null);
            }
            else
			{
				image.SetImageResource(value);
            }
        }
	}
}
