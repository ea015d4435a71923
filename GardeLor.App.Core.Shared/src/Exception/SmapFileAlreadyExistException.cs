/*
 * Carries a required message and an optional inner exception, and a null message is rejected;
 * callers tell it apart by its type.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapFileAlreadyExistException : BaseJalrefenException
	{
		public SmapFileAlreadyExistException(string message, System.Exception innerException = null)
			: base(message, innerException) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
