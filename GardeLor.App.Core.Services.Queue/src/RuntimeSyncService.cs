/*
 * Keeps the device's local smap state in step with the backend by sending a hello ping at most
 * once every twelve hours per service instance and acting on the reply. SynchronizeAsync gets or
 * creates the runtime instance, pings, stores the returned dynamic key, and passes system messages
 * and user links to their services. It then compares local smap tokens with the server's list to
 * set or clear errors, start installs and queue update or reinstall jobs. Finally it refreshes or
 * clears task recipients for each token. A static semaphore serialises runs across all instances,
 * while the throttle timestamp and cached runtime instance belong to each instance. Backend
 * failures of the app's base exception type are absorbed and become a connection-error flag and,
 * except for an outdated client, no-connection errors on smaps waiting to install.
 */
namespace GardeLor.App.Core.Services.Queue {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using Acr.UserDialogs;
  using NodaTime;
  using GardeLor.App.Core.Model;
  using GardeLor.App.Core.Model.Jobs;
  using GardeLor.App.Core.Model.Runtime;
  using GardeLor.App.Core.Model.SmapErrors;
  using GardeLor.App.Core.Model.SmapToken;
  using GardeLor.App.Core.Platform.Contract;
  using GardeLor.App.Core.Repo.Transfer.Services;
  using GardeLor.App.Core.Services.Queue.Scheduler;
  using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
  using GardeLor.App.Core.Shared;
  using GardeLor.App.Core.Shared.Exception;
  using GardeLor.App.Core.Shared.IoC;
  using GardeLor.App.Core.Shared.Localization;

  [Service(typeof (IRuntimeSyncService), ServiceBehaviour.NewInstance, ServiceScope.Every)]
  public class RuntimeSyncService : IRuntimeSyncService {
    /// <summary>
    /// Static with one permit, so it serialises synchronisation across every RuntimeSyncService
    /// instance, even though the fields it guards below belong to each instance.
    /// </summary>
    private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

    public RuntimeSyncService(
      ITransferManager transferManager,
      IRuntimeInitializer initializer,
      ISmapInfoService smapInfoService,
      ISmapLifecycleManager smapLifecycleManager,
      IUserDialogs userDialogs,
      ISmapInstallService smapInstallService,
      ISystemMessageService systemMessageService,
      IAccountManagementService accountManagementService,
      ITaskRecipientsService taskRecipientsService,
      Queue queue,
      IClock clock) {
      this.transferManager = transferManager;
      this.initializer = initializer;
      this.smapInfoService = smapInfoService;
      this.smapLifecycleManager = smapLifecycleManager;
      this.userDialogs = userDialogs;
      this.smapInstallService = smapInstallService;
      this.queue = queue;
      this.clock = clock;
      this.systemMessageService = systemMessageService;
      this.accountManagementService = accountManagementService;
      this.taskRecipientsService = taskRecipientsService;
    }

    private readonly ITransferManager transferManager;
    private readonly IRuntimeInitializer initializer;
    private readonly ISmapInfoService smapInfoService;
    private readonly ISmapLifecycleManager smapLifecycleManager;
    private readonly IUserDialogs userDialogs;
    private readonly ISmapInstallService smapInstallService;
    private readonly Queue queue;
    private readonly IClock clock;
    private readonly ISystemMessageService systemMessageService;
    private readonly IAccountManagementService accountManagementService;
    private readonly ITaskRecipientsService taskRecipientsService;

    /// <summary>
    /// Time of the last hello ping that returned a key exchange; null makes SyncNeeded report true.
    /// It is set before the token steps run, so a failure after that point still suppresses retries
    /// for twelve hours unless ResetSyncState clears it.
    /// </summary>
    private Instant? lastSendDateTime;
    /// <summary>
    /// Returned unchanged by calls that the throttle skips.
    /// </summary>
    private RuntimeInstance runtimeInstance;

    /// <summary>
    /// Forces the next SynchronizeAsync call to ping regardless of how recently the last one ran.
    /// </summary>
    public void ResetSyncState() {
      lastSendDateTime = null;
    }

