/*
 * Turns one data-record entry in a list into bindable state and commands, and decides what a tap
 * on that entry does. InteractAsync first hands any error flagged on RecordEntry to
 * HandleErrorsOnInteraction, which shows a dialog and may clear the flag or delete the local copy.
 * It then either assigns and downloads the record through the roaming lock and loader, or opens
 * the form presenter for the local copy. Server calls run through ActAndHandleExceptions, which
 * keeps IsUpdating true while they run and turns known exceptions into error flags on RecordEntry.
 * The derived flags (HasError, IsLocalAvailable, IsRoaming, State) all read IsUpdating, and the
 * DependsOn attributes list which properties each one follows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using NodaTime;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.NavigationObjects;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Runtime.ViewModel.RenameRecordDialog;
using GardeLor.App.Core.Runtime.ViewModel.TaskSubmission;
using GardeLor.App.Core.Services.Factories;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;
using Plugin.Connectivity.Abstractions;

namespace GardeLor.App.Core.Runtime.ViewModel.RecordEntry
{
    [Service(typeof(TaskRecordEntryViewModel))]
    public class TaskRecordEntryViewModel : RecordEntryViewModel
    {
        /// <summary>
        /// Delegate called with a server record id and an SMAP token; it builds the loader that
        /// downloads a roaming record once the lock assigns it to this runtime.
        /// </summary>
        private readonly RoamingRecordLoader.Factory roamingRecordLoaderFactory;
        private readonly IRoamingRecordLock roamingRecordLock;
        private readonly ISmapModuleCache smapModuleCache;

        /// <summary>
        /// Each dependency is null-checked here, and all but three are passed on to the base class;
        /// only the roaming loader factory, the roaming lock and the module cache are stored in
        /// this class.
        /// </summary>
        public TaskRecordEntryViewModel(
            IDataRecordEntry recordEntry,
            IRecordPdfViewer recordPdfViewer,
            RoamingRecordLoader.Factory roamingRecordLoaderFactory,
            ISmapLoader smapLoader,
            IUserDialogs userDialogs,
            IMvxNavigationService navigationService,
            IDataRecordService dataRecordService,
            IRoamingRecordLock roamingRecordLock,
            ILogService logService,
            IConnectivity connectivity,
            HumanReadableInstantConverter humanReadableInstantConverter,
            ISmapModuleCache smapModuleCache) : base(recordEntry,
            recordPdfViewer,
            smapLoader,
            userDialogs,
            navigationService,
            dataRecordService,
            logService,
            connectivity,
            humanReadableInstantConverter)
        {
            if (recordEntry == null) throw new ArgumentNullException(nameof(recordEntry));
            if (recordPdfViewer == null) throw new ArgumentNullException(nameof(recordPdfViewer));
            if (roamingRecordLoaderFactory == null) throw new ArgumentNullException(nameof(roamingRecordLoaderFactory));
            if (smapLoader == null) throw new ArgumentNullException(nameof(smapLoader));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (navigationService == null) throw new ArgumentNullException(nameof(navigationService));
            if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
            if (roamingRecordLock == null) throw new ArgumentNullException(nameof(roamingRecordLock));
            if (logService == null) throw new ArgumentNullException(nameof(logService));
            if (connectivity == null) throw new ArgumentNullException(nameof(connectivity));
            if (humanReadableInstantConverter == null) throw new ArgumentNullException(nameof(humanReadableInstantConverter));
            if (smapModuleCache == null) throw new ArgumentNullException(nameof(smapModuleCache));

            this.roamingRecordLoaderFactory = roamingRecordLoaderFactory;
            this.roamingRecordLock = roamingRecordLock;
            this.smapModuleCache = smapModuleCache;
            // Created once per view model so a view can subscribe to it; OpenRenameRecordDialog
            // raises it with a fresh RenameRecordViewModel each time.
            OpenRenameRecordDialogInteraction = new MvxInteraction<RenameRecordViewModel>();
        }

        /// <summary>
        /// While an operation runs, HasError is false even if RecordEntry has an error flag, so the
        /// list shows the updating state instead of a stale error.
        /// </summary>
        [DependsOn(nameof(IsUpdating))]
        public bool HasError => !IsUpdating && RecordEntry.HasError;

        [DependsOn(nameof(State))]
        public bool IsInErrorState => State == RecordEntryStateEnum.HasError;

        private bool isUpdating;
        public bool IsUpdating
        {
            get => isUpdating;
            set => SetProperty(ref isUpdating, value);
        }

        /// <summary>
        /// PDF export stays possible when the only error is that the record is assigned to another
        /// device, since a local copy may still exist in that state.
        /// </summary>
        protected override bool CanShowAsPdfCommand()
        {
            return !HasError || RecordEntry.Error == DataRecordEntryErrorEnum.AssignedToOtherDevice;
        }

        /// <summary>
        /// Runs a server operation with IsUpdating raised so the bindings that depend on it
        /// refresh, then maps known failures to flags on RecordEntry rather than rethrowing them.
        /// The next tap turns the flags into dialogs in HandleErrorsOnInteraction. An exception
        /// that no clause here catches still propagates, but the finally block always resets
        /// IsUpdating.
        /// </summary>
        private async Task ActAndHandleExceptions(Func<Task> act)
        {
            try
            {
                IsUpdating = true;
                await act();
            }
            catch (ClientOutDatedException)
            {
                RecordEntry.IsToNewForRuntime = true;
            }
            catch (DataRecordOperationForbiddenException exc) when (exc.State == DataRecordOperationForbiddenException.StateEnum.Readonly ||
                                                                    exc.State == DataRecordOperationForbiddenException.StateEnum.WrongRuntime ||
                                                                    exc.State == DataRecordOperationForbiddenException.StateEnum.WrongRevision ||
                                                                    exc.State == DataRecordOperationForbiddenException.StateEnum.WrongToken)
            {
                // The four listed states all mean the server no longer accepts this client's view
                // of the record, so they share the obsolete-server flag; a
                // DataRecordOperationForbiddenException whose State matches neither filter is not
                // handled by either of these two clauses.
                RecordEntry.IsServerStateObsolete = true;
            }
            catch (DataRecordOperationForbiddenException exc) when (exc.State == DataRecordOperationForbiddenException.StateEnum.RecordIncomplete)
            {
                RecordEntry.IsServerRecordIncomplete = true;
            }
            catch (ServerDataRecordNotFoundException)
            {
                RecordEntry.IsServerStateObsolete = true;
            }
            catch (SmapConnectionException)
            {
                RecordEntry.WasOfflineLastTime = true;
            }
            catch (BaseJalrefenException exc)
            {
                // Any BaseJalrefenException that no earlier clause matched is logged and shown
                // later as a generic download error.
                logService.Error(exc);
                RecordEntry.HasUnknownDownloadError = true;
            }
            finally
            {
                IsUpdating = false;
            }
        }

        [DependsOn(nameof(CanOpenTaskSubmission))]
        public AsyncCommand OpenTaskSubmissionCommand => openTaskSubmissionCommand ?? (openTaskSubmissionCommand = new AsyncCommand(OpenTaskSubmissionAsync, () => CanOpenTaskSubmission));
        private AsyncCommand openTaskSubmissionCommand;

        public AdvancedCommand OpenRenameRecordDialogCommand => renameRecordCommand ?? (renameRecordCommand = new AdvancedCommand(AppResources.SmapDrafts_Command_Rename, OpenRenameRecordDialog, () => RecordEntry.IsDraft));
        private AdvancedCommand renameRecordCommand;

        private Task OpenTaskSubmissionAsync()
        {
            // Without a local record id there is nothing to submit, so the command completes
            // without navigating.
            if (!LocalRecordId.HasValue) return Task.CompletedTask;
            var nav = new TaskSubmissionViewModel.NavigationObject(SmapToken.TokenId, LocalRecordId.Value);
            return navigationService.Navigate<TaskSubmissionViewModel, TaskSubmissionViewModel.NavigationObject>(nav);
        }

        private void OpenRenameRecordDialog()
        {
            // Token and id are copied into locals before the dialog opens, so the rename callback
            // acts on the record that was shown when the dialog was raised.
            var smapToken = SmapToken;
            var localRecordId = RecordEntry.LocalRecordId;
            if (!localRecordId.HasValue) return;

            var renameViewModel = new RenameRecordViewModel(
                RecordEntry.Title,
                newTitle => dataRecordService.RenameAsync(smapToken, localRecordId.Value, newTitle)
            );

            OpenRenameRecordDialogInteraction.Raise(renameViewModel);
        }

        public MvxInteraction<RenameRecordViewModel> OpenRenameRecordDialogInteraction { get; }

        [DependsOn(nameof(HasError))]
        [DependsOn(nameof(RecordEntry))]
        public bool CanOpenTaskSubmission => RecordEntry.IsLocalAvailable && !HasError;

        public AsyncCommand ChangeDeviceCommand => changeDeviceCommand ?? (changeDeviceCommand = new AsyncCommand(
            ChangeDeviceAsync,
            () => ServerRecordId != null && IsLocalAvailable && !HasError));
        private AsyncCommand changeDeviceCommand;

        [DependsOn(nameof(IsUpdating))]
        [DependsOn(nameof(HasError))]
        public bool IsLocalAvailable => RecordEntry.IsLocalAvailable &&
                                        !IsUpdating &&
                                        !HasError;

        [DependsOn(nameof(IsUpdating))]
        [DependsOn(nameof(HasError))]
        public bool IsRoaming => !RecordEntry.IsLocalAvailable &&
                                        !IsUpdating &&
                                        !HasError;

        [DependsOn(nameof(IsUpdating))]
        public bool IsAssignedToOtherDevice => RecordEntry.IsAssignedToOtherDevice &&
                                              !IsUpdating;

        [DependsOn(nameof(IsUpdating))]
        public bool IsLocalObsoleteButReassignable => RecordEntry.Error == DataRecordEntryErrorEnum.LocalObsoleteButReassignable &&
                                                     !IsUpdating;

        [DependsOn(nameof(IsUpdating))]
        [DependsOn(nameof(IsRoaming))]
        [DependsOn(nameof(IsLocalAvailable))]
        [DependsOn(nameof(HasError))]
        public RecordEntryStateEnum State
        {
            // Checks run in a fixed priority. For example, while IsUpdating is true
            // IsLocalAvailable is false, so the result is IsUpdating. With an error flagged that
            // is also LocalObsoleteButReassignable and assigned to another device, the
            // reassignable state wins. The last checks still catch
            // RecordEntry.IsAssignedToOtherDevice when HasError is false.
            get
            {
                if (IsLocalAvailable)
                    return RecordEntryStateEnum.Local;
                if (IsUpdating)
                    return RecordEntryStateEnum.IsUpdating;
                if (HasError)
                {
                    // A plain error is reported only when neither of the two special error kinds
                    // applies.
                    if (!IsAssignedToOtherDevice && !IsLocalObsoleteButReassignable)
                        return RecordEntryStateEnum.HasError;
                    if (IsLocalObsoleteButReassignable)
                        return RecordEntryStateEnum.IsLocalObsoleteButReassignable;
                    if (IsAssignedToOtherDevice)
                        return RecordEntryStateEnum.IsAssignedToOtherDevice;
                }
                if (IsLocalObsoleteButReassignable)
                    return RecordEntryStateEnum.IsLocalObsoleteButReassignable;
                if (IsAssignedToOtherDevice)
                    return RecordEntryStateEnum.IsAssignedToOtherDevice;
                if (IsRoaming)
                    return RecordEntryStateEnum.IsRoaming;
                return RecordEntryStateEnum.None;
            }
        }

        /// <summary>
        /// Tasks show their assignment date and other records their modification date; a task with
        /// no AssignmentDate yields a null timestamp.
        /// </summary>
        public override string Timestamp => RecordType == RecordTypeEnum.Task
            ? AssignmentDate?.ToHumanReadable(humanReadableInstantConverter)
            : RecordEntry.ModifiedDate.ToHumanReadable(humanReadableInstantConverter);

        public Instant? AssignmentDate => RecordEntry.AssignmentDate;

        /// <summary>
        /// A tap during an update is ignored, so the same entry cannot start a second server
        /// operation.
        /// </summary>
        public override async Task InteractAsync()
        {
            if (IsUpdating) return;

            if (await HandleErrorsOnInteraction()) 
                return;

            // Also taken when HandleErrorsOnInteraction returned false but an error is still
            // flagged, because IsLocalAvailable is false whenever HasError is true.
            if (!IsLocalAvailable)
            {
                await AssignDownloadDataRecordAsync();
                return;
            }

            await ShowDataRecordAsync();
        }

        /// <summary>
        /// Returns true when the tap has been fully handled by a dialog and InteractAsync must
        /// stop, and false when it should go on to download or open the record. Error kinds not
        /// listed reach the default branch and return false.
        /// </summary>
        private async Task<bool> HandleErrorsOnInteraction()
        {
            if (!HasError) return false;

            switch (RecordEntry.Error)
            {
                case DataRecordEntryErrorEnum.ServerStateIsObsolete:
                    {
                        await userDialogs.AlertAsync(
                            AppResources.Dialog_DataRecord_ServerStateIsObsolete_Message,
                            AppResources.Dialog_DataRecord_ServerStateIsObsolete_Title,
                            AppResources.Dialog_DataRecord_ServerStateIsObsolete_Button_OK);

                        // Clearing the flag after the alert means the next tap no longer shows
                        // this dialog and goes on normally.
                        RecordEntry.IsServerStateObsolete = false;
                        return true;
                    }
                case DataRecordEntryErrorEnum.ToNewForRuntime:
                    {
                        await userDialogs.AlertAsync(
                            AppResources.Dialog_DataRecord_ToNewForRuntime_Message,
                            AppResources.Dialog_DataRecord_ToNewForRuntime_Title,
                            AppResources.Dialog_DataRecord_ToNewForRuntime_Button_OK);

                        RecordEntry.IsToNewForRuntime = false;
                        return true;
                    }
                case DataRecordEntryErrorEnum.LocalObsolete:
                    {
                        var resetLocalState = await userDialogs.ConfirmAsync(
                        AppResources.Dialog_DataRecord_LocalObsolete_Message,
                        AppResources.Dialog_DataRecord_LocalObsolete_Title,
                        AppResources.Dialog_DataRecord_LocalObsolete_Button_OK,
                        AppResources.Dialog_DataRecord_LocalObsolete_Button_Cancel);

                        if (resetLocalState)
                            await dataRecordService.DeleteAsync(SmapToken, LocalRecordId ?? throw new InvalidOperationException());
                        return true;
                    }
                case DataRecordEntryErrorEnum.LocalObsoleteButReassignable:
                    {
                        var continueEditingLocalState = await userDialogs.ConfirmAsync(
                            AppResources.Confirm_DataRecord_LocalObsoleteButReassignable_Message,
                            AppResources.Confirm_DataRecord_LocalObsoleteButReassignable_Title,
                            AppResources.Confirm_DataRecord_LocalObsoleteButReassignable_Button_OK,
                            AppResources.Confirm_DataRecord_LocalObsoleteButReassignable_Button_Cancel);

                        // Taking over deletes the local copy and returns false, so InteractAsync
                        // carries on past error handling in the same tap. Cancel keeps the local
                        // copy and ends the tap.
                        if (continueEditingLocalState)
                        {
                            await dataRecordService.DeleteAsync(SmapToken, LocalRecordId ?? throw new InvalidOperationException());
                            return false;
                        }

                        return true;
                    }
                // This error only informs the user; the flag is not cleared, so each tap shows the
                // hint again until the assignment changes.
                case DataRecordEntryErrorEnum.AssignedToOtherDevice:
                    {
                        await userDialogs.AlertAsync(
                            AppResources.Dialog_DataRecord_AssignedToOtherDeviceHint_Message,
                            AppResources.Dialog_DataRecord_AssignedToOtherDeviceHint_Title,
                            AppResources.Dialog_DataRecord_AssignedToOtherDeviceHint_Button_Ok);

                        return true;
                    }
                case DataRecordEntryErrorEnum.RemovedFromServer:
                    {
                        // For the Record type an alert is shown and the local copy is kept; only
                        // other types are offered deletion of the local state.
                        if (RecordType == RecordTypeEnum.Record)
                        {
                            await userDialogs.AlertAsync(
                                    AppResources.Dialog_DataRecord_Draft_RemovedFromServer_Message,
                                    AppResources.Dialog_DataRecord_Draft_RemovedFromServer_Title,
                                    AppResources.Dialog_DataRecord_Draft_RemovedFromServer_Ok)
                                .ConfigureAwait(false);
                            return true;
                        }
                        var resetLocalState = await userDialogs.ConfirmAsync(
                            AppResources.Dialog_DataRecord_RemovedFromServer_Message,
                            AppResources.Dialog_DataRecord_RemovedFromServer_Title,
                            AppResources.Dialog_DataRecord_RemovedFromServer_Buton_OK,
                            AppResources.Dialog_DataRecord_RemovedFromServer_Buton_Cancel);

                        if (resetLocalState)
                            await dataRecordService.DeleteAsync(SmapToken, LocalRecordId ?? throw new InvalidOperationException());
                        return true;
                    }
                case DataRecordEntryErrorEnum.ServerRecordIncomplete:
                    {
                        await userDialogs.AlertAsync(
                                AppResources.Dialog_DataRecord_ServerRecordIncomplete_Message,
                                AppResources.Dialog_DataRecord_ServerRecordIncomplete_Title,
                                AppResources.Dialog_DataRecord_ServerRecordIncomplete_Button_OK);

                        // The incomplete-server flag is cleared after the alert, as for the
                        // obsolete and offline cases.
                        RecordEntry.IsServerRecordIncomplete = false;
                        return true;
                    }
                case DataRecordEntryErrorEnum.WasOfflineLastTime:
                    {
                        await userDialogs.AlertAsync(
                            AppResources.Dialog_DataRecord_WasOfflineLastTime_Message,
                            AppResources.Dialog_DataRecord_WasOfflineLastTime_Title,
                            AppResources.Dialog_DataRecord_WasOfflineLastTime_Button_Cancel);

                        // Clearing the flag lets the next tap try again;
                        // AssignDownloadDataRecordAsync sets it again if the device is still
                        // offline.
                        RecordEntry.WasOfflineLastTime = false;
                        return true;
                    }
                case DataRecordEntryErrorEnum.UnknownDownloadError:
                    {
                        var continueWithoutError = await userDialogs.ConfirmAsync(
                            AppResources.Dialog_DataRecord_UnknownDownloadError_Text,
                            AppResources.Dialog_DataRecord_UnknownDownloadError_Title,
                            AppResources.Dialog_DataRecord_UnknownDownloadError_Button_Ok,
                            AppResources.Dialog_DataRecord_UnknownDownloadError_Button_Cancel);
                        // Cancel clears the error and ends the tap. OK keeps the flag and returns
                        // false, so InteractAsync goes on to the download path.
                        if (!continueWithoutError)
                        {
                            RecordEntry.HasUnknownDownloadError = false;
                            return true;
                        }

                        return false;
                    }
                case DataRecordEntryErrorEnum.UnknownUploadError:
                    {
                        var continueWithoutError = await userDialogs.ConfirmAsync(
                            AppResources.Dialog_DataRecord_UnknownUploadError_Text,
                            AppResources.Dialog_DataRecord_UnknownUploadError_Title,
                            AppResources.Dialog_DataRecord_UnknownUploadError_Button_Ok,
                            AppResources.Dialog_DataRecord_UnknownUploadError_Button_Cancel);
                        if (!continueWithoutError)
                        {
                            RecordEntry.HasUnknownUploadError = false;
                            return true;
                        }

                        // Here OK clears the flag first and then retries the device change through
                        // ActAndHandleExceptions, so a new failure sets its own flag for the next
                        // tap.
                        RecordEntry.HasUnknownUploadError = false;
                        await ActAndHandleExceptions(() => roamingRecordLock.ChangeDeviceAsync(RecordEntry, false));
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Backs ChangeDeviceCommand; failures become RecordEntry flags through
        /// ActAndHandleExceptions instead of exceptions reaching the command.
        /// </summary>
        private Task ChangeDeviceAsync()
        {
            return ActAndHandleExceptions(() => roamingRecordLock.ChangeDeviceAsync(RecordEntry));
        }

        private async Task AssignDownloadDataRecordAsync()
        {
            // With no connection, only the offline flag is set, and no server call or exception
            // handling takes place.
            if (!connectivity.IsConnected)
            {
                RecordEntry.WasOfflineLastTime = true;
                return;
            }
            RecordEntry.WasOfflineLastTime = false;

            // RecordEntry is read once into a local so the checks and the deferred lambda below
            // all work on the same entry.
            var entry = RecordEntry;
            if (entry.IsLocalAvailable) return; //Already loaded or indluded in roaming or rejected lock

            // This throw happens outside ActAndHandleExceptions, so it reaches the caller instead
            // of becoming an error flag.
            if (entry.ServerRecordId == null)
                throw new InvalidOperationException("server id for datarecord musst be set");

            var serverRecordId = entry.ServerRecordId.Value;
            await ActAndHandleExceptions(async () =>
            {
                // The lock decides whether this runtime may hold the record; if it returns false,
                // nothing is downloaded and the entry stays as it is.
                if (!await roamingRecordLock.EnsureRecordIsAssignedToRuntimeAsync(entry))
                    return;

                // The server id was read before the lambda, so the loader gets the value checked
                // above.
                var roamingLoader = roamingRecordLoaderFactory(serverRecordId, entry.SmapToken);
                await roamingLoader.LoadAsync();
            });
        }

        private async Task ShowDataRecordAsync()
        {
            if (!LocalRecordId.HasValue) return;

            // The form definition comes from the SMAP package for the record's token, and the
            // first page to show is taken from that definition.
            var package = await smapLoader.GetSmapPackageAsync(RecordEntry.SmapToken);

            // If the definition or its pages are missing, or no FormPage exists, firstPage is null
            // and no navigation happens; SingleOrDefault throws if the definition holds more than
            // one FormPage.
            var firstPage = package.Definition?.Pages?.OfType<FormPage>()?.SingleOrDefault();
            if (firstPage != null)
            {
                var navigationObject = new SmapPresenterNavigationObject()
                {
                    TokenId = RecordEntry.SmapToken.TokenId,
                    PageId = firstPage.BrickId,
                    DataRecordId = LocalRecordId.Value,
                };

                // The module cache is cleared before the presenter opens, so the presenter does
                // not start from modules cached for an earlier record.
                smapModuleCache.Forget();
                await navigationService.Navigate<SmapPresenterViewModel, SmapPresenterNavigationObject>(navigationObject).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The base checks run first and can veto on their own. Tasks are never deletable here and
        /// get an alert; any other entry is deleted only if the user confirms.
        /// </summary>
        protected override async Task<bool> IsDeletableCheckAndNotify()
        {
            if (!await base.IsDeletableCheckAndNotify()) return false;

            if (RecordEntry.IsTask)
            {
                await userDialogs.AlertAsync(Shared.Localization.AppResources.Alert_InvalidFunctionOnItem_Text,
                    Shared.Localization.AppResources.Alert_InvalidFunctionOnItem_Title,
                    Shared.Localization.AppResources.Alert_InvalidFunctionOnItem_Button_Ok);

                return false;
            }

            return await userDialogs.ConfirmAsync(Messages.ConfirmDraftDelete);
        }
    }
}
