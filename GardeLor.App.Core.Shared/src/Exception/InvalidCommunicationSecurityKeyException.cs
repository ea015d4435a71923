/*
 * Exception paired with error code 10210 that requires a message. A null message is rejected with
 * ArgumentNullException after the base constructor has already received it.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class InvalidCommunicationSecurityKeyException : BaseJalrefenException
    {
        public const int InvalidCommunicationSecurityKeyErrorCode = 10210;

        public InvalidCommunicationSecurityKeyException(string message)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
        }
    }
}
