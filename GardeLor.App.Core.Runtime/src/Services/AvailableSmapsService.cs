/*
 * Keeps two cached, name-sorted lists of smaps that can be installed: one built from tokens linked
 * to the device's accounts and one from server demo tokens. Each list is rebuilt lazily when its
 * invalid flag is set, by fetching tokens from the transfer manager and dropping any whose id is
 * already installed and not deleted. Connection and server failures during a rebuild are swallowed
 * and reported through a messenger message instead of being thrown. Installing through this
 * service, or an account change, marks the affected list stale so the next request reloads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Runtime;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Runtime.ViewModel.Installation;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using MvvmCross.Plugin.Messenger;
using static GardeLor.App.Core.Shared.IoC.ServiceScope;
using static GardeLor.App.Core.Shared.IoC.ServiceBehaviour;

namespace GardeLor.App.Core.Runtime.Services
{
    [Service(typeof(IAvailableSmapsService), Singleton)]
    public class AvailableSmapsService : IAvailableSmapsService
    {
        readonly IMvxMessenger messenger;
        readonly IAccountManagementService accountManagementService;
        readonly InstallableSmapViewModel.Factory installableSmapFactory;

        protected ISmapInstallService smapInstallService;
        protected ITransferManager transferManager;
        protected IConnectivity connectivity;
        protected ILogService logService;
        protected ISmapInfoService smapInfoService;

        public bool AreUserSmapsLoaded { get; private set; }

        public bool IsRegistered { get; private set; }

        public bool AreDemoSmapsLoaded { get; private set; }

        /// <summary>
        /// Null until the first completed load; the public getters return a new empty list in that
        /// case.
        /// </summary>
        IReadOnlyList<IInstallableSmapViewModel>? InstallableDemoSmaps;
        IReadOnlyList<IInstallableSmapViewModel>? InstallableUserSmaps;

        bool userSmapsCacheIsInvalid;
        bool demoSmapsCacheIsInvalid;

        public AvailableSmapsService(InstallableSmapViewModel.Factory installableSmapFactory,
            IMvxMessenger messenger,
            ISmapInstallService smapInstallService,
            ITransferManager transferManager,
            IConnectivity connectivity,
            ILogService logService,
            ISmapInfoService smapInfoService,
            IAccountManagementService accountManagementService)
        {
            // Both caches start stale so the first request for each list goes to the server.
            userSmapsCacheIsInvalid = true;
            demoSmapsCacheIsInvalid = true;

            this.smapInstallService = smapInstallService ?? throw new ArgumentNullException(nameof(smapInstallService));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.transferManager = transferManager ?? throw new ArgumentNullException(nameof(transferManager));
            this.connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
            this.logService = logService ?? throw new ArgumentNullException(nameof(logService));
            this.smapInfoService = smapInfoService ?? throw new ArgumentNullException(nameof(smapInfoService));
            this.accountManagementService = accountManagementService ?? throw new ArgumentNullException(nameof(accountManagementService));
            this.installableSmapFactory = installableSmapFactory ?? throw new ArgumentNullException(nameof(installableSmapFactory));

            // Account changes arrive through this subscription, so the user list is reloaded on
            // the next request.
            accountManagementService.AccountsChanged += OnAccountsChanged;
        }

        /// <summary>
        /// Marks only the user list stale and raises UserSmapsChanged; AreUserSmapsLoaded keeps its
        /// value here, unlike InvalidateUserSmapCache.
        /// </summary>
        void OnAccountsChanged(object sender, EventArgs args)
        {
            userSmapsCacheIsInvalid = true;
            OnUserSmapsChanged();
        }

        public async Task<IReadOnlyList<IInstallableSmapViewModel>> GetInstallableUserSmapsAsync()
        {
            if (userSmapsCacheIsInvalid)
            {
                // Cleared before the await, so a caller arriving while a load is running skips
                // loading and gets the current list, or an empty one. If the load returns early
                // because the device is offline or preconditions fail, the flag stays cleared and
                // the old list is served until something invalidates it.
                userSmapsCacheIsInvalid = false;
                try
                {
                    await LoadUserListAsync().ConfigureAwait(false);
                }
                catch
                {
                    // Only exceptions that LoadUserListAsync does not catch itself reach here; the
                    // cache is marked stale again so the next call retries.
                    userSmapsCacheIsInvalid = true;
                    throw;
                }
            }
            return InstallableUserSmaps ?? new List<IInstallableSmapViewModel>();
        }

        public async Task<IReadOnlyList<IInstallableSmapViewModel>> GetInstallableDemoSmapsAsync()
        {
            if (demoSmapsCacheIsInvalid)
            {
                // Unlike the user list, the flag is cleared only after the load finishes, so an
                // exception leaves it set and every concurrent caller starts its own load.
                await LoadDemoListAsync().ConfigureAwait(false);
                demoSmapsCacheIsInvalid = false;
            }
            return InstallableDemoSmaps ?? new List<IInstallableSmapViewModel>();
        }

        public async Task<IInstallableSmapViewModel?> GetInstallableSmapAsync(Guid tokenId)
        {
            // Both lists are loaded if stale; the user list is searched first, so a token id
            // present in both resolves to the user entry.
            var userSmaps = await GetInstallableUserSmapsAsync().ConfigureAwait(false);
            var demoSmaps = await GetInstallableDemoSmapsAsync().ConfigureAwait(false);
            return userSmaps.Concat(demoSmaps).FirstOrDefault(x => x.Token?.TokenId == tokenId);
        }

        /// <summary>
        /// Also resets AreUserSmapsLoaded, which only a successful reload sets back to true.
        /// </summary>
        public void InvalidateUserSmapCache()
        {
            userSmapsCacheIsInvalid = true;
            AreUserSmapsLoaded = false;
        }

        public void InvalidateDemoSmapCache()
        {
            demoSmapsCacheIsInvalid = true;
            AreDemoSmapsLoaded = false;
        }

        /// <summary>
        /// Looks only in the already cached lists and triggers no load; an id found in neither does
        /// nothing.
        /// </summary>
        public async Task InstallSmapAsync(Guid tokenId)
        {
            var smap = InstallableUserSmaps?.FirstOrDefault(x => x.Token?.TokenId == tokenId);
            if (smap is not null && smap.Token is not null)
            {
                // User tokens are installed from the whole token with an empty string argument;
                // the user list is then marked stale so the installed token is filtered out on
                // reload.
                await smapInstallService.InstallAsync(smap.Token, "").ConfigureAwait(false);
                userSmapsCacheIsInvalid = true;
                return;
            }

            var demoSmap = InstallableDemoSmaps?.FirstOrDefault(x => x.Token?.TokenId == tokenId);
            if (demoSmap is not null && demoSmap.SecurityId is not null && demoSmap.Token is not null)
            {
                // Demo tokens need a SecurityId and are installed by token id with it.
                await smapInstallService.InstallAsync(demoSmap.Token.TokenId, demoSmap.SecurityId).ConfigureAwait(false);
                demoSmapsCacheIsInvalid = true;
            }
        }

        #region REPLACE

        async Task LoadDemoListAsync()
        {
            // Offline: the list and AreDemoSmapsLoaded are left unchanged and no error message is
            // published.
            if (!connectivity.IsConnected)
            {
                return;
            }

            try
            {
                await ReplaceInstallableDemoSmapsAsync().ConfigureAwait(false);
                AreDemoSmapsLoaded = true;
            }
            catch (BaseJalrefenException exc) when 
                (exc is SmapConnectionException or SmapServerException)
            {
                // Both exception types lead to the same ConnectionError message, but only server
                // errors are logged. Other exceptions propagate to the caller.
                if (exc is SmapServerException serverException)
                {
                    logService.Error(serverException);
                }
                var error = new SmapServiceErrorMessage(this, SmapServiceErrorStateEnum.ConnectionError);
                messenger.Publish(error);
            }
        }

        async Task LoadUserListAsync()
        {
            if (!connectivity.IsConnected)
            {
                return;
            }

            // Skips loading while the account service reports a connection error or is not yet
            // initialized.
            if (!TestPreConditions())
            {
                return;
            }

            try
            {
                await ReplaceInstallableSmapsAsync().ConfigureAwait(false);
                AreUserSmapsLoaded = true;
            }
            catch (BaseJalrefenException exc) when
                (exc is SmapConnectionException or SmapServerException)
            {
                if (exc is SmapServerException serverException)
                {
                    logService.Error(serverException);
                }
                var error = new SmapServiceErrorMessage(this, SmapServiceErrorStateEnum.ConnectionError);
                messenger.Publish(error);
            }
        }

        /// <summary>
        /// Returns true only when there is no connection error and the account service is
        /// initialized.
        /// </summary>
        bool TestPreConditions()
        {
            if (accountManagementService.HasConnectionError)
            {
                return false;
            }
            return accountManagementService.IsInitialized; 
        }

        async Task<List<TokenDescriptor>>  GetServerTokensForUserAsync(IEnumerable<UserLink> userLinks)
        {
            // Queries every account link concurrently; an exception other than a missing
            // registration from any lookup fails the whole call.
            var result = await
                userLinks.Select(GetTokensForUserAsync)
                         .WhenAll()
                         .ConfigureAwait(false);

            // IsRegistered was set true by GetServerTokensAsync; it is cleared when no link has a
            // registration. Example: three links, all throwing
            // RuntimeRegistrationNotFoundException, give false.
            if (!result.Any(x => x.Item1))
            {
                IsRegistered = false;
            }

            // Tokens of all registered links are merged. Example: links returning 2 and 3 tokens
            // plus one unregistered link give 5 tokens, duplicates kept.
            var serverTokens = result.Where(x => x.Item1 && x.Item2 != null)
                                     .SelectMany(x => x.Item2)
                                     .ToList();
            return serverTokens;
        }

        async Task<(bool, List<TokenDescriptor>?)> GetTokensForUserAsync(UserLink userLink)
        {
            try
            {
                var tokens = await transferManager.GetTokensForUserId(userLink.UserId).ConfigureAwait(false);
                return (true, tokens);
            }
            catch (RuntimeRegistrationNotFoundException)
            {
                // A missing registration is reported as a false flag rather than an exception, so
                // the other links still contribute.
                return (false, null);
            }
        }

        async Task ReplaceInstallableSmapsAsync()
        {
            var serverTokens = await GetServerTokensAsync().ConfigureAwait(false);
            // An empty server result sets an empty list directly and skips the installed-smap
            // query.
            if (!serverTokens.Any())
            {
                InstallableUserSmaps = new List<IInstallableSmapViewModel>();
                return;
            }

            var installableSmapViewModels = await GetInstallableSmapViewModelsAsync(serverTokens).ConfigureAwait(false);
            InstallableUserSmaps = installableSmapViewModels;
        }

        async Task ReplaceInstallableDemoSmapsAsync()
        {
            // Demo tokens are passed on as TokenDescriptor values and go through the same
            // filtering and view model creation as user tokens.
            var serverTokens = await GetServerDemoTokensAsync().ConfigureAwait(false);
            if (!serverTokens.Any())
            {
                InstallableDemoSmaps = new List<IInstallableSmapViewModel>();
                return;
            }

            var installableSmapViewModels = await GetInstallableSmapViewModelsAsync(serverTokens).ConfigureAwait(false);
            InstallableDemoSmaps = installableSmapViewModels;
        }

        async Task<List<TokenDescriptor>> GetServerTokensAsync()
        {
            // No links means the device counts as unregistered and no server call is made.
            var userLinks = accountManagementService.GetAccountIDsForDevice();
            if (!userLinks.Any())
            {
                IsRegistered = false;
                return new List<TokenDescriptor>();
            }

            IsRegistered = true;

            return await GetServerTokensForUserAsync(userLinks).ConfigureAwait(false);
        }

        async Task<List<DemoTokenDescriptor>> GetServerDemoTokensAsync()
        {
            // A null result from the transfer manager is treated as an empty list.
            return await transferManager.GetDemoTokens().ConfigureAwait(false)
                ?? new List<DemoTokenDescriptor>();
        }

        async Task<List<IInstallableSmapViewModel>> GetInstallableSmapViewModelsAsync(IEnumerable<TokenDescriptor> serverTokens)
        {
            // The factory is called once per remaining token, so each reload produces new view
            // model instances.
            return (await GetInstallableTokensAsync(serverTokens).ConfigureAwait(false)).Select(installableSmapFactory.Invoke).ToList();
        }

        /// <summary>
        /// Excludes server tokens whose id matches an installed smap, then sorts by Name. Example:
        /// server tokens C, A, B with B installed give A, C.
        /// </summary>
        async Task<IOrderedEnumerable<TokenDescriptor>> GetInstallableTokensAsync(IEnumerable<TokenDescriptor> serverTokens)
        {
            var tokenIds = await GetInstalledTokenIdsAsync().ConfigureAwait(false);
            return serverTokens
                .Where(st => tokenIds.All(ct => ct != st.TokenId))
                .OrderBy(t => t.Name);
        }

        /// <summary>
        /// Deleted entries are ignored, so a token whose smap was deleted is offered for
        /// installation again.
        /// </summary>
        async Task<IEnumerable<Guid>> GetInstalledTokenIdsAsync() =>
            (await smapInfoService.GetAllAsync().ConfigureAwait(false))
            .Where(s => !s.IsDeleted).Select(s => s.TokenId);

        #endregion REPLACE

        public event EventHandler? UserSmapsChanged;

        /// <summary>
        /// In this class the event is raised only when the account service reports changed
        /// accounts.
        /// </summary>
        protected virtual void OnUserSmapsChanged()
        {
            UserSmapsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
