/*
 * Combines a date brick's Date and Time into one local date-time field for the DateTime mode and
 * splits such a field back into its two parts.
 */
using GardeLor.App.Core.Model.Data;
using NodaTime;

namespace GardeLor.App.Core.Services.BrickModules.DateBrick
{
    public class SingleLocalDateTimeDataFieldHelper : IDateDataFieldHelper
    {
        private readonly DateBrickModule dateBrickModule;

        public SingleLocalDateTimeDataFieldHelper(DateBrickModule dateBrickModule)
        {
            if (dateBrickModule == null)
            {
                throw new System.ArgumentNullException(nameof(dateBrickModule));
            }

            this.dateBrickModule = dateBrickModule;
        }

        public IDataField CreateDataField()
        {
            // Both parts are required: with a date chosen but no time yet, the result is null, so
            // a half-entered value is not stored.
            if (dateBrickModule?.Date == null || dateBrickModule.Time == null)
            {
                return null;
            }

            return new SingleLocalDateTimeDataField(dateBrickModule.BrickId)
            {
                Value = dateBrickModule.Date.Value.At(dateBrickModule.Time.Value)
            };
        }
        
        public (LocalTime? Time, LocalDate? Date) ReadFromDataField(IDataField dataField)
        {
            if (dataField == null)
            {
                throw new System.ArgumentNullException(nameof(dataField));
            }

            // Matched through the ISingleValueField<LocalDateTime> interface rather than a
            // concrete class; fields of other types read as empty.
            return dataField is ISingleValueField<LocalDateTime> singleDateDataField
                ? (singleDateDataField.Value.TimeOfDay, singleDateDataField.Value.Date)
                : (null, null);

        }
    }
}
