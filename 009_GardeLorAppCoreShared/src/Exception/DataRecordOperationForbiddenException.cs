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
        /// There is no setter or constructor, so this always reads Unknown.
        /// </summary>
        public StateEnum State { get; }
    }
}
