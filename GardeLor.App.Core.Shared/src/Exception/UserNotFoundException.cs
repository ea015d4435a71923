/*
 * Exception for server error code 10305. A missing error, or an error without text, gives an empty
 * message.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class UserNotFoundException : BaseJalrefenException
    {
        public const int ServerErrorCode = 10305;

        public UserNotFoundException(CustomError error = null)
            : base(error?.Text ?? string.Empty)
        {
        }
    }
}
