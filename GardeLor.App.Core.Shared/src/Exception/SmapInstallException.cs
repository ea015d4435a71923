/*
 * Exception for an installation that did not complete. Without arguments it carries a default
 * German message saying the installation could not be finished.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
	public class SmapInstallException : BaseJalrefenException
	{
		public SmapInstallException(string message = "Leider konnte die Installation nicht abgeschlossen werden.", System.Exception innerException = null)
			: base(message, innerException) {
			if (message == null)
			{
				global::RuntimeNullables.ThrowHelpers.ThrowArgumentNull("message");
			}
		}
	}
}
