/*
 * Backs the detail screen of a smap that is already installed, so it has no install command and
 * always reports itself as installed. The constructor checks its dependencies and opens a preview
 * connection for the active token. It fills the list rows, subscribes weakly to the update
 * controller's SmapUpdated event and only then calls Init. When the controller signals an update,
 * the view model marks the update complete, drops the cached logo, rebuilds the rows and raises a
 * change for every property. The logo is then reloaded from the new token on its next read.
 * Disposing it disposes the preview connection and the update controller.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Autofac.Features.OwnedInstances;
using MvvmCross.WeakSubscription;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Exception;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap
{
    [Service(typeof(IExistingSmapViewModel))]
    public class ExistingSmapViewModel : AbstractSmapViewModel, IExistingSmapViewModel
    {
        private readonly ISmapAssetService smapAssetService;
        private readonly SmapInfo smapInfo;
        private readonly ISmapUpdateController smapUpdateController;

        private bool isUpdateCompleted;

        private readonly IUserDialogs userDialogs;
        private bool isOutdatedClientMessageAlreadyShowed;

        public ExistingSmapViewModel(
            SmapInfo smapInfo,
            ISmapUpdateController smapUpdateController,
            PreviewSmapSignalRConnection.Factory previewConnectionFactory,
            ISmapAssetService smapAssetService,
            IUserDialogs userDialogs,
            HumanReadableInstantConverter humanReadableInstantConverter)
            : base(humanReadableInstantConverter)
        {
            smapInfo.ThrowIfNull(nameof(smapInfo));
            smapUpdateController.ThrowIfNull(nameof(smapUpdateController));
            
            previewConnectionFactory.ThrowIfNull(nameof(previewConnectionFactory));
            smapAssetService.ThrowIfNull(nameof(smapAssetService));
            userDialogs.ThrowIfNull(nameof(userDialogs));
            
            humanReadableInstantConverter.ThrowIfNull(nameof(humanReadableInstantConverter));

            this.smapInfo = smapInfo;
            // The token is read once here only to create the preview connection. Token itself
            // keeps reading smapInfo.ActiveToken, so it reflects later updates.
            var token = EnsureNotNull.ForArgumentMember(() => this.smapInfo.ActiveToken);
            this.smapUpdateController = smapUpdateController;
            Preview = previewConnectionFactory(token);
            this.smapAssetService = smapAssetService;
            this.userDialogs = userDialogs;
            UpdateListItems();
            // The weak subscription is made before Init, so any update signalled from Init onward
            // reaches SmapUpdated.
            smapUpdateController.WeakSubscribe(nameof(ISmapUpdateController.SmapUpdated), SmapUpdated);

            this.smapUpdateController.Init(this.smapInfo);
        }

        private void SmapUpdated(object sender, EventArgs e)
        {
            IsUpdateCompleted = true;
            // Clearing the cache makes the next Logo read, triggered by the all-properties change
            // below, load the logo of the updated token.
            logo = null;
            UpdateListItems();
            RaiseAllPropertiesChanged();
        }

        public bool IsUpdateCompleted
        {
            get => isUpdateCompleted;
            set => SetProperty(ref isUpdateCompleted, value);
        }

        public override TokenDescriptor Token => smapInfo.ActiveToken;
        public override VersionInfo Version => Token?.Version;
        /// <summary>
        /// Null when either the token or the logo asset is missing, so the asset service is asked
        /// only when both exist.
        /// </summary>
        public string LogoPath => Token is null || smapInfo.LogoAsset is null ? null : smapAssetService.GetAssetPath(Token, smapInfo.LogoAsset);
        public IPreviewSmapSignalRConnection Preview { get; }
        public int OpenTasksCount => smapInfo.OpenTasksCount;
        public int LocalTasksCount => smapInfo.LocalTasksCount;

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the managed resources have already been released
            // by Dispose(true).
            GC.SuppressFinalize(this);
        }

        public override AsyncCommand InstallCommand => null;
        public override bool IsInstalled => true;

        protected override async Task LoadLogoAsync()
        {
            // The lock and the repeated null check stop several Logo reads, made before the first
            // load finishes, from reading the asset more than once.
            using (await CriticalSection.CreateAsync(this))
            {
                if (logo is null)
                {
                    var logoAsset = smapInfo.LogoAsset;
                    if (logoAsset is null)
                    {
                        logo = null;
                    }
                    else
                    {
                        var smapToken = Token;
                        if (smapToken is null)
                        {
                            logo = null;
                        }
                        else
                        {
                            // A failed read leaves the logo null; Logo changed is raised only
                            // when the read produced a logo.
                            try
                            {
                                logo = await smapAssetService.ReadAsByteArrayAsync(smapToken, logoAsset);
                            }
                            catch
                            {
                                logo = null;
                            }
                            if (logo != null)
                            {
                                await RaisePropertyChanged(() => Logo);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only starts the update. Its completion reaches this view model through the SmapUpdated
        /// event, which sets IsUpdateCompleted.
        /// </summary>
        public Task ProcessUpdateAsync() => 
            smapUpdateController.ProcessUpdateAsync();

        public void ResetUpdateCompleted()
        {
            // Resetting the flag lets the next completed update raise a change again, because
            // SetProperty raises only when the value differs.
            IsUpdateCompleted = false;
        }

        public Task ShowOutdatedClientMessageIfNecessaryAsync()
        {
            if (!smapInfo.HasClientOutDatedError)
            {
                return Task.CompletedTask;
            }

            if (isOutdatedClientMessageAlreadyShowed)
            {
                return Task.CompletedTask;
            }

            // The flag is set before the alert is awaited, so a second call made while the first
            // dialog is still open returns at once. The message is shown at most once for each
            // view model instance.
            isOutdatedClientMessageAlreadyShowed = true;

            var alertConfig = new AlertConfig
            {
                Title = AppResources.Dialog_ClientToOldForUpdate_Title,
                Message = AppResources.Dialog_ClientToOldForUpdate_Text.FormatWith(smapInfo.AppName),
                OkText = AppResources.Dialog_ClientToOldForUpdate_Button_Ok
            };

            return userDialogs.AlertAsync(alertConfig);
        }

        protected virtual void Dispose(bool disposing)
        {
            // With disposing false nothing is released, because the preview connection and the
            // controller are managed objects.
            if (!disposing)
            {
                return;
            }
            
            Preview.Dispose();
            
            smapUpdateController.Dispose();
        }

        /// <summary>
        /// Creates the view model as an Autofac owned instance, so disposing the Owned wrapper also
        /// ends the lifetime scope that created its dependencies.
        /// </summary>
        public delegate Owned<IExistingSmapViewModel> Factory(SmapInfo smapInfo);
    }
}
