/*
 * Exception for server error code 10104, mapped by SmapExceptionService. It derives from
 * InvalidLicenseExceptionBase rather than the general base class.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class TokenNotInRuntimeInstanceException : InvalidLicenseExceptionBase
	{
		public const int TokenNotInRuntimeInstanceErrorCode = 10104;

		public TokenNotInRuntimeInstanceException(string message) : base(message) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
