/*
 * Binds a Selection value two ways to an EditTextWithBindableSelection. SetValueImpl assigns
 * source values to the control's Selection property. After SubscribeToEvents, the control's
 * SelectionChanged event pushes each new selection back through FireValueChanged. Values that are
 * not a Selection are ignored, and Dispose detaches the handler only if it was attached.
 */
using System;
using Android.App;
using Android.Views.InputMethods;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using static GardeLor.App.Core.Services.BrickModules.InputBrickModule;
using GardeLor.App.UI.Droid.Controls;

namespace GardeLor.App.UI.Droid.Bindings;

public class SelectionBinding : MvxAndroidTargetBinding
{
    private bool _subscribed;

    public SelectionBinding(EditTextWithBindableSelection editText) : base(editText)
    {
    }

    /// <summary>
    /// Returns null when the target is not an EditTextWithBindableSelection, and every method
    /// checks for this before using it.
    /// </summary>
    private EditTextWithBindableSelection EditText => this.Target as EditTextWithBindableSelection;

    public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

    public override Type TargetType => typeof(Selection);

    protected override void SetValueImpl(object target, object value)
    {
        if (this.EditText == null || !(value is Selection))
        {
            return;
        }

        var selection = (Selection)value;
        this.EditText.Selection = selection;
    }

    public override void SubscribeToEvents()
    {
        if (this.EditText == null)
        {
            return;
        }

        this.EditText.SelectionChanged += this.EditTextOnSelectionChanged;
        _subscribed = true;
    }

    private void EditTextOnSelectionChanged(Selection selection)
    {
        this.FireValueChanged(selection);
    }

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);

        if (!isDisposing || !(_subscribed) || this.EditText == null)
        {
            return;
        }

        this.EditText.SelectionChanged -= this.EditTextOnSelectionChanged;
        _subscribed = false;
    }
}
