/*
 * Specialises the shared TypeStringConverter for IDataRecordError; all behaviour comes from that
 * base.
 */
using GardeLor.App.Core.Shared.Converter;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    class DataRecordErrorTypeStringConverter: TypeStringConverter<IDataRecordError>
    {
        public DataRecordErrorTypeStringConverter()
        {
        }        
    }
}
