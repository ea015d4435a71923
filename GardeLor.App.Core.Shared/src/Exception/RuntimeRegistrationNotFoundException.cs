/*
 * Exception for server error code 10306. SmapExceptionService maps that code to this type and
 * passes along the server's error text.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public sealed class RuntimeRegistrationNotFoundException : BaseJalrefenException
	{
		public const int ErrorCode = 10306;

		public RuntimeRegistrationNotFoundException(string message)
			: base(message) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
