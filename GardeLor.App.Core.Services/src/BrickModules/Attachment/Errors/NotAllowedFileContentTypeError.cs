/*
 * FluentResults error for an attachment whose type is not permitted; its message lists the allowed
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentResults;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Services.BrickModules.Attachment.Errors
{
    public class NotAllowedFileContentTypeError : Error, IHumanReadableError
    {   
        public NotAllowedFileContentTypeError(IEnumerable<FileContentType> allowedTypes)
        {
            if(allowedTypes == null)
            {
                throw new ArgumentNullException(nameof(allowedTypes));
            }

            // Types are joined with ", " and appended directly to the localized text, so types A
            // and B append "A, B". An empty list leaves the localized text alone.
            string mimeTypesAsString = string.Join(", ", allowedTypes.Select(type => type.ToString()));
            HumanReadableMessage = AppResources.AttachmentBrick_NotAllowedFileContentTypeError_Message + mimeTypesAsString;
        }

        public string HumanReadableTitle => AppResources.AttachmentBrick_NotAllowedFileContentTypeError_Title;
        public string HumanReadableMessage { get; }
    }
}
