/*
 * Turns an incoming link into an action: a custom-protocol URI is parsed into a parameter object
 * that either installs a smap by token and security id or opens a smap or the main page, while any
 * other URI is treated as a store page to install from. TryExecuteUriAsync is the entry point; it
 * drives the status-bar spinner and the IsInstallationInProgress flag, turns the caught exception
 * types into alert dialogs, and clears the flag and stops the spinner in its finally block. Both
 * install paths synchronize the runtime before fetching install information, and they skip
 * installation when the smap is already installed.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Parameter;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.Navigation;
using GardeLor.App.Core.Services.Queue;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Services
{
    /// <summary>
    /// Registered as a singleton, so the progress flag and its change event are shared by every
    /// consumer of IPlatformLinkHandler.
    /// </summary>
    [Service(typeof(IPlatformLinkHandler), ServiceBehaviour.Singleton)]
    public class PlatformLinkHandler : IPlatformLinkHandler
    {
        private readonly ITransferManager transferManager;
        private readonly IStatusBarService statusBarService;
        private readonly IUserDialogs userDialogs;
        private readonly ISmapInfoService smapInfoService;
        private readonly ISmapInstallService smapInstallService;
        private readonly ILogService logService;
        private readonly IRuntimeSyncService runtimeSyncService;
        private readonly IAppConfiguration config;
        private readonly IPageNavigator pageNavigator;

        public PlatformLinkHandler(
            ITransferManager transferManager,
            IStatusBarService statusBarService,
            IUserDialogs userDialogs,
            ISmapInfoService smapInfoService,
            IPageNavigator pageNavigator,
            ISmapInstallService smapInstallService,
            ILogService logService,
            IRuntimeSyncService runtimeSyncService,
            IAppConfiguration config)
        {
            this.transferManager = transferManager ?? throw new ArgumentNullException(nameof(transferManager));
            this.statusBarService = statusBarService ?? throw new ArgumentNullException(nameof(statusBarService));
            this.userDialogs = userDialogs ?? throw new ArgumentNullException(nameof(userDialogs));
            this.smapInfoService = smapInfoService ?? throw new ArgumentNullException(nameof(smapInfoService));
            this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
            this.smapInstallService = smapInstallService ?? throw new ArgumentNullException(nameof(smapInstallService));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));
            this.runtimeSyncService = runtimeSyncService ?? throw new ArgumentNullException(nameof(runtimeSyncService));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }


        public event Action IsInstallationInProgressChanged;

        private bool _isInstallationInProgress;

        public bool IsInstallationInProgress
        {
            get => _isInstallationInProgress;
            set
            {
                // The equality guard raises the event only on a real change; for an AppStart link
                // the flag is never set to true, so resetting it to false in the finally block
                // raises nothing.
                if (_isInstallationInProgress == value) return;
                _isInstallationInProgress = value;
                IsInstallationInProgressChanged?.Invoke();
            }
        }


        /// <summary>
        /// Returns true when handling finishes without one of the caught exceptions, and false
        /// after showing the matching alert; any other exception escapes to the caller once the
        /// finally block has run.
        /// </summary>
        public async Task<bool> TryExecuteUriAsync(Uri installUri)
        {
            if (installUri == null)
            {
                throw new ArgumentNullException(nameof(installUri));
            }

            // Declared outside the try so the security-code handler can word its alert as a link
            // or as a QR code scan.
            var isProtocol = false;
            try
            {
                if (ProtocolParser.IsProtocolUri(installUri))
                {
                    isProtocol = true;
                    var protocolParam = ProtocolParser.Parse(installUri);
                    switch (protocolParam)
                    {
                        // We don't want to display progress spinner for AppStart
                        case AppStartParameter _:
                            break;
                        default:
                            await statusBarService.StartProgressAsync().ConfigureAwait(false);
                            IsInstallationInProgress = true;
                            break;
                    }

                    await HandleProtocolAsync(protocolParam).ConfigureAwait(false);
                }
                else
                {
                    // Every URI that is not a protocol URI counts as an installation, so the
                    // spinner and flag are always started here.
                    await statusBarService.StartProgressAsync().ConfigureAwait(false);
                    IsInstallationInProgress = true;
                    await HandleStorePageUriAsync(installUri).ConfigureAwait(false);
                }

                return true;
            }
            catch (SmapInstallUriException)
            {
                userDialogs.Alert(AppResources.Dialog_QRCode_Invalid_Text, AppResources.Dialog_QRCode_Invalid_Title);
            }
            catch (SmapConnectionException)
            {
                userDialogs.Alert(AppResources.Dialog_No_Internet_Text, AppResources.Dialog_No_Internet_Title);
            }
            catch (InvalidLicenseExceptionBase)
            {
                userDialogs.Alert(AppResources.Dialog_Invalid_License_Text, AppResources.Dialog_Invalid_License_Title);
            }
            catch (InvalidSecurityCodeException)
            {
                var qrCodeScanOrLink = isProtocol ? AppResources.Dialog_Invalid_SecurityCode_Type_Link : AppResources.Dialog_Invalid_SecurityCode_Type_QRCode;

                userDialogs.Alert(string.Format(AppResources.Dialog_Invalid_SecurityCode_Text, qrCodeScanOrLink),
                    string.Format(AppResources.Dialog_Invalid_SecurityCode_Title, qrCodeScanOrLink));
            }
            catch (BaseJalrefenException e)
            {
                logService.Error(e);
                userDialogs.Alert(AppResources.Dialog_Install_Common_Error_Text, AppResources.Dialog_Install_Common_Error_Title);
            }
            finally
            {
                // Runs on success, on caught errors and on errors that escape; StopProgressAsync
                // is also called when StartProgressAsync never was, as on the AppStart path.
                IsInstallationInProgress = false;
                await statusBarService.StopProgressAsync().ConfigureAwait(false);
            }

            return false;
        }


        /// <summary>
        /// Same as TryExecuteUriAsync but drops the boolean result; the null check throws before
        /// any progress state is touched.
        /// </summary>
        public async Task ExecuteUriAsync(Uri installUri)
        {
            if (installUri == null)
            {
                throw new ArgumentNullException(nameof(installUri));
            }

            await TryExecuteUriAsync(installUri).ConfigureAwait(false);
        }


        private async Task EnsureRuntimeSyncAsync()
        {
            await runtimeSyncService.SynchronizeAsync().ConfigureAwait(false);
        }

        private async Task HandleStorePageUriAsync(Uri installUri)
        {
            await EnsureRuntimeSyncAsync().ConfigureAwait(false);
            // Only scheme, host and port are compared, case-insensitively, so any path on the
            // configured backend server passes, while another host or another scheme throws
            // SmapInstallUriException, which TryExecuteUriAsync shows as the invalid QR code
            // alert; note the runtime sync above already runs before this check.
            if (Uri.Compare(installUri, new Uri(config.BackendApiEndpoint), UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new SmapInstallUriException($"cannot send a request against this uri: {installUri}");
            }

            var installResult = await transferManager.GetStorePageInformationAsync(installUri).ConfigureAwait(false);

            await InstallSmapAsync(installResult).ConfigureAwait(false);
        }


        private async Task HandleProtocolAsync(IBaseParameter protocolParam)
        {
            try
            {
                // Dispatches on the runtime type's simple name, so a parameter must be exactly one
                // of these types; a subclass with another name falls to the default case.
                switch (protocolParam.GetType().Name)
                {
                    case nameof(InstallParameter):
                        // Navigates to the main page first, so the install dialogs and progress
                        // appear over it.
                        await pageNavigator.ToMainPageAsync().ConfigureAwait(false);
                        await EnsureRuntimeSyncAsync().ConfigureAwait(false);
                        var parameter = (InstallParameter)protocolParam;
                        var installResult = await transferManager.GetInstallInformationAsync(parameter.TokenId, parameter.SecurityId).ConfigureAwait(false);
                        await InstallSmapAsync(installResult).ConfigureAwait(false);
                        break;

                    case nameof(AppStartParameter):
                        await HandleAppStartParamAsync((AppStartParameter)protocolParam).ConfigureAwait(false);
                        break;

                    default:
                        // Not caught here or by TryExecuteUriAsync, so an unknown parameter type
                        // escapes to the caller after the spinner and flag are reset.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (SmapUriParsingException)
            {
                // Handled here rather than in TryExecuteUriAsync, so after this alert the caller
                // still gets true.
                userDialogs.Alert(AppResources.Dialog_Install_Uri_Parsing_Error_Text, AppResources.Dialog_Install_Uri_Parsing_Error_Title);
            }
        }


        private async Task HandleAppStartParamAsync(AppStartParameter appStartParam)
        {
            // A missing TokenId means a plain app start, handled by opening the main page; a
            // present one must match a known smap.
            if (appStartParam.TokenId != null)
            {
                var smapInfo = await smapInfoService.GetAsync(appStartParam.TokenId.Value).ConfigureAwait(false);
                // An unknown token shows an alert and stops without navigating anywhere.
                if (null == smapInfo)
                {
                    userDialogs.Alert(AppResources.Dialog_DirectStart_UnknownApp_Text, AppResources.Dialog_DirectStart_UnknownApp_Title);
                    return;
                }

                await pageNavigator.ToSmapAsync(smapInfo.TokenId).ConfigureAwait(false);
            }
            else
            {
                await pageNavigator.ToMainPageAsync().ConfigureAwait(false);
            }
        }


        private async Task InstallSmapAsync(StorePageResult installResult)
        {
            // Installs only when no installed smap has this token; otherwise the user sees an
            // alert naming the smap and its publisher, and nothing is installed.
            var installedSmapInfo = await smapInfoService.GetAlreadyInstalledAsync(installResult.TokenId).ConfigureAwait(false);
            if (installedSmapInfo != null)
            {
                var message = string.Format(AppResources.Dialog_SmapAlreadyRegistered_Text, installResult.SmapName, installResult.Publisher);
                var alertConfig = new AlertConfig {Message = message, Title = AppResources.Dialog_SmapAlreadyRegistered_Title, OkText = AppResources.Dialog_SmapAlreadyRegistered_Button_Ok};
                userDialogs.Alert(alertConfig);
            }
            else
            {
                await smapInstallService.InstallAsync(installResult).ConfigureAwait(false);
            }
        }
    }
}
