/*
 * Edits a time-of-day text through a TimePickerFragment. ShowPicker parses the current text with
 * the time_format string resource, or with "h:mm tt" when no resources are reachable. It opens the
 * picker at that time, or at the current local time when parsing fails. The nested TimeSetListener
 * writes the chosen hour and minute back in the same format and calls NotifyValueSet; closing
 * without a choice goes to NotifyDismiss.
 */
using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.Fragment.App;
using NodaTime;
using NodaTime.Text;
using GardeLor.App.Core.Shared;
using System;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace GardeLor.App.UI.Droid.Controls
{
    public class TimeEditText : DialogEditTextBase
    {
        protected override int BrickBeforeIcon { get; } = Resource.Drawable.element_timestamp_picker;

        public TimeEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void ShowPicker()
        {
            var result = LocalTimePattern.CreateWithCurrentCulture(Context?.Resources?.GetText(Resource.String.time_format) ?? "h:mm tt").Parse(Text);
            LocalTime today = GetCurrentTime();
            result.TryGetValue(today, out LocalTime localTime);

            DialogFragment picker = new TimePickerFragment(new TimeSetListener(this, NotifyValueSet), localTime, NotifyDismiss);
            // The context is cast directly to FragmentActivity to reach its fragment manager.
            picker.Show(((FragmentActivity) Context)?.SupportFragmentManager, "timePicker");
        }

        private LocalTime GetCurrentTime()
        {
            Instant systemTime = SystemClock.Instance.Now();
            var timeZone = DateTimeZoneProviders.Tzdb.GetSystemDefault();
            return systemTime.InZone(timeZone).TimeOfDay;
        }

        private class TimeSetListener : Java.Lang.Object, TimePickerDialog.IOnTimeSetListener
        {
            private readonly TimeEditText timeEditText;
            private readonly Action valueSetAction;

            public TimeSetListener(TimeEditText timeEditText, Action valueSetAction)
            {
                this.timeEditText = timeEditText;
                this.valueSetAction = valueSetAction;
            }

            public void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute)
            {
                var pattern = timeEditText.Context?.Resources?.GetText(Resource.String.time_format);
                // Seconds are dropped because the picker supplies only hour and minute.
                timeEditText.Text = new LocalTime(hourOfDay, minute).ToString(pattern,null);
                valueSetAction();
            }
        }
    }
}
