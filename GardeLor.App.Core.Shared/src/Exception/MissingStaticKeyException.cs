/*
 * Exception paired with error code 10207. A null message makes construction itself throw
 * ArgumentNullException, so callers must always supply text.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class MissingStaticKeyException : BaseJalrefenException
    {
        public const int MissingStaticKeyErrorCode = 10207;

        public MissingStaticKeyException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
