/*
 * Holds a date, a time or both for a date brick and keeps the module's data field in step with
 * them. The constructor picks one helper by the brick's DateMode. The helper keeps a reference
 * back to this module, reads Date and Time from it to build a field, and splits an incoming field
 * into a (Time, Date) pair. Each setter that changes a value validates and then replaces DataField
 * with the helper's result. That result is null when the parts the mode needs are not all set. The
 * retriever methods read back from DataField, not from the cached date and time.
 */
using System;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Definition.Logic.Values;
using GardeLor.App.Core.Services.Validators;
using GardeLor.App.Core.Shared.IoC;
using NodaTime;

namespace GardeLor.App.Core.Services.BrickModules.DateBrick
{
    [Service(typeof(IBrickModule), "Date", ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class DateBrickModule : AbstractBrickModule<Model.Definition.DateBrick, IDataField>, IValueRetriever<AnyDateTime>,
        IValueRetriever<LocalDateTime?>, IValueRetriever<LocalDate?>, IValueRetriever<LocalTime?>
    {
        private readonly IDateDataFieldHelper dataFieldHelper;
        private LocalDate? date;
        private LocalTime? time;

        public DateBrickModule(Model.Definition.DateBrick brick, IDataField dataField, IContainerModule parent)
            : base(brick, dataField, parent)
        {
            if (brick == null)
            {
                throw new ArgumentNullException(nameof(brick));
            }

            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // The helper must exist before the field is read, since it alone knows the layout for
            // this mode. It returns the pair as (Time, Date), which matches the deconstruction
            // order.
            this.dataFieldHelper = this.CreateHelper();
            if (dataField != null) 
            {
                (this.time, this.date) = this.dataFieldHelper.ReadFromDataField(dataField);
            }
        }

        public LocalDate? Date
        {
            get { return this.date; }
            set
            {
                // Equal values return early, so no validation runs and DataField is not rebuilt.
                if (this.date == value)
                {
                    return;
                }

                this.date = value;
                this.SetDataField();
            }
        }

        public LocalTime? Time
        {
            get { return this.time; }
            set
            {
                if (this.time == value)
                {
                    return;
                }

                if (value == null)
                {
                    this.time = null;
                }
                else
                {
                    var newValue = value.Value;
                    // Seconds and smaller units are dropped, so 14:35:50 is stored as 14:35. The
                    // equality check above runs before this truncation, so setting 14:35:50 over a
                    // stored 14:35 still rebuilds the field.
                    this.time = new LocalTime(newValue.Hour, newValue.Minute);
                }

                this.SetDataField();
            }
        }

        public void ClearDateTime()
        { 
            this.date = null;
            this.time = null;
            // Unlike the setters, this skips validation and assigns a null field directly.
            DataField = null;
        }

        public void SetDateTime(LocalDateTime dateTime)
        {
            this.date = dateTime.Date;
            // Truncated to hours and minutes like the Time setter; both parts are replaced before
            // the single rebuild.
            this.time = new(dateTime.TimeOfDay.Hour, dateTime.TimeOfDay.Minute);
            this.SetDataField();
        }

        protected override IModuleValidator CreateNewValidator()
        {
            return new DateBrickModuleValidator(this);
        }
        
        protected override void DataFieldCleared()
        {
            // Empties the cached parts so Date and Time stop reporting values that DataField no
            // longer holds.
            this.date = null;
            this.time = null;
        }

        private IDateDataFieldHelper CreateHelper()
        {
            switch (this.Brick.DateMode)
            {
                case Model.Definition.DateBrick.ModeEnum.Date:
                    return new SingleDateDataFieldHelper(this);

                case Model.Definition.DateBrick.ModeEnum.Time:
                    return new SingleTimeDataFieldHelper(this);

                case Model.Definition.DateBrick.ModeEnum.DateTime:
                    return new SingleLocalDateTimeDataFieldHelper(this);

                default:
                    // Any other mode makes construction fail.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetDataField()
        {
            // Validate is called after the date or time has changed and before DataField is
            // replaced.
            this.Validate();
            this.DataField = this.dataFieldHelper.CreateDataField();
        }

        #region IValueRetriever<AnyDateTime>
        public AnyDateTime GetValue()
        {
            // Maps whichever concrete field is present to AnyDateTime; a null field or a field of
            // another type gives null.
            return this.DataField switch
            {
                SingleLocalDateTimeDataField singleLocalDateTimeDataField => new(singleLocalDateTimeDataField.Value),
                SingleDateDataField singleDateDataField => new(singleDateDataField.Value),
                SingleTimeDataField singleTimeDataField => new(singleTimeDataField.Value),
                _ => null
            };
        }
        #endregion

        LocalDateTime? IValueRetriever<LocalDateTime?>.GetValue()
        {
            // Gives null unless the field is a SingleLocalDateTimeDataField, so fields built in
            // Date or Time mode yield null here. The two methods below follow the same rule for
            // their own types.
            return this.DataField is SingleLocalDateTimeDataField singleLocalDateTimeDataField
                ? (LocalDateTime?)singleLocalDateTimeDataField.Value
                : null;
        }
        LocalDate? IValueRetriever<LocalDate?>.GetValue()
        {
            return this.DataField is SingleDateDataField singleDateDataField
                ? (LocalDate?)singleDateDataField.Value
                : null;
        }

        LocalTime? IValueRetriever<LocalTime?>.GetValue()
        {
            return this.DataField is SingleTimeDataField singleTimeDataField
                ? (LocalTime?)singleTimeDataField.Value
                : null;
        }
    }
}