    public async Task<RuntimeInstance> SynchronizeAsync() {
      // Checked once without the lock to avoid waiting, and again after the wait because a caller
      // queued on the semaphore may find that another caller has just completed a sync.
      if (!SyncNeeded()) {
        return runtimeInstance;
      }

      await semaphore.WaitAsync().ConfigureAwait(false);

      try {
        if (!SyncNeeded()) {
          return runtimeInstance;
        }

        runtimeInstance = await initializer.GetOrCreateInstanceAsync(true).ConfigureAwait(false);

        var helloResponse = await transferManager.HelloPingAsync(runtimeInstance).ConfigureAwait(false);

        // With no reply or no key exchange the timestamp stays unset, so the next call pings
        // again; the finally block still releases the semaphore.
        if (helloResponse?.DynamicKeyExchange == null) {
          return runtimeInstance;
        }

        lastSendDateTime = clock.Now();

        SetAndSaveDynamicKey(helloResponse.DynamicKeyExchange, runtimeInstance);

        IList<SystemMessage> systemMessages = helloResponse.SystemMessages ?? new List<SystemMessage>();
        await systemMessageService.SyncMessagesFromBackendAsync(systemMessages).ConfigureAwait(false);

        var userLinks = helloResponse.UserLinks ?? new List<UserLink>();
        await accountManagementService.SetAccountIDsForDeviceAsync(userLinks).ConfigureAwait(false);

        // read tokens.
        var smaps = (await smapInfoService.GetAllAsync().ConfigureAwait(false)).ToList();
        // Taken before HandleSmapInfoChanges starts installs and queues jobs, so both later steps
        // compare the server list against the tokens as they stood at the start of this run.
        List<TokenDescriptor> clientTokenDescriptorList = GetInstalledSmapTokens(smaps);

        IList<BackendTokenDescriptor> serverTokenList = await HandleSmapInfoChanges(
                                                          smaps,
                                                          helloResponse,
                                                          clientTokenDescriptorList);

        await UpdateTaskCreationInformation(clientTokenDescriptorList, serverTokenList);
      }
      catch (BaseJalrefenException exception) {
        accountManagementService.HasConnectionError = true;

        if (exception is ClientOutDatedException) {
          userDialogs.Alert(AppResources.Dialog_ClientOutDated_Text,
                            AppResources.Dialog_ClientOutDated_Title);
        } else {
          await SetNoConnectionErrorsAsync().ConfigureAwait(false);
        }
      }
      finally {
        semaphore.Release();
      }

      // After a handled failure this is the instance fetched in this run, or the previous one if
      // fetching it failed.
      return runtimeInstance;
    }

    /// <summary>
    /// Hands the exchange to the initializer and copies the key onto the instance returned to
    /// callers, so both hold the new key.
    /// </summary>
    private void SetAndSaveDynamicKey(
      DynamicCommunicationKeyExchange dynamicKeyExchange,
      RuntimeInstance runtime) {
      initializer.SetDynamicKey(dynamicKeyExchange);
      runtime.DynamicKey = dynamicKeyExchange.DynamicKey;
    }

    /// <summary>
    /// Picks one token per non-deleted smap, preferring a pending update token over the active one;
    /// OfType drops smaps that have neither.
    /// </summary>
    private static List<TokenDescriptor> GetInstalledSmapTokens(List<SmapInfo> smapInfos) {
      return smapInfos
             .Where(info => !info.IsDeleted)
             .Select(info => info.UpdateToken ?? info.ActiveToken)
             .OfType<TokenDescriptor>()
             .Where(token => token != null)
             .ToList();
    }

