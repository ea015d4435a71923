/*
 * Shows files on the device: either a data record PDF together with its creation instant, or a
 * file at a path that belongs to a smap asset.
 */
using System.Threading.Tasks;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using NodaTime;

namespace GardeLor.App.Core.Services.NativeDeviceServices
{
    public interface INativeFileDisplayService
    {
        Task ShowPdfOnDeviceAsync(DataRecordPdf stream, Instant creationDate);
        Task ShowFileOnDeviceAsync(string filePath, JalrefenAsset smapAsset);
    }
}
