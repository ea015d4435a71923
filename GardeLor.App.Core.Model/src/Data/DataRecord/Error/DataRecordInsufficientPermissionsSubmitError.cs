/*
 * Registered as an IDataRecordError service named like its ErrorType value; inherits the
 * non-nullable OccuredDate from DataRecordSubmitError.
 */
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    [Service( typeof( IDataRecordError ), "InsufficientPermissionsSubmitError")]
    public class DataRecordInsufficientPermissionsSubmitError: DataRecordSubmitError 
    {
        public override string ErrorType => "InsufficientPermissionsSubmitError";
    }
}
