/*
 * Gets a picture as a stream, chosen from the library or newly taken, limited by a maximum pixel
 * dimension and a percent quality.
 */
using System.IO;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.NativeDeviceServices
{
    public interface IPictureChooser
    {
        Task<Stream> ChoosePictureFromLibraryAsync(int maxPixelDimension, int percentQuality);
        Task<Stream> TakePictureAsync(int maxPixelDimension, int percentQuality);
    }
}
