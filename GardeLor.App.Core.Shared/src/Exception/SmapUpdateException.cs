/*
 * Exception for a failed update. With no message given, it uses a default German text saying the
 * update could not be done.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapUpdateException : BaseJalrefenException
	{
		public SmapUpdateException(string message = "smap konnte nicht aktualisiert werden.", System.Exception innerException = null)
			: base(message, innerException) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
