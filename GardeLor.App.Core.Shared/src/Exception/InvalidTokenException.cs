/*
 * Exception paired with error code 10202. It derives from InvalidLicenseExceptionBase, so handlers
 * for that base also catch it, and it rejects a null message.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class InvalidTokenException : InvalidLicenseExceptionBase
    {
        public const int InvalidTokenErrorCode = 10202;

        public InvalidTokenException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
