// Console host: stands in for 010 NativeFileDisplayService (copies the file under the
// app's "pdfs" folder and opens it in the device's viewer app). Writes the file out under
// <data>/pdfs/ and prints its path; the "viewer" is whoever reads that path.
#nullable enable annotations
using System;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.IoC;
using NodaTime;

namespace GardeLor.Host.Device
{
    [Service(typeof(INativeFileDisplayService), ServiceBehaviour.Singleton)]
    public class NativeFileDisplayService : INativeFileDisplayService
    {
        private const string FolderPrefix = "pdfs";

        public async Task ShowPdfOnDeviceAsync(DataRecordPdf dataRecordPdf, Instant creationDate)
        {
            if (dataRecordPdf == null) throw new ArgumentNullException(nameof(dataRecordPdf));
            var path = SharedFiles.PathFor(FolderPrefix, dataRecordPdf.FileName);
            using (var file = File.Create(path))
            {
                await dataRecordPdf.Stream.CopyToAsync(file).ConfigureAwait(false);
            }
            Out.Line("[file shown] application/pdf " + path);
        }

        /// <summary>Without a file name and a content type nothing can be shown, as on Android.</summary>
        public async Task ShowFileOnDeviceAsync(string filePath, JalrefenAsset smapAsset)
        {
            if (smapAsset?.FileName == null || smapAsset.ContentType == null) return;
            var path = SharedFiles.PathFor(FolderPrefix, smapAsset.FileName);
            using (var source = File.Open(filePath, FileMode.Open, FileAccess.Read))
            using (var file = File.Create(path))
            {
                await source.CopyToAsync(file).ConfigureAwait(false);
            }
            Out.Line("[file shown] " + smapAsset.ContentType + " " + path);
        }
    }
}
