/*
 * Exception paired with error code 10302. Its constructor throws ArgumentNullException for a null
 * message instead of substituting an empty one.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class InvalidSubscriptionException : BaseJalrefenException
    {
        public const int ErrorCode = 10302;

        public InvalidSubscriptionException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
