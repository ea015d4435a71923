/*
 * Forwards error log entries to App Center crash reporting as handled errors, together with each
 * entry's extra data.
 */
using Microsoft.AppCenter.Crashes;

using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(ILogService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class AppCenterLoggingService : AbstractLogService
    {
        protected override void LogError(ErrorLogEntry error)
        {
            Crashes.TrackError(error.Exception, error.ExtraData);
        }
    }
}
