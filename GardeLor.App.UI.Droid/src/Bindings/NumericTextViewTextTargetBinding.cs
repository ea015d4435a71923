/*
 * Text binding for numeric EditText fields. It installs a DecimalSignedDigitsKeyListener to limit
 * which keys can be typed. After each edit it normalizes separators and minus signs before the
 * text flows on through the base text binding.
 */
using System;
using System.Threading;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;
using GardeLor.App.UI.Droid.Helper;

namespace GardeLor.App.UI.Droid.Bindings;

/// <summary>
/// Apply decimal separator to edit text boxes
/// </summary>
public class NumericTextViewTextTargetBinding : MvxTextViewTextTargetBinding
{
    private bool _subscribed;

    public NumericTextViewTextTargetBinding(TextView target) : base(target)
    {
    }

    public override void SubscribeToEvents()
    {
        if (TextView == null)
        {
            return;
        }
        var decimalListener = new DecimalSignedDigitsKeyListener();
        TextView.KeyListener = decimalListener;
        TextView.AfterTextChanged += EditTextOnAfterTextChanged;
        _subscribed = true;
        base.SubscribeToEvents();
    }

    private void EditTextOnAfterTextChanged(object sender, AfterTextChangedEventArgs e)
    {
        // Text is rewritten only when it contains the culture's group separator or a minus that
        // follows another minus, a comma or a period; otherwise the handler returns at once. This
        // early return also ends the second call caused by setting TextView.Text below.
        var enteredText = e.Editable?.ToString() ?? string.Empty;

        var numberFormatInfo = Thread.CurrentThread.CurrentUICulture.NumberFormat;
        if (
            !enteredText.Contains(numberFormatInfo.NumberGroupSeparator)
            && !enteredText.Contains("--")
            && !enteredText.Contains(",-")
            && !enteredText.Contains(".-")
           )
        {
            return;
        }

        var index = Selection.GetSelectionEnd(e.Editable);

        // With a culture whose group separator is "," and decimal separator is ".", "1,5" becomes
        // "1.5", and "1.-" becomes "1-".
        var text = enteredText.Replace(numberFormatInfo.NumberGroupSeparator, numberFormatInfo.NumberDecimalSeparator);

        text = text.Replace(",-", "-").Replace(".-", "-").Replace("--", "-");

        TextView.Text = text;

        // The replacements can shorten the text, so the caret position saved before them is
        // clamped to the new length. A position of -1 means there was no selection, and nothing is
        // restored.
        if (index > text.Length)
        {
            index = text.Length;
        }

        if (index != -1)
        {
            Selection.SetSelection(TextView.EditableText, index);
        }
    }

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);

        if (!isDisposing || !_subscribed || TextView == null)
        {
            return;
        }

        TextView.AfterTextChanged -= EditTextOnAfterTextChanged;
        _subscribed = false;
    }
}
