/*
 * Presents a timestamp brick. Two commands set the module's timestamp to now or clear it. Several
 * read-only strings format the stored offset date-time for display, using patterns from the
 * localized resources and the current culture. Every formatted property returns null when no
 * timestamp is stored, except TimeString, which still fills its template.
 */
using System;
using System.Globalization;
using MvvmCross.Commands;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.BrickViewModelCollection;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "Timestamp")]
    public class TimestampBrickViewModel : AbstractBrickViewModel<TimestampBrickModule, TimestampBrick>
    {
        private MvxCommand timestampCommand;
        private MvxCommand resetBrickCommand;

        public TimestampBrickViewModel(
            TimestampBrickModule brickModule
            ) : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException("brickModule");
            }
        }

        /// <summary>
        /// Both commands are created on first use and bound directly to the module's methods, so
        /// executing them changes the module itself.
        /// </summary>
        public MvxCommand TimestampCommand => this.timestampCommand ?? (this.timestampCommand = new MvxCommand(BrickModule.SetTimestampNow));
        
        public MvxCommand ResetCommand => this.resetBrickCommand ?? (this.resetBrickCommand = new MvxCommand(BrickModule.ResetBrick));

        /// <summary>
        /// Value is null when the module has no data field or the field holds no value.
        /// </summary>
        public bool IsTimestampSet => this.Value != null;
        
        public NodaTime.OffsetDateTime? Value => this.BrickModule.DataField?.Value;

        public string TimeString
        {
            get
            {
                // Uses the culture's short time pattern, for example 14:05 under a 24-hour
                // culture. With no value, string.Format inserts the null part as an empty string.
                var timePart =
                    Value
                        ?.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern, CultureInfo.CurrentCulture);
                return string.Format(AppResources.Brick_Timestamp_TimeStringFormat, timePart);
            }
        }

        public string ValueFormattedShort => Value?.ToString(AppResources.Brick_Timestamp_ShortResultPattern, CultureInfo.CurrentCulture);

        public string ValueFormattedLong => Value?.ToString(AppResources.Brick_Timestamp_LongResultPattern, CultureInfo.CurrentCulture);

        /// <summary>
        /// A resource string serves as the format pattern here too, so the resource alone decides
        /// what the hint shows.
        /// </summary>
        public string TimeZoneHint => Value?.ToString(AppResources.Brick_Timestamp_TimeZoneHint, CultureInfo.CurrentCulture);

        public string ReplaceTimestampText => AppResources.Brick_Timestamp_Replace;

        public string ResetTimestampText => AppResources.Brick_Timestamp_Delete;

        public string TimestampCommandTitle => AppResources.TimestampBrick_SetTimestampNow_Title;
    }
}
