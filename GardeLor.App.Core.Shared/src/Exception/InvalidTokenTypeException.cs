/*
 * Exception paired with error code 10209. It derives directly from BaseJalrefenException rather
 * than the license base, and it rejects a null message.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class InvalidTokenTypeException : BaseJalrefenException
    {
        public const int InvalidTokenTypeErrorCode = 10209;

        public InvalidTokenTypeException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
