/*
 * Base submit error whose service name equals its ErrorType. Subclasses override the virtual
 * ErrorType with their own names; OccuredDate here is non-nullable.
 */
using NodaTime;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    [Service(typeof(IDataRecordError), "DataRecordSubmitError")]
    public class DataRecordSubmitError: IDataRecordError
    {
        public Instant OccuredDate
        {
            get;
            set;
        }


        public virtual string ErrorType => "DataRecordSubmitError";
    }
}
