/*
 * Carries a required message and an optional inner exception, and a null message is rejected;
 * callers tell this failure apart by its type alone.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapDataAlreadySentException : BaseJalrefenException
	{
		public SmapDataAlreadySentException(string message, System.Exception innerException = null)
			: base(message, innerException) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
