/*
 * Returns a chosen or newly taken picture as a stream, limited by a maximum pixel dimension, and
 * reports whether it is busy.
 */
using System.IO;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.BrickWorker
{
    public interface IPictureChooserService
    {
        public bool IsBusy { get; }
        public Task<Stream> ChoosePictureAsync(int maxPixelDimension);
        public Task<Stream> TakePictureAsync(int maxPixelDimension);
    }
}
