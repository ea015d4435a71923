/*
 * Wraps a text field whose date text is edited through a Material date picker. ShowPicker parses
 * the current text with DatePattern, falling back to today's local date, and hands that date to
 * the picker as UTC-midnight milliseconds. The control registers itself for the picker's positive,
 * dismiss and cancel callbacks. A confirmed selection is formatted back with the same DatePattern
 * and reported through NotifyValueSet, while dismiss and cancel both go to NotifyDismiss.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using AndroidX.Fragment.App;
using Google.Android.Material.DatePicker;
using NodaTime;
using NodaTime.Text;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.UI.Droid.Services;

namespace GardeLor.App.UI.Droid.Controls
{
    public class DateEditText : DialogEditTextBase,
        IMaterialPickerOnPositiveButtonClickListener, 
        IDialogInterfaceOnDismissListener,
        IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// With ShowShortDate off this is the culture's standard short pattern "d". With it on, the
        /// culture's short pattern has its four-digit year cut to two, so "dd/MM/yyyy" becomes
        /// "dd/MM/yy". Parsing and formatting both use this pattern, so text keeps the same shape
        /// when it goes through the picker.
        /// </summary>
        internal string DatePattern
        {
            get
            {
                if (!ShowShortDate)
                    return "d";
                return CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy");
            }
        }

        protected override int BrickBeforeIcon { get; } = Resource.Drawable.element_date_picker;

        public DateEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool ShowShortDate { get; set; }
        public string DialogTitle { get; set; }

        public override void ShowPicker()
        {
            MaterialDatePicker.Builder builder = MaterialDatePicker.Builder.DatePicker();
            var result = LocalDatePattern.CreateWithCurrentCulture(DatePattern).Parse(Text);
            LocalDate today = GetToday();
            // When the text does not parse under DatePattern, TryGetValue yields today as the
            // failure value, so the picker opens on the current day.
            result.TryGetValue(today, out LocalDate localDate);

            var date = localDate.AtStartOfDayInZone(DateTimeZone.Utc).ToInstant();
            builder.SetSelection((Java.Lang.Object) date.ToUnixTimeMilliseconds());
            if (!string.IsNullOrWhiteSpace(DialogTitle))
            {
                builder.SetTitleText(DialogTitle);
            }

            MaterialDatePicker picker = builder.Build();
            picker.AddOnPositiveButtonClickListener(this);
            picker.AddOnDismissListener(this);
            picker.AddOnCancelListener(this);
            // The fragment manager is taken from the hosting context only when that context is a
            // FragmentActivity.
            picker.Show((Context as FragmentActivity)?.SupportFragmentManager, "datePicker");
        }

        private LocalDate GetToday()
        {
            Instant systemTime = SystemClock.Instance.Now();
            var timeZone = DateTimeZoneProviders.Tzdb.GetSystemDefault();
            return systemTime.InZone(timeZone).Date;
        }

        public void OnPositiveButtonClick(Java.Lang.Object p0)
        {
            if (!(p0 is Java.Lang.Long millis)) return;

            // The selection is UTC midnight milliseconds, so it is read back in UTC; any selection
            // other than a Java Long is ignored.
            LocalDate localDate = Instant.FromUnixTimeMilliseconds(millis.LongValue()).InZone(DateTimeZone.Utc).LocalDateTime.Date;
            Text = localDate.ToString(DatePattern, null);
            NotifyValueSet();
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            NotifyDismiss();
        }

        public void OnCancel(IDialogInterface dialog)
        {
            NotifyDismiss();
        }

    }
}
