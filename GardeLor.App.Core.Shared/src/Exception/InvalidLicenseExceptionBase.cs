/*
 * Abstract intermediate base that lets InvalidTokenException and any other subclass be caught as
 * one group.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public abstract class InvalidLicenseExceptionBase : BaseJalrefenException
    {
        protected InvalidLicenseExceptionBase(string message, System.Exception innerException = null) : base(message,
            innerException)
        {
        }
    }
}
