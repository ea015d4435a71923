/*
 * Registered as an IDataRecordError service named like its ErrorType; inherits the non-nullable
 * OccuredDate from DataRecordSubmitError.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    [Service( typeof( IDataRecordError ), "DataRecordUserNotFoundSubmitError")]
    public class DataRecordUserNotFoundSubmitError: DataRecordSubmitError 
    {
        public override string ErrorType => "DataRecordUserNotFoundSubmitError";
    }
}
