/*
 * Exception that SmapExceptionService returns with a fixed German connectivity hint when a failed
 * response has status 404.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapConnectionException : BaseJalrefenException
	{
		public SmapConnectionException(string message, System.Exception innerException = null)
			: base(message, innerException) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
