/*
 * Binds a nullable NodaTime LocalDate two ways to a DateEditText, formatting and parsing with the
 * control's own DatePattern. Values from the view model are written as text, and every text change
 * is parsed back and pushed to the source. Dispose removes the text-change handler only if
 * SubscribeToEvents added it.
 */
using System;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.WeakSubscription;
using NodaTime;
using NodaTime.Text;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Bindings;

public class DateFormatBinding : MvxTextViewTextTargetBinding
{
	private bool _subscribed;

	public DateFormatBinding(DateEditText target) :
		base(target)
	{}

	public override void SubscribeToEvents()
	{
		TextView.AfterTextChanged += EditTextOnAfterChanged;
		_subscribed = true;
	}

	private void EditTextOnAfterChanged(object sender, AfterTextChangedEventArgs e)
	{
		var textView = (DateEditText)TextView;
		var text = textView.Text;
		if (text == null)
		{
			FireValueChanged(null);
			return;
		}

		// Partial or invalid input, such as a half-typed date, fails to parse and pushes null to
		// the source rather than the last good date.
		var parseResult = LocalDatePattern.CreateWithCurrentCulture(textView.DatePattern).Parse(text);

		if (parseResult.Success)
		{
			FireValueChanged(parseResult.Value);
		}
		else
		{
			FireValueChanged(null);
		}
	}

	protected override void SetValueImpl(object target, object toSet)
	{
		var txtView = (DateEditText)target;

		if (toSet == null)
		{
			txtView.Text = string.Empty;
			return;
		}

		var value = (LocalDate)toSet;

		// The default LocalDate is shown as an empty field, the same as null.
		if (value.Equals(default(LocalDate)))
		{
			txtView.Text = string.Empty;
		}
		else
		{
			txtView.Text = value.ToString(txtView.DatePattern, null);
		}
	}

	public override Type TargetType => typeof(LocalDate);

	protected override void Dispose(bool isDisposing)
	{
		base.Dispose(isDisposing);

		if (!isDisposing || !_subscribed || TextView == null)
		{
			return;
		}

		TextView.AfterTextChanged -= EditTextOnAfterChanged;
		_subscribed = false;
	}
}
