using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    /// <summary>
    /// Used as a Wrapper over XE FilePicker to work better with
    /// the AttachmentPicker class in Portable project.
    /// Core AttachmentModule will use this and not depend on XE( next to XamarinComponents )
    /// </summary>
    public interface IFilePickerWrapper
    {
        /// <summary>
        /// The title is shown in the native picker; the allowed types restrict which files can be
        /// chosen.
        /// </summary>
        Task<IFileResultWrapper> PickAsync(string pickerTitle, ICollection<FileContentType> allowedTypes);
    }

    /// <summary>
    /// This represents the Device's result after picking an attachment using the native
    /// file picker. Pickers on Native projects together with the IFileResult Wrapper
    /// should implement this
    /// </summary>
    public interface IFileResultWrapper
    {
        /// <summary>
        /// Null when the platform gives no file name, so content type detection then relies on the
        /// stream alone.
        /// </summary>
        string? Name { get; }

        /// <summary>
        /// Each call opens a new stream; the caller owns it and must dispose it.
        /// </summary>
        Task<Stream> OpenStreamAsync();
    }
}
