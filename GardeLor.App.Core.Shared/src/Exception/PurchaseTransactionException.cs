/*
 * Describes a failed purchase with a technical message, a localized description for display, a
 * numeric error code and whether the user cancelled. It derives directly from System.Exception, so
 * handlers catching BaseJalrefenException do not see it.
 */
using System;

namespace GardeLor.App.Core.Shared.Exception
{
    public class PurchaseTransactionException : System.Exception
    {
        public PurchaseTransactionException(string message, string localizedDescription, int errorCode,
            bool isUserCancelled)
            : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            if (localizedDescription == null)
            {
                throw new ArgumentNullException(nameof(localizedDescription));
            }

            LocalizedDescription = localizedDescription;
            ErrorCode = errorCode;
            IsUserCancelled = isUserCancelled;
        }

        public string LocalizedDescription { get; }

        public int ErrorCode { get; }

        public bool IsUserCancelled { get; }
    }
}
