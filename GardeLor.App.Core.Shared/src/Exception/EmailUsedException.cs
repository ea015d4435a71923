/*
 * Exception paired with server error code 10401; a null message is replaced by an empty string.
 */
namespace GardeLor.App.Core.Shared.Exception
{
    public class EmailUsedException : BaseJalrefenException
    {
        public const int ServerErrorCode = 10401;

        public EmailUsedException(string message = null)
            : base(message ?? string.Empty)
        {
        }
    }
}
