/*
 * Works out a file's content type from its stream. The file extension may also be given, or passed
 * as null.
 */
using System.IO;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.BrickModules.Attachment
{
    public interface IFileContentTypeDetector
    {
        Task<FileContentType> DetectFromStream(Stream stream, string? fileExtension);
    }
}
