/*
 * Exception paired with error code 10204. Unlike the optional-message exceptions here, it demands
 * a non-null message and throws ArgumentNullException otherwise.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class InvalidSecurityCodeException : BaseJalrefenException
    {
        public const int InvalidSecurityCodeErrorCode = 10204;

        public InvalidSecurityCodeException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
