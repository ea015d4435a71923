/*
 * FluentResults error for an attachment whose detected content does not match its file extension,
 * carrying a localized title and message from AppResources.
 */
using FluentResults;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public class ContentOfFileDiffersFromFileExtensionError : Error, IHumanReadableError
    {   
        public string HumanReadableTitle => AppResources.AttachmentBrick_ContentOfFileDiffersFromFileExtensionError_Title;
        public string HumanReadableMessage => AppResources.AttachmentBrick_ContentOfFileDiffersFromFileExtensionError_Message;
    }
}
