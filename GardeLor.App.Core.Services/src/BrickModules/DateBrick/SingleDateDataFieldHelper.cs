/*
 * Converts between a date brick's Date and a SingleDateDataField for the Date mode, ignoring the
 * time entirely.
 */
using GardeLor.App.Core.Model.Data;

namespace GardeLor.App.Core.Services.BrickModules.DateBrick
{
    public class SingleDateDataFieldHelper : IDateDataFieldHelper
    {
        private readonly DateBrickModule dateBrickModule;

        public SingleDateDataFieldHelper(DateBrickModule dateBrickModule)
        {
            if (dateBrickModule == null)
            {
                throw new System.ArgumentNullException(nameof(dateBrickModule));
            }

            this.dateBrickModule = dateBrickModule;
        }

        public IDataField CreateDataField()
        {
            // No date means no field, so clearing the date leaves the module's DataField null.
            return this.dateBrickModule.Date == null
                ? null
                : new SingleDateDataField(this.dateBrickModule.BrickId)
                {
                    Value = this.dateBrickModule.Date.Value
                };
        }

        public (NodaTime.LocalTime? Time, NodaTime.LocalDate? Date) ReadFromDataField(IDataField dataField)
        {
            if (dataField == null)
            {
                throw new System.ArgumentNullException(nameof(dataField));
            }

            // A field of any other type is treated as empty rather than rejected; Time is always
            // null in the result.
            return dataField is SingleDateDataField singleDateDataField 
                ? (null, singleDateDataField.Value) 
                : (null, null);
        }
    }
}
