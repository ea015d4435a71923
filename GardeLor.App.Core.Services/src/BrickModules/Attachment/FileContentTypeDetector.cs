/*
 * Determines an attachment's content type from the bytes of its stream, using the claimed file
 * extension only to settle Office 97 formats. DetectFromStream asks MimeDetective for the file
 * type and returns Unknown when none is found. Otherwise it tries SpecialOffice97Handling first,
 * then maps the detected MIME type through FileContentType.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MimeDetective;
using MimeDetective.Extensions;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    [Service(typeof(IFileContentTypeDetector))]
    public class FileContentTypeDetector : IFileContentTypeDetector
    {
        private readonly ILogService logService;

        public FileContentTypeDetector(ILogService logService)
        {
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));
        }

        public async Task<FileContentType> DetectFromStream(Stream stream, string fileExtension)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (fileExtension == null)
            {
                throw new ArgumentNullException(nameof(fileExtension));
            }

            FileType? fileType = await stream.GetFileTypeAsync();

            if (fileType == null)
            {
                return FileContentType.Unknown;
            }

            // This override runs before the generic MIME mapping; without it, the Office 97 and
            // alternative MIME results would go straight to ConvertFromMimeType.
            FileContentType? typeSpecialOffice97 = SpecialOffice97Handling(fileType, fileExtension);

            if (typeSpecialOffice97 != null)
            {
                return typeSpecialOffice97;
            }

            return FileContentType.ConvertFromMimeType(fileType.Mime);
        }

        /// <summary>
        /// Returns null when no special case applies. A shared Office 97 detection is resolved from
        /// the caller's extension and logged as a warning, and the two alternative MIME strings are
        /// mapped to PPT and XLS.
        /// </summary>
        private FileContentType? SpecialOffice97Handling(FileType fileType, string fileExtension)
        {
            if (IsOffice97(fileExtension, fileType))
            {
                logService.Warning("FileContentTypeDetector found Office 97 file. File-Extension: " + fileExtension);
                return FileContentType.ConvertFromFileExtension(fileExtension);
            }

            if (fileType.Mime.Equals(WrongPowerPointMimeType, StringComparison.OrdinalIgnoreCase))
            {
                return FileContentType.PPT;
            }

            if (fileType.Mime.Equals(WrongExcelMimeType, StringComparison.OrdinalIgnoreCase))
            {
                return FileContentType.XLS;
            }

            return null;
        }

        private static bool IsOffice97(string fileExtension, FileType fileType)
        {
            // True only when the detected extension is the combined "doc,ppt,xls" and contains the
            // given extension, compared case-insensitively; for example, "Xls" matches through
            // "XLS".
            return fileType.Extension.Equals(Office97Extensions, StringComparison.OrdinalIgnoreCase) &&
                   fileType.Extension.ToUpperInvariant().Contains(fileExtension.ToUpperInvariant());
        }

        private const string Office97Extensions = "doc,ppt,xls";
        private const string WrongPowerPointMimeType = "application/mspowerpoint";
        private const string WrongExcelMimeType = "application/excel";
    }
}
