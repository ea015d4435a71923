/*
 * General server error that keeps the numeric code. SmapExceptionService uses it for codes that
 * have no dedicated type, together with the server's text.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapException : BaseJalrefenException
	{
		public int ErrorCode { get; }

		public SmapException(string message, int errorCode, System.Exception innerException = null)
			: base(message, innerException) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}

			ErrorCode = errorCode;
		}
	}
}
