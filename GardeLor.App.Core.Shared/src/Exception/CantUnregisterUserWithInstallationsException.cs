/*
 * Exception paired with error code 10107; a null message is replaced by an empty string before it
 * reaches the base.
 */
namespace GardeLor.App.Core.Shared.Exception
{
    public sealed class CantUnregisterUserWithInstallationsException : BaseJalrefenException
    {
        public const int ErrorCode = 10107;

        public CantUnregisterUserWithInstallationsException(string message = null) : base(message ?? string.Empty)
        {
        }
    }
}
