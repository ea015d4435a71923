using NodaTime;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Model.Data.DataRecord.Error
{
    /// <summary>
    ///     Stellt einen Upload-Fehler beim Verfarbeiten eines
    ///     DataRecords dar.
    /// </summary>
    [Service(typeof(IDataRecordError), "SendError")]
    public class DataRecordSendError: IDataRecordError
    {
        /// <summary>
        /// Nullable here, while DataRecordSubmitError.OccuredDate is not nullable.
        /// </summary>
        public Instant? OccuredDate
        {
            get;
            set;
        }


        /// <summary>
        /// Virtual so that subclasses can give their own key; it has to match the Service name.
        /// </summary>
        public virtual string ErrorType => "SendError";
    }
}
