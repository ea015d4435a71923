/*
 * Presents a GPS position brick to the view: capture, cancel and reset commands call the brick
 * module directly, and display state comes from the module's busy flag, its cancel flag and its
 * current data field. Coordinates are shown as degrees, minutes and seconds with hemisphere
 * letters. The hint text picks one of four resource strings and may append the formatted
 * timestamp. A map link is built from the raw latitude and longitude. Every value is read from the
 * module on demand, so nothing here is cached except the lazily created commands.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Acr.UserDialogs;
using MvvmCross.Commands;
using NodaTime;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Runtime.Attributes;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "GpsPosition")]
    public class GpsPositionBrickViewModel : AbstractBrickViewModel<GpsPositionBrickModule, GpsPositionBrick>
    {
        /// <summary>
        /// Command fields start null and are filled on first access of the matching property, then
        /// reused.
        /// </summary>
        private MvxCommand getCurrentPositionCommand;
        private MvxCommand cancelPositionCommand;
        private MvxCommand resetBrickCommand;

        public GpsPositionBrickViewModel(GpsPositionBrickModule brickModule)
            : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }
        }
        
        /// <summary>
        /// Created once and cached, so every binding gets the same command instance.
        /// </summary>
        public MvxCommand GetCurrentPositionCommand => getCurrentPositionCommand ?? (getCurrentPositionCommand = new MvxCommand(BrickModule.GetCurrentPosition));

        public MvxCommand CancelPositionCommand => cancelPositionCommand ?? (cancelPositionCommand = new MvxCommand(BrickModule.CancelPosition));

        public MvxCommand ResetCommand => resetBrickCommand ?? (resetBrickCommand = new MvxCommand(BrickModule.ResetBrick));

        public bool IsBusy => BrickModule.IsBusy;

        private GpsPositionDataField? DataField => BrickModule.DataField;
  
        /// <summary>
        /// The attribute tells the compiler that DataField is non-null when this is true, which
        /// lets GetValueFormatted read it without further null checks.
        /// </summary>
        [MemberNotNullWhen(true, nameof(DataField))]
        public bool IsGpsPositionSet => DataField != null;

        public bool WasCanceledLately => BrickModule.WasCanceledLately;
        
        /// <summary>
        /// While a capture is running, both this flag and IsSetAndInactive are false, which leaves
        /// the view free to show a progress state instead.
        /// </summary>
        public bool IsUnsetAndInactive => !IsGpsPositionSet && !IsBusy;

        public bool IsSetAndInactive => IsGpsPositionSet && !IsBusy;

        public double? Latitude => DataField?.Latitude;

        public double? Longitude => DataField?.Longitude;

        public bool HasTimeStamp => Brick.RecordTimestamp;
        
        [Localizable(false)]
        public string TimeStampFormatted
        {
            get
            {
                // With no timestamp the result is an empty string, which the hint appends as
                // nothing.
                if (!RecordedTimestamp.HasValue)
                {
                    return string.Empty;
                }

                return string.Format(
                        AppResources.GpsPositionBrickViewModel_TimeStamp,
                        RecordedTimestamp)
                    .Replace(' ', '\u00A0')
                    .Replace(",\u00A0", ", ");
            }
        }

        public OffsetDateTime? RecordedTimestamp => DataField?.Timestamp;

        public string ValueFormatted => GetValueFormatted();

        private string GetValueFormatted()
        {
            if (!IsGpsPositionSet)
            {
                return string.Empty;
            }

            var gps = DataField;

            double lat = gps.Latitude;
            double lon = gps.Longitude;

            // Example: latitude -33.5 gives degrees 33, minutes 30 and seconds 0.0, so it reads
            // "33°30′0.0″S". A space then separates it from the longitude part.
            return FormatCoordinateAsDMS(lat) + GetLatitudeSuffix(lat) + " " + FormatCoordinateAsDMS(lon) + GetLongitudeSuffix(lon);
        }
        
        /// <summary>
        /// Chooses by two conditions: whether the last capture was canceled, and whether a
        /// timestamp exists. Only the two variants that have a timestamp append TimeStampFormatted.
        /// </summary>
        public string Hint =>
            WasCanceledLately
                ? RecordedTimestamp != null
                    ? AppResources.GpsPositionBrickViewModel_Hint_Value_Error + TimeStampFormatted
                    : AppResources.GpsPositionBrickViewModel_Hint_NoValue_Error
                : RecordedTimestamp != null
                    ? AppResources.GpsPositionBrickViewModel_Hint_Value + TimeStampFormatted
                    : AppResources.GpsPositionBrickViewModel_Hint_NoValue;

        public string OpenInMapButtonText => AppResources.GpsPositionBrick_OpenInMapButton_Text;

        public string UpdatePositionButtonText => AppResources.GpsPositionBrickViewModel_UpdatePositionButton_Text;
               
        public string CancelPositionPopupText => AppResources.GpsPositionBrickViewModel_CancelPositionPopup_Text;

        public string ResetPositionButtonText => AppResources.GpsPositionBrickViewModel_ResetPositionButton_Text;

        public string DeterminePositionButtonText => AppResources.GpsPositionBrickViewModel_CapturePositionButton_Text;

        public string DeterminingPositionText => AppResources.GpsPositionBrickViewModel_CapturingPosition_Text;

        public string DeterminingPositionFailedText => AppResources.GpsPositionBrickViewModel_PositionCapturingFailed_Text;

        public string CancelDeterminingPositionText => AppResources.GpsPositionBrickViewModel_CapturingPosition_Cancel_Text;

        public AlertConfig CantOpenMapAlertConfig => Messages.CantOpenMap;

        /// <summary>
        /// Invariant formatting keeps '.' as the decimal separator in any culture, so the query
        /// stays valid. The result is null when no position is set.
        /// </summary>
        public Uri GoogleMapsUri => IsGpsPositionSet ? new Uri(FormattableString.Invariant($"https://google.com/maps/?q={Latitude},{Longitude}")) : null;

        private static string GetLatitudeSuffix(double latitude)
        {
            // Zero counts as north, and zero longitude counts as east.
            return latitude < 0 ? "S" : "N";
        }

        private static string GetLongitudeSuffix(double longitude)
        {
            return longitude < 0 ? "W" : "E";
        }

        [Localizable(false)]
        private static string FormatCoordinateAsDMS(double coordinate)
        {
            // The helpers work on the absolute value; the sign survives only in the hemisphere
            // suffix.
            int degrees = ExtractDegrees(coordinate);
            int minutes = ExtractMinutes(coordinate);
            double seconds = ExtractSeconds(coordinate);

            // Minutes are padded to two digits and seconds get one decimal place.
            return string.Format("{0}°{1:D2}′{2:F1}″", degrees, minutes, seconds);
        }

        private static int ExtractDegrees(double value)
        {
            // Math.Abs comes before the cast, so -12.7 gives 12 rather than -12.
            return (int)Math.Abs(value);
        }

        private static int ExtractMinutes(double value)
        {
            value = Math.Abs(value);

            // The fractional degrees are scaled to minutes and truncated, e.g. 12.75 gives 0.75 ×
            // 60 = 45.
            return (int)((value - ExtractDegrees(value)) * 60.0);
        }

        private static double ExtractSeconds(double value)
        {
            value = Math.Abs(value);

            // The remainder left after whole minutes is scaled to seconds. For example, 12.7525
            // gives 45.15 minutes, so 0.15 × 60 ≈ 9.0 seconds, subject to floating-point rounding.
            return (((value - ExtractDegrees(value)) * 60.0) - ExtractMinutes(value)) * 60.0;
        }
    }
}
