/*
 * FluentResults error for an attachment over the size limit; its message shows both sizes in
 * megabytes.
 */
using FluentResults;

using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public class MaxFileSizeExceededError : Error, IHumanReadableError
    {
        public MaxFileSizeExceededError(long fileSize, int maxFileSize)
        {
            // Integer division truncates to whole megabytes: a file of 5500000 bytes shows as 5,
            // and a limit of 10485760 shows as 10.
            long maxFileSizeMB = fileSize / 1024 / 1024;
            int maxFileSizeAllowedMB = maxFileSize / 1024 / 1024;
            HumanReadableMessage = AppResources.AttachmentBrick_MaxFileSizeExceededError_Message.FormatWith(maxFileSizeMB, maxFileSizeAllowedMB);
        }

        public string HumanReadableTitle => AppResources.AttachmentBrick_MaxFileSizeExceededError_Title;
        public string HumanReadableMessage { get; }
    }
}
