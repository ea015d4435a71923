// Console host: stands in for 010 BarcodeScannerService + QrScanActivity (the camera
// scanner, ZXing). The "scanned" code is the text the user types. As the scan screen does, a
// text that does not match the validation pattern is refused (an error notice) and scanning goes
// on; an empty line, "!cancel" or the end of input cancels (null, as a cancelled scan).
#nullable enable annotations
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IBarcodeScannerService), ServiceBehaviour.Singleton)]
    public class BarcodeScannerService : IBarcodeScannerService
    {
        public async Task<string> ScanTextAsync(string header, string validationPattern, bool limitToQRFormats = false, bool showGardeLorErrorToast = false)
        {
            Out.Line("[scan] " + (header ?? string.Empty) + (limitToQRFormats ? " (QR code)" : string.Empty)
                     + " [type the code's text / empty line = cancel]");
            while (true)
            {
                Out.Write("scan> ");
                var text = await ConsoleInput.ReadAnswerAsync().ConfigureAwait(false);
                if (text == null || text.Trim().Length == 0 || text.Trim() == ConsoleUserDialogs.CancelAnswer)
                {
                    Out.Notice("scan cancelled");
                    return null!;
                }
                text = text.Trim();
                if (!string.IsNullOrWhiteSpace(validationPattern) && !new Regex(validationPattern).Match(text).Success)
                {
                    Out.Notice("scan: code not accepted" + (showGardeLorErrorToast ? " (not a GardeLor code)" : string.Empty) + ", scan again");
                    continue;
                }
                return text;
            }
        }
    }
}
