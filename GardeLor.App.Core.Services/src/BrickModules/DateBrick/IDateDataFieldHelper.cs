/*
 * Creates data fields for a date brick, and reads a field back as a pair of a NodaTime local time
 * and a local date, either of which may be null.
 */
using NodaTime;
using GardeLor.App.Core.Model.Data;

namespace GardeLor.App.Core.Services.BrickModules.DateBrick
{
    public interface IDateDataFieldHelper
    {
        IDataField CreateDataField();
        (LocalTime? Time, LocalDate? Date) ReadFromDataField(IDataField dataField);
    }
}
