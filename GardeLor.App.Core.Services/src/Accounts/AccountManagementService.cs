/*
 * Holds the device's linked user accounts in memory and raises AccountsChanged when that list is
 * replaced or the connection-error flag flips. Unregistering an account runs a fixed sequence.
 * First it refuses, with an alert listing app names, if any non-deleted smap info still references
 * the account's user ID. Then it asks for destructive confirmation and calls the transfer manager.
 * Only a successful unregister leads on to the upload center sync; connection failures and other
 * failures each show their own alert and stop there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Repo.Transfer.Services;

namespace GardeLor.App.Core.Services.Accounts
{
    [Service(typeof(IAccountManagementService), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class AccountManagementService : IAccountManagementService
    {
        /// <summary>
        /// Holds only non-pending accounts and is refilled in place by SetAccountIDsForDeviceAsync;
        /// GetAccountIDsForDevice hands out this same instance, so callers see later refills.
        /// </summary>
        private readonly List<UserLink> accounts;
        private readonly ILogService logService;
        private readonly ISmapInfoService smapInfoService;
        /// <summary>
        /// Resolved through Value only after a successful unregister, so the upload center service
        /// is not created until then.
        /// </summary>
        private readonly Lazy<UploadCenterService> uploadCenterService;
        private readonly ITransferManager transferManager;
        private readonly IUserDialogs userDialogs;
        private bool hasConnectionError;

        public AccountManagementService(
            ITransferManager transferManager,
            IUserDialogs userDialogs,
            ISmapInfoService smapInfoService,
            Lazy<UploadCenterService> uploadCenterService,
            ILogService logService)
        {
            if (transferManager == null)
                throw new ArgumentNullException(nameof(transferManager));
            if (userDialogs == null)
                throw new ArgumentNullException(nameof(userDialogs));
            if (smapInfoService == null)
                throw new ArgumentNullException(nameof(smapInfoService));
            if (uploadCenterService == null)
                throw new ArgumentNullException(nameof(uploadCenterService));
            if (logService == null)
                throw new ArgumentNullException(nameof(logService));

            this.accounts = new List<UserLink>();
            this.transferManager = transferManager;
            this.userDialogs = userDialogs;
            this.smapInfoService = smapInfoService;
            this.uploadCenterService = uploadCenterService;
            this.logService = logService;
        }

        /// <summary>
        /// Becomes true on the first SetAccountIDsForDeviceAsync call and is not reset anywhere in
        /// this class.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public bool HasConnectionError
        {
            get { return this.hasConnectionError; }
            set
            {
                // Raises AccountsChanged only on an actual change; assigning the current value
                // does nothing.
                if (this.hasConnectionError == value)
                    return;

                this.hasConnectionError = value;
                OnAccountsChanged();
            }
        }

        public async Task UnregisterDeviceForAccountAsync(UserLink account)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));

            // The usage check runs before the confirmation dialog, so the user is never asked to
            // confirm an unregister that would then be refused.
            var canUnregister = await CanUnregisterAccountAsync(account)
                .ConfigureAwait(false);
            if (!canUnregister)
                return;

            var confirmed = await ConfirmUnregisterAsync(account)
                .ConfigureAwait(false);
            if (!confirmed)
                return;

            try
            {
                await this.transferManager.UnRegisterDeviceAsync(account.UserId)
                    .ConfigureAwait(false);
            }
            catch (SmapConnectionException exception)
            {
                // A connection failure gets its own message and is not logged; returning here
                // skips the backend sync.
                await this.userDialogs.AlertAsync(
                        AppResources.AccountManagementService_UnregisterNeedsConnection_Message,
                        AppResources.AccountManagementService_UnregisterNeedsConnection_Title)
                    .ConfigureAwait(false);
                return;
            }
            catch (Exception exception)
            {
                // Any other failure is logged before the generic failure alert, and the sync is
                // skipped as well.
                this.logService.Error(exception);
                await this.userDialogs.AlertAsync(
                        AppResources.AccountManagementService_UnregisterFailed_Message,
                        AppResources.AccountManagementService_UnregisterFailed_Title)
                    .ConfigureAwait(false);
                return;
            }


            // Reached only when UnRegisterDeviceAsync completed without throwing.
            await this.uploadCenterService.Value.SyncWithBackendAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the dialog's task directly, which yields true when the user picks the OK text;
        /// the account's Email is formatted into the message.
        /// </summary>
        private Task<bool> ConfirmUnregisterAsync(UserLink account)
        {
            var confirmConfig = new DestructiveConfirmConfig
            {
                Message = string.Format(
                    AppResources.AccountItemViewModel_ConfirmDeregister_Message,
                    account.Email),
                Title = AppResources.AccountItemViewModel_ConfirmDeregister_Title,
                OkText = AppResources.AccountItemViewModel_ConfirmDeregister_Ok,
                CancelText = AppResources.AccountItemViewModel_ConfirmDeregister_Cancel
            };

            var confirmation = this.userDialogs.ConfirmAsync(confirmConfig);
            return confirmation;
        }

        private async Task<bool> CanUnregisterAccountAsync(UserLink account)
        {
            var allSmapInfos = await this.smapInfoService.GetAllAsync()
                .ConfigureAwait(false);

            // An info counts if it is not deleted and either has a token whose ActiveToken belongs
            // to the user, or has an UpdateToken for the user. For example, an info with HasToken
            // false and a matching ActiveToken but no UpdateToken does not count. A null token
            // compares as null and never matches.
            var usageSmapInfos = allSmapInfos.Where(info => ((info.HasToken && info.ActiveToken?.UserId == account.UserId)
                                                          || info.UpdateToken?.UserId == account.UserId)
                                                         && !info.IsDeleted)
                .ToList();

            if (!usageSmapInfos.Any())
                return true;

            // Names are joined with ", ", e.g. "A, B", and appended on a new line after the
            // formatted message.
            var usageSmapNames = string.Join(", ",
                usageSmapInfos.Select(info => info.AppName));

            await this.userDialogs.AlertAsync(
                    string.Format(
                        AppResources.AccountManagementService_UserHasInstalledSmaps_Message,
                        account.Email) + Environment.NewLine + usageSmapNames,
                    AppResources.AccountManagementService_UserHasInstalledSmaps_Title)
                .ConfigureAwait(false);

            return false;
        }

        public List<UserLink> GetAccountIDsForDevice()
        {
            return this.accounts;
        }

        public Task SetAccountIDsForDeviceAsync(IEnumerable<UserLink> accountList)
        {
            if (accountList == null)
                throw new ArgumentNullException(nameof(accountList));

            this.accounts.Clear();
            // Pending accounts are dropped, and the list is cleared first, so this replaces rather
            // than merges.
            this.accounts.AddRange(accountList.Where(a => !a.IsPending).ToList());
            IsInitialized = true;
            // When the flag was true this already raises AccountsChanged, and the next line raises
            // it again, so listeners can get two events from one call.
            HasConnectionError = false;
            OnAccountsChanged();

            return Task.CompletedTask;
        }

        private void OnAccountsChanged()
        {
            AccountsChanged?.Invoke(this, new EventArgs());
        }

        public event EventHandler AccountsChanged;
    }
}
