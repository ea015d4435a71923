/*
 * Shows the platform file picker, restricted to the given content types, and wraps the chosen
 * file. PickAsync validates its arguments, converts the types for each platform and calls
 * Xamarin.Essentials FilePicker.PickAsync. It returns null when the picker yields no file.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using GardeLor.App.Core.Shared.IoC;

using Xamarin.Essentials;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    [Service(typeof(IFilePickerWrapper))]
    public class FilePickerWrapper : IFilePickerWrapper
    {
        public async Task<IFileResultWrapper?> PickAsync(string pickerTitle, ICollection<FileContentType> allowedTypes)
        {
            if (pickerTitle == null)
            {
                throw new ArgumentNullException(nameof(pickerTitle));
            }

            if (allowedTypes == null)
            {
                throw new ArgumentNullException(nameof(allowedTypes));
            }

            FilePickerFileType fileTypes = FilePickerFileTypeConverter.Convert(allowedTypes);

            PickOptions pickOptions = new PickOptions { FileTypes = fileTypes, PickerTitle = pickerTitle };

            // Exceptions thrown by the picker are not caught here and reach the caller.
            FileResult? result = await Xamarin.Essentials.FilePicker.PickAsync(pickOptions);

            if (result == null)
            {
                return null;
            }

            return new FileResultWrapper(result);
        }
    }
}
