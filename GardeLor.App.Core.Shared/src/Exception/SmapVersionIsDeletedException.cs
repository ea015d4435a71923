/*
 * Exception for server error code 10332. SmapExceptionService creates it from the response's error
 * text.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class SmapVersionIsDeletedException: BaseJalrefenException
    {
        public const int ErrorCode = 10332;

        public SmapVersionIsDeletedException(string message)
            : base(message) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
    }
}
