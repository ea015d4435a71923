/*
 * Makes a view open the phone dialer for a bound number string. SetValueImpl stores the number and
 * makes the view clickable only when the number is non-empty. The click handler, attached through
 * a weak subscription in the constructor, starts an ACTION_DIAL intent with a tel: URI, which
 * fills in the dialer without placing the call.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.WeakSubscription;

namespace GardeLor.App.UI.Droid.Bindings;

public class PhoneNumberBinding : MvxAndroidTargetBinding<View, string>
{
	private string _phoneNumberString;
	private IDisposable _clickSubscription;

	public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

	public PhoneNumberBinding(View target)
		: base(target)
	{
		_clickSubscription = target.WeakSubscribe(nameof(View.Click), ViewOnClick);
	}

	protected override void SetValueImpl(View view, string value)
	{
		_phoneNumberString = value;
		view.Clickable = !string.IsNullOrEmpty(_phoneNumberString);
	}

	private void ViewOnClick(object sender, EventArgs e)
	{
		if(string.IsNullOrEmpty(this._phoneNumberString))
			return;

		var callIntent = new Intent(Intent.ActionDial);
		callIntent.SetData(Android.Net.Uri.Parse("tel:" + _phoneNumberString));
		var v = Target as View;
		v.Context?.StartActivity(callIntent);
	}
	protected override void Dispose(bool isDisposing)
	{
		if (isDisposing)
		{
			// Disposing the weak subscription detaches the click handler.
			_clickSubscription?.Dispose();
			_clickSubscription = null;
		}
		
		base.Dispose(isDisposing);
	}
}
