/*
 * Exception paired with server error code 10106; a missing message is passed on as an empty
 * string.
 */
namespace GardeLor.App.Core.Shared.Exception
{
    public class ClientOutDatedException : BaseJalrefenException
    {
        public const int ServerErrorCode = 10106;

        public ClientOutDatedException(string message = null)
            : base(message ?? string.Empty)
        {
        }
    }
}
