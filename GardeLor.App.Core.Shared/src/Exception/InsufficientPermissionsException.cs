/*
 * Exception paired with server error code 10211; a missing message is passed on as an empty
 * string.
 */
namespace GardeLor.App.Core.Shared.Exception
{
    public class InsufficientPermissionsException : BaseJalrefenException
    {
        public const int ServerErrorCode = 10211;

        public InsufficientPermissionsException(string message = null)
            : base(message ?? string.Empty)
        {
        }
    }
}
