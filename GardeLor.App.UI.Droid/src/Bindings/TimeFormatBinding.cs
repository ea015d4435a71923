/*
 * Binds a nullable NodaTime LocalTime two ways to a TextView as formatted text. The pattern is
 * read once from the time_format_string resource, with "h:mm tt" as the fallback. It is used both
 * to format values from the source and to parse the text after each edit.
 */
using System;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using NodaTime;
using NodaTime.Text;

namespace GardeLor.App.UI.Droid.Bindings;

public class TimeFormatBinding : MvxTextViewTextTargetBinding
{
	private bool _subscribed;
	private readonly string formatPattern;

	public TimeFormatBinding(TextView target) :
		base(target)
	{
		formatPattern = TextView.Context?.Resources?.GetText(Resource.String.time_format_string) ?? "h:mm tt";
	}

	public override void SubscribeToEvents()
	{
		TextView.AfterTextChanged += EditTextOnAfterChanged;
		_subscribed = true;
	}

	private void EditTextOnAfterChanged(object sender, AfterTextChangedEventArgs e)
	{
		// Text that fails to parse with the current culture, including an empty field, pushes null
		// to the source.
		var parseResult = LocalTimePattern.CreateWithCurrentCulture(formatPattern).Parse(TextView.Text);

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
		var txtView = (TextView)target;
		// The source value must be a LocalTime or null; a boxed LocalTime unboxes to LocalTime?,
		// and null clears the field.
		LocalTime? value = (LocalTime?)toSet;
		
		if (value == null)
		{
			txtView.Text = string.Empty;
		}
		else
		{
			txtView.Text = value.Value.ToString(formatPattern, null);
		}
	}

	public override Type TargetType => typeof(LocalTime?);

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
