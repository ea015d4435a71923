/*
 * Registered as an IDataRecordError service under its ErrorType name; inherits the nullable
 * OccuredDate from DataRecordSendError.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    [Service(typeof(IDataRecordError), "DataRecordSmapVersionDeletedSendError")]
    public class DataRecordSmapVersionDeletedSendError: DataRecordSendError
    {
        public override string ErrorType => "DataRecordSmapVersionDeletedSendError";
    }
}
