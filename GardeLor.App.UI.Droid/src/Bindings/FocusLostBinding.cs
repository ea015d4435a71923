/*
 * Runs a bound ICommand, with a null parameter, when an EditText loses focus. The focus handler is
 * attached in the constructor rather than in SubscribeToEvents. SetValueImpl only stores the
 * command, so focus changes before a command is bound do nothing.
 */
using System;
using System.Windows.Input;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using View = Android.Views.View;

namespace GardeLor.App.UI.Droid.Bindings;

public class FocusLostBinding : MvxAndroidTargetBinding
{
    private bool _subscribed;
    private ICommand _command;

    private EditText TextField => Target as EditText;

    public FocusLostBinding(EditText textField) : base(textField)
    {
        textField.FocusChange += this.HandleEditTextFocusChange;
        _subscribed = true;
    }

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    public override Type TargetType => typeof(ICommand);

    private void HandleEditTextFocusChange(object sender, View.FocusChangeEventArgs args)
    {
        if (_command == null)
        {
            return;
        }

        // CanExecute is checked on every focus change, gained or lost, before the focus direction
        // is tested.
        if (!_command.CanExecute(null))
        {
            return;
        }

        if (args.HasFocus) // execute only @ focus lost
        {
            return;
        }

        _command.Execute(null);
    }

    protected override void SetValueImpl(object target, object value)
    {
        _command = value as ICommand;
    }

    protected override void Dispose(bool isDisposing)
    {
        // _subscribed stops the handler from being removed twice if Dispose runs more than once.
        if (isDisposing && TextField != null && _subscribed)
        {
            TextField.FocusChange -= this.HandleEditTextFocusChange;
            _subscribed = false;
        }

        base.Dispose(isDisposing);
    }
}
