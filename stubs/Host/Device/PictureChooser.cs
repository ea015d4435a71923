// Console host: stands in for 010 PictureChooser (the Android picture library and the
// camera app). The picture is an image file the user names; its bytes are handed over as they
// are (no scaling or recompression here). An empty line, "!cancel" or the end of input cancels
// (null, as when the user backs out of the picker or camera).
#nullable enable annotations
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IPictureChooser), ServiceBehaviour.Singleton)]
    public class PictureChooser : IPictureChooser
    {
        public Task<Stream> ChoosePictureFromLibraryAsync(int maxPixelDimension, int percentQuality)
            => AskAsync("picture library");

        public Task<Stream> TakePictureAsync(int maxPixelDimension, int percentQuality)
            => AskAsync("camera");

        private static async Task<Stream> AskAsync(string source)
        {
            Out.Line("[" + source + "] type the path of an image file (empty line = cancel)");
            while (true)
            {
                Out.Write("image> ");
                var path = (await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false))?.Trim();
                if (string.IsNullOrEmpty(path) || path == ConsoleUserDialogs.CancelAnswer)
                {
                    Out.Notice(source + " cancelled");
                    return null!;
                }
                if (!File.Exists(path))
                {
                    Out.Notice("no such file: " + path);
                    continue;
                }
                return new MemoryStream(await File.ReadAllBytesAsync(path).ConfigureAwait(false));
            }
        }
    }
}
