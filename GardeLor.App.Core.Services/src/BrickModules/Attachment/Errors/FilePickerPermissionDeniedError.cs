/*
 * FluentResults error for a file picker that was denied permission, exposing a localized title and
 * message from AppResources for display.
 */
using FluentResults;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public class FilePickerPermissionDeniedError : Error, IHumanReadableError
    {   
        public string HumanReadableTitle => AppResources.AttachmentBrick_FilePickerPermissionDeniedError_Title;
        public string HumanReadableMessage => AppResources.AttachmentBrick_FilePickerPermissionDeniedError_Message;
    }
}
