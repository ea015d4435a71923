/*
 * Exception for server error code 10320. SmapExceptionService maps that code to this type and
 * passes along the server's error text.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class ServerDataRecordNotFoundException : BaseJalrefenException
	{
		public const int ResourceNotFoundErrorCode = 10320;

		public ServerDataRecordNotFoundException(string message)
			: base(message) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
