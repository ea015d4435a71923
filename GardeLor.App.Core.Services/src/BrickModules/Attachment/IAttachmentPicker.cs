/*
 * Picks one file limited to the given content types, and returns a FluentResults Result so that
 * failure comes back as a value.
 */
using FluentResults;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    public interface IAttachmentPicker
    {
        Task<Result<PickerResult>> PickAsync(ICollection<FileContentType> allowedTypes);
    }
}
