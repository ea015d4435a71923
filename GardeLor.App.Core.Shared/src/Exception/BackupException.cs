/*
 * Signals a failed backup with a fixed technical message and the underlying cause as inner
 * exception. Its IHumanReadableError members supply a localized title and text from AppResources
 * for display.
 */
using System;
using GardeLor.App.Core.Services.BrickModules.Attachment.Errors;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Shared.Exception
{
    public class BackupException : System.Exception, IHumanReadableError
    {
        private const string message =
            "Backup could not be performed, see InnerException for details.";

        public BackupException(System.Exception innerException = default) : base(message, innerException)
        {
        }

        public string HumanReadableTitle => AppResources.BackupError_Title;

        public string HumanReadableMessage => AppResources.BackupError_Message;
    }
}
