/*
 * Replaces the stock MvxSpinner selected-item binding with one that remembers, in _currentValue,
 * the last value it set or reported. Source values select their position in the adapter, and a
 * null source value selects the first position. User selections are pushed back to the source only
 * when they differ from the remembered value.
 */
using System;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Binding.Views;

// ReSharper disable once CheckNamespace
namespace GardeLor.App.UI.Droid.Bindings
{
    public class SpinnerPlaceholderSelectedItemBinding : MvxSpinnerSelectedItemBinding
    {
        /// <summary>
        /// Shared by both directions, so the ItemSelected event that follows a SetSelection call is
        /// recognized as an echo and is not sent back to the source.
        /// </summary>
        private object _currentValue;
        private bool _subscribed;
        
        public SpinnerPlaceholderSelectedItemBinding(MvxSpinner spinner) : base(spinner)
        {
        }

        private void SpinnerItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = this.Spinner;
            
            if (spinner == null)
            {
                return;
            }

            var newValue = spinner.Adapter.GetRawItem(e.Position);
            // Example: after SetValueImpl stores "B" and selects its position, the event that
            // follows reads "B", which equals _currentValue, so nothing is fired.
            var valueHasChanged = newValue == null 
                ? _currentValue != null
                : !newValue.Equals(_currentValue);
            
            if (!valueHasChanged)
            {
                return;
            }
            
            _currentValue = newValue;
            this.FireValueChanged(newValue);
        }

        protected override void SetValueImpl(object target, object value)
        {
            var spinner = (MvxSpinner) target;
            
            if (value == null)
            {   
                _currentValue = null;
                // Position 0 is selected for null. If the adapter's raw item at that position is
                // null, the selection event that follows fires nothing.
                spinner.SetSelection(0);
                return;
            }
            
            
            if (!value.Equals(_currentValue))
            {
                var position = spinner.Adapter.GetPosition(value);
                // A value not found in the adapter is logged, and both the selection and
                // _currentValue stay unchanged.
                if (position < 0)
                {
                    MvxBindingLog.Warning("Value not found for spinner {0}", value.ToString());
                    return;
                }

                _currentValue = value;
                spinner.SetSelection(position);
            }
        }

        public override void SubscribeToEvents()
        {
            var spinner = this.Spinner;
            
            if (spinner == null)
            {
                return;
            }

            spinner.ItemSelected += this.SpinnerItemSelected;
            _subscribed = true;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var spinner = Spinner;
                if (spinner != null && _subscribed)
                {
                    spinner.ItemSelected -= this.SpinnerItemSelected;
                    _subscribed = false;
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
