/*
 * Turns a set of allowed content types into a Xamarin.Essentials FilePickerFileType, giving each
 * platform the identifier it filters by: MIME types on Android, UTTypes on iOS and file extensions
 * on UWP.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Essentials;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    public static class FilePickerFileTypeConverter
    {
        public static FilePickerFileType Convert(ICollection<FileContentType> fileContentTypes)
        {
            if (fileContentTypes == null)
            {
                throw new ArgumentNullException(nameof(fileContentTypes));
            }

            // These Select queries are deferred, so they read fileContentTypes whenever they are
            // enumerated. An empty collection yields empty lists for every platform.
            IEnumerable<string> mimeTypes = fileContentTypes.Select(type => type.MimeType);
            IEnumerable<string> uiTypes = fileContentTypes.Select(type => type.IosUTType);
            IEnumerable<string> fileExtensions = fileContentTypes.Select(type => type.FileExtension);

            FilePickerFileType pickerFileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
            {
                { DevicePlatform.Android, mimeTypes },
                { DevicePlatform.iOS, uiTypes },
                { DevicePlatform.UWP, fileExtensions }
            });

            return pickerFileTypes;
        }
    }
}
