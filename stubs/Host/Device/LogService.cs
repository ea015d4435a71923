// Console host: stands in for 010 AppCenterLoggingService (errors to App Center
// Crashes). 009 AbstractLogService passes on errors only; they go to the host's log file
// (<data>/host.log) with their extra data, and a one-line notice goes to the console.
#nullable enable annotations
using System.Linq;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.Host.Device
{
    [Service(typeof(ILogService), ServiceBehaviour.Singleton)]
    public class LogService : AbstractLogService
    {
        protected override void LogError(ErrorLogEntry error)
        {
            var extra = error.ExtraData == null ? string.Empty
                : string.Join(System.Environment.NewLine, error.ExtraData.Select(kv => "  " + kv.Key + " = " + kv.Value));
            Out.Log("[Error] " + error.Exception + (extra.Length > 0 ? System.Environment.NewLine + extra : string.Empty));
            Out.Notice("error logged: " + error.Exception?.GetType().Name + ": " + error.Exception?.Message);
        }
    }
}