    /// <summary>
    /// Reconciles non-deleted local smaps with the server's active token list and returns that
    /// list, or an empty one when the reply has none. Server open-task counts are stored first, one
    /// at a time; every other action is built as a lazy sequence that starts only when Task.WhenAll
    /// enumerates it, so those actions then run concurrently.
    /// </summary>
    private async Task<IList<BackendTokenDescriptor>> HandleSmapInfoChanges(
      List<SmapInfo> smapInfos,
      HelloPing helloResponse,
      List<TokenDescriptor> clientTokenDescriptorList) {
      var smaps = smapInfos.Where(info => !info.IsDeleted).ToList();
      var installedSmaps = smaps.Where(smap => smap.ActiveToken != null).ToList();
      var readyToInstallSmaps = smaps.Where(smap => smap.IsReadyToInstall).ToList();
      var serverTokenList = helloResponse.ActiveToken ?? new List<BackendTokenDescriptor>();

      foreach (var serverToken in serverTokenList) {
        await smapInfoService.SetOpenServerTasksCountAsync(serverToken.TokenId, serverToken.OpenTasksCount)
                             .ConfigureAwait(false);
      }

      // Installed smaps absent from the server list get a licence error unless they already have
      // one. Example: with server ids {A, B}, installed C without an error is selected and
      // installed D with a licence error is not. With an empty server list All is true for every
      // smap, so each installed smap is selected regardless of its licence error.
      var smapsToBeRemoved = installedSmaps
        .Where(smap => serverTokenList.All(serverToken => serverToken.TokenId != smap.TokenId
                                                          && !smap.HasLicenceError))
        .ToList();

      // smaps with licence error that are returned by backend again
      var smapsWithReactivation = installedSmaps
        .Where(smap => serverTokenList.Any(serverToken => serverToken.TokenId == smap.TokenId
                                                          && smap.HasLicenceError));

      // Every installed smap flagged as outdated-client has that error cleared on each sync that
      // gets this far, with no server condition.
      var smapsWithClientOutDatedError = installedSmaps
                                         .Where(smap => smap.HasClientOutDatedError);

      // returned by backend, but not locally installed
      var tokensToReinstall = serverTokenList
                              .Where(serverToken => smaps.All(smap => serverToken.TokenId != smap.TokenId))
                              .Select(serverTokenDescriptor => serverTokenDescriptor.TokenId);

      var tokensToUpdate = clientTokenDescriptorList.OfType<TokenDescriptor>()
                                                    .Where(c => c.NeedsReinstall);

      // Queues an update for a server token whose version or last-update value differs from the
      // matching client token; the join ignores client tokens with no server counterpart.
      var serverTokensToUpdate = clientTokenDescriptorList
                                 .Join(serverTokenList,
                                       clientToken => clientToken.TokenId,
                                       serverToken => serverToken.TokenId,
                                       (clientToken, serverToken) => new { clientToken, serverToken })
                                 .Where(a => ((a.clientToken.Version != a.serverToken.Version)
                                              || (a.clientToken.LastUpdate != a.serverToken.LastUpdate)))
                                 .Select(a => a.serverToken);

      // Also queues an update when the server has assigned a user id that the client token lacks.
      var tokensToUpdateRoles = clientTokenDescriptorList
                                .Join(serverTokenList,
                                      clientToken => clientToken.TokenId,
                                      serverToken => serverToken.TokenId,
                                      (clientToken, serverToken) => new {clientToken, serverToken})
                                .Where(a => !a.clientToken.UserId.HasValue && a.serverToken.UserId.HasValue)
                                .Select(a => a.serverToken);

      // Both sequences yield elements of serverTokenList itself, so Distinct keeps one update job
      // for a token that meets both conditions.
      serverTokensToUpdate = serverTokensToUpdate.Concat(tokensToUpdateRoles).Distinct();

      var setErrorTasks = smapsToBeRemoved.Select(smap => smapLifecycleManager.SetErrorAsync(smap.TokenId, new LicenceSmapError()));
      var unsetErrorTasks = smapsWithReactivation.Select(smap => smapLifecycleManager.UnSetErrorAsync<LicenceSmapError>(smap.TokenId));
      var unsetClientOutDatedErrorTasks = smapsWithClientOutDatedError.Select(smap => smapLifecycleManager.UnSetErrorAsync<ClientOutDatedSmapError>(smap.TokenId));
      var reinstallSmapTasks = tokensToReinstall.Select(tokenId => smapInstallService.InstallAsync(tokenId));
      // Forms waiting to install without a security ID (null) are skipped here; they only receive a
      // no-connection error if a later sync fails. An account form's empty ID registers by its owner's link.
      var readyToInstallTasks = readyToInstallSmaps
        .Where(smap => smap.SecurityId != null)
        .Select(smap => smapInstallService.InstallAsync(smap.TokenId, smap.SecurityId));

      var solveCachedErrorTasks =
        tokensToUpdate.Select(token => queue.AddJobAsync(new SmapReinstallJob(token.TokenId)));
      var updateTokensTasks =
        serverTokensToUpdate.Select(token => queue.AddJobAsync(new SmapUpdateJob(token.TokenId)));

      // Any failing task faults the whole await, and some of the other tasks may already have run.
      // A BaseJalrefenException raised here reaches the handler in SynchronizeAsync.
      await Task.WhenAll(unsetErrorTasks
                           .Union(setErrorTasks)
                           .Union(unsetClientOutDatedErrorTasks)
                           .Union(reinstallSmapTasks)
                           .Union(readyToInstallTasks)
                           .Union(solveCachedErrorTasks)
                           .Union(updateTokensTasks)).ConfigureAwait(false);

      return serverTokenList;
    }

    private async Task UpdateTaskCreationInformation(List<TokenDescriptor> clientTokenDescriptorList,
                                                     IList<BackendTokenDescriptor> serverTokenList) {
      // Yields the server descriptor for each client token that the server also lists; tokens
      // present on only one side are neither updated nor cleared.
      var allTokens = clientTokenDescriptorList
                      .Join(serverTokenList,
                            clientToken => clientToken.TokenId,
                            serverToken => serverToken.TokenId,
                            (clientToken, serverToken) => serverToken);

      // Handles one token at a time, in join order.
      foreach (var token in allTokens) {
        if (token.HasSmapFeatureActivated(SmapFeatureEnum.TaskCreationActivated)) {
          await taskRecipientsService.UpdateAsync(token.TokenId).ConfigureAwait(false);
        } else {
          await taskRecipientsService.ClearAsync(token.TokenId).ConfigureAwait(false);
        }
      }
    }

    private bool SyncNeeded() {
      if (!lastSendDateTime.HasValue) {
        return true;
      }

      // Example: a last ping at 08:00 gives false at 19:59 (11 h 59 min) and true from 20:00.
      return clock.Now().Minus(lastSendDateTime.Value) >= Duration.FromHours(12);
    }

    /// <summary>
    /// Reads all smaps afresh, including deleted ones flagged ready to install, and sets the errors
    /// one after another.
    /// </summary>
    private async Task SetNoConnectionErrorsAsync() {
      var readyToInstallSmaps = (await smapInfoService.GetAllAsync().ConfigureAwait(false))
                                .Where(smapInfo => smapInfo.IsReadyToInstall)
                                .ToList();

      foreach (var smapInfo in readyToInstallSmaps) {
        await smapLifecycleManager.SetErrorAsync(smapInfo.TokenId, new NoConnectionSmapError()).ConfigureAwait(false);
      }
    }
  }
}
