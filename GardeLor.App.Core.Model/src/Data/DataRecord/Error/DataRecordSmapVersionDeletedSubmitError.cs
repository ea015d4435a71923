/*
 * Registered as an IDataRecordError service under its ErrorType name; inherits the non-nullable
 * OccuredDate from DataRecordSubmitError.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    [Service(typeof(IDataRecordError), "DataRecordSmapVersionDeletedSubmitError")]
    public class DataRecordSmapVersionDeletedSubmitError: DataRecordSubmitError
    {
        public override string ErrorType => "DataRecordSmapVersionDeletedSubmitError";
    }
}
