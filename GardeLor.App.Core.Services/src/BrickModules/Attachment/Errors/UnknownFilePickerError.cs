/*
 * FluentResults error for a file picker failure of no recognized kind, exposing a localized title
 * and message from AppResources.
 */
using FluentResults;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public class UnknownFilePickerError : Error, IHumanReadableError
    {   
        public string HumanReadableTitle => AppResources.AttachmentBrick_UnknownFilePickerError_Title;
        public string HumanReadableMessage => AppResources.AttachmentBrick_UnknownFilePickerError_Message;
    }
}
