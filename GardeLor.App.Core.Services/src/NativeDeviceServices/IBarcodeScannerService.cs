/*
 * Scans a barcode and returns its text. It takes a header and a validation pattern, and can
 * optionally be limited to QR formats.
 */
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.NativeDeviceServices
{
    public interface IBarcodeScannerService
    {
        Task<string> ScanTextAsync(string header, string validationPattern, bool limitToQRFormats = false, bool showGardeLorErrorToast = false);
    }
}
