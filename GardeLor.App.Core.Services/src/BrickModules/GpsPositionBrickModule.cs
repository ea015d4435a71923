/*
 * Gets a GPS fix on request and stores it, rounded, in a position data field, with a local-offset
 * timestamp when the brick asks for one. GetCurrentPosition subscribes to the location service
 * with a fixed accuracy and timeout. IsBusy is true while that subscription runs. Success replaces
 * the data field. Errors and cancellation set WasCanceledLately instead. CancelPosition, clearing
 * the data field and Dispose all end a pending request by disposing the stored subscription.
 */
using System;
using System.Reactive.Linq;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickWorker.Location;
using GardeLor.App.Core.Services.Validators;
using NodaTime;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.BrickModules
{
    [Service(typeof(IBrickModule), "GpsPosition", ServiceBehaviour.NewInstance)]
    public sealed class GpsPositionBrickModule : AbstractBrickModule<GpsPositionBrick, GpsPositionDataField>, IDisposable
    {
        /// <summary>
        /// Passed to the location service together with Timeout on each request.
        /// </summary>
        private const int Accuracy = 25;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);
        private readonly ILocationService locationService;
        private readonly IDateTimeZoneProvider dateTimeZoneProvider;
        private readonly IClock clock;
        private readonly ILogService logger;
        private bool isBusy;
        private IDisposable locationSubscription;

        public GpsPositionBrickModule(
            GpsPositionBrick brick,
            IDataField dataField,
            IContainerModule parent,
            ILocationService locationService,
            IDateTimeZoneProvider dateTimeZoneProvider,
            IClock clock,
            ILogService logger)
            : base(brick, dataField, parent)
        {
            if (brick is null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent is null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (locationService is null)
            {
                throw new ArgumentNullException(nameof(locationService));
            }

            if (dateTimeZoneProvider is null)
            {
                throw new ArgumentNullException(nameof(dateTimeZoneProvider));
            }

            if (clock is null)
            {
                throw new ArgumentNullException(nameof(clock));
            }

            if (logger is null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.locationService = locationService;
            this.dateTimeZoneProvider = dateTimeZoneProvider;
            this.clock = clock;
            this.logger = logger;
        }

        public bool IsBusy
        {
            get => isBusy;
            // Raises the module-changed notification only on a real change, so repeated
            // assignments do not cause redundant updates.
            private set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;
                OnBrickModuleChanged();
            }
        }

        public bool WasCanceledLately { get; private set; }

        public void GetCurrentPosition()
        {
            // A second request while one is pending is ignored, so only one subscription runs at a
            // time.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            locationSubscription = locationService
                .Locate(Accuracy, Timeout)
                .Finally(() => IsBusy = false)
                .Subscribe(OnLocationSuccess, OnLocationError);
        }

        public void CancelPosition()
        {
            WasCanceledLately = true;
            locationSubscription?.Dispose();
        }

        public void ResetBrick() => DataField = null;

        protected override IModuleValidator CreateNewValidator() => new GpsPositionBrickModuleValidator(this);

        /// <summary>
        /// Cancels any pending fix, then clears the flag so that clearing the field is not reported
        /// as a cancellation.
        /// </summary>
        protected override void DataFieldCleared()
        {
            CancelPosition();
            WasCanceledLately = false;
        }

        private void OnLocationSuccess(MvvmCross.Plugin.Location.MvxGeoLocation location)
        {
            // Coordinates are rounded to five decimal places, so 47.1234567 becomes 47.12346.
            DataField = new GpsPositionDataField(BrickId)
            {
                Latitude = Math.Round(location.Coordinates.Latitude, 5),
                Longitude = Math.Round(location.Coordinates.Longitude, 5),
                Timestamp = Brick.RecordTimestamp ? GenerateTimestamp() : default(OffsetDateTime?)
            };
            WasCanceledLately = false;
        }

        private void OnLocationError(Exception exception)
        {
            WasCanceledLately = true;
            // Location failures and timeouts only set the canceled flag. Any other exception is
            // also logged.
            if (exception is MvxLocationException || exception is TimeoutException)
            {
                return;
            }

            if (exception is InvalidLocationException)
            {
                logger.Error(exception);
            }
            else
            {
                logger.Error(exception);
            }
        }

        private OffsetDateTime GenerateTimestamp()
        {
            var now = clock.Now();

            // The local zone's offset is taken at the current instant, so daylight-saving changes
            // are reflected in the stored timestamp.
            var utcOffset = dateTimeZoneProvider.LocalTimezone().GetUtcOffset(now);
            var offsetDateTime = now.WithOffset(utcOffset);

            return offsetDateTime;
        }

        public void Dispose() => locationSubscription?.Dispose();
    }
}
