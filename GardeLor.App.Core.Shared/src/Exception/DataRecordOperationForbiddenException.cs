namespace GardeLor.App.Core.Shared.Exception
{
    public sealed class DataRecordOperationForbiddenException : BaseJalrefenException
    {
        /// <summary>
        /// Reason the backend refused a record operation.
        /// </summary>
        public enum StateEnum
        {
            Unknown,
            Readonly,
            WrongRevision,
            WrongRuntime,
            RecordIncomplete,
            WrongToken
        }

        public const int ErrorCode = 10324;

        /// <summary>
        /// The backend names the reason in the error's data; an unknown or missing name reads Unknown.
        /// </summary>
        public StateEnum State { get; }

        public DataRecordOperationForbiddenException(CustomError error)
            : base(error.Text)
        {
            State = System.Enum.TryParse(error.Data?.ToString(), out StateEnum state) ? state : StateEnum.Unknown;
        }
    }
}
