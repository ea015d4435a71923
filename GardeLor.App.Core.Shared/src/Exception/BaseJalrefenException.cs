/*
 * Abstract base that the coded error exceptions here derive from; it passes the message and inner
 * exception up to System.Exception.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public abstract class BaseJalrefenException : System.Exception
    {
        protected BaseJalrefenException(string message, System.Exception innerException = null) : base(message,
            innerException)
        {
        }
    }
}
