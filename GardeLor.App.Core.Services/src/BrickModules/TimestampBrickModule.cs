/*
 * Gives a form brick a timestamp on request and can clear it again. Each call of SetTimestampNow
 * replaces the whole data field with a new one stamped with this brick's id. ResetBrick drops the
 * field. Validation goes through a validator that is built for this module.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;
using NodaTime;

namespace GardeLor.App.Core.Services.BrickModules
{
    /// <summary>
    /// Records the moment the user taps the brick, with the device's offset, so the stored time
    /// stays unambiguous.
    /// </summary>
    [Service(typeof(IBrickModule), "Timestamp", ServiceBehaviour.NewInstance)]
    public class TimestampBrickModule : AbstractBrickModule<TimestampBrick, SingleOffsetDateTimeDataField>
    {
        private readonly IClock clock;
        private readonly IDateTimeZoneProvider dateTimeZoneProvider;

        public TimestampBrickModule(
            TimestampBrick brick,
            IDataField dataField,
            IContainerModule parent,
            IClock clock,
            IDateTimeZoneProvider dateTimeZoneProvider)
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

            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
            this.dateTimeZoneProvider = dateTimeZoneProvider ?? throw new ArgumentNullException(nameof(dateTimeZoneProvider));
        }

        public void SetTimestampNow()
        {
            // A new field object replaces the old one instead of changing its value. The offset
            // comes from the system default zone at that instant, so one zone can give different
            // offsets on either side of a daylight-saving change.
            DataField = new SingleOffsetDateTimeDataField(BrickId)
            {
                Value = clock.GetCurrentInstant().InZone(dateTimeZoneProvider.GetSystemDefault()).ToOffsetDateTime()
            };
        }

        public void ResetBrick()
        {
            // Clearing removes the field object itself, not only its value.
            DataField = null;
        }

        protected override IModuleValidator CreateNewValidator()
        {
            // Each call builds a new validator that is bound to this module.
            return new TimestampBrickModuleValidator(this);
        }
    }
}
