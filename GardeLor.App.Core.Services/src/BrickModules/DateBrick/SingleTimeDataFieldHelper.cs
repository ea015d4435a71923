/*
 * Converts between a date brick's Time and a SingleTimeDataField for the Time mode, ignoring the
 * date entirely.
 */
using GardeLor.App.Core.Model.Data;

namespace GardeLor.App.Core.Services.BrickModules.DateBrick
{
    public class SingleTimeDataFieldHelper : IDateDataFieldHelper
    {
        private readonly DateBrickModule dateBrickModule;

        public SingleTimeDataFieldHelper(DateBrickModule dateBrickModule)
        {
            if (dateBrickModule == null)
            {
                throw new System.ArgumentNullException(nameof(dateBrickModule));
            }

            this.dateBrickModule = dateBrickModule;
        }

        public IDataField CreateDataField()
        {
            // No time means no field, so clearing the time leaves the module's DataField null.
            return this.dateBrickModule.Time == null
                ? null
                : new SingleTimeDataField(this.dateBrickModule.BrickId)
                {
                    Value = this.dateBrickModule.Time.Value
                };
        }

        public (NodaTime.LocalTime? Time, NodaTime.LocalDate? Date) ReadFromDataField(IDataField dataField)
        {
            if (dataField == null)
            {
                throw new System.ArgumentNullException(nameof(dataField));
            }

            // A field of any other type is treated as empty rather than rejected; Date is always
            // null in the result.
            return dataField is SingleTimeDataField singleDateDataField 
                ? (singleDateDataField.Value, null) 
                : (null, null);
        }
    }
}
