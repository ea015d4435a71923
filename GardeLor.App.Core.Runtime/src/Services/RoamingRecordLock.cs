/*
 * Controls which device a server record is assigned to. EnsureRecordIsAssignedToRuntimeAsync
 * claims an unassigned record for this runtime, and refuses a record held by another device by
 * marking its server state obsolete. ChangeDeviceAsync releases a record held here: it needs
 * connectivity, can ask the user for confirmation, uploads the local copy, asks the server to
 * disassociate at the entry's revision, and deletes the local record. Most failures are reported
 * through flags on the entry and a false result rather than exceptions. The singleton holds only
 * injected services.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Connectivity.Abstractions;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Services.Queue.JobRunner;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.Services
{
    [Service(typeof(IRoamingRecordLock), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class RoamingRecordLock : IRoamingRecordLock
    {
        private readonly IConnectivity connectivity;
        private readonly IDataRecordService dataRecordService;
        private readonly IDataRecordUploader dataRecordUploader;
        private readonly ITransferManager transferManager;
        private readonly IUserDialogs userDialogs;

        public RoamingRecordLock(IUserDialogs userDialogs, ITransferManager transferManager, IConnectivity connectivity, IDataRecordService dataRecordService, IDataRecordUploader dataRecordUploader)
        {
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (transferManager == null) throw new ArgumentNullException(nameof(transferManager));
            if (connectivity == null) throw new ArgumentNullException(nameof(connectivity));
            if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
            if (dataRecordUploader == null) throw new ArgumentNullException(nameof(dataRecordUploader));
            this.userDialogs = userDialogs;
            this.transferManager = transferManager;
            this.connectivity = connectivity;
            this.dataRecordService = dataRecordService;
            this.dataRecordUploader = dataRecordUploader;
        }

        /// <summary>
        /// Returns true when the record is, or has just become, assigned to this device, and false
        /// when another device holds it.
        /// </summary>
        public async Task<bool> EnsureRecordIsAssignedToRuntimeAsync(IDataRecordEntry recordEntry)
        {
            if (recordEntry == null) throw new ArgumentNullException(nameof(recordEntry));

            if (recordEntry.IsAssignedToThisDevice)
                return true;

            if (recordEntry.IsAssignedToOtherDevice)
            {
                // Marks the local view of the record as stale so it is not treated as editable
                // here.
                recordEntry.IsServerStateObsolete = true;
                return false;
            }

            // Unassigned case: the server association throws InvalidOperationException if the
            // entry has no ServerRecordId.
            await AssociateToOwnRuntimeAsync(recordEntry).ConfigureAwait(false);

            return true;
        }

        public Task<bool> ChangeDeviceAsync(IDataRecordEntry recordEntry)
        {
            if (recordEntry == null) throw new ArgumentNullException(nameof(recordEntry));
            // The single-argument overload asks the user for confirmation.
            return ChangeDeviceAsync(recordEntry, true);
        }

        public async Task<bool> ChangeDeviceAsync(IDataRecordEntry recordEntry, bool askUser)
        {
            if (recordEntry == null) throw new ArgumentNullException(nameof(recordEntry));

            // Offline: the entry is flagged, false is returned, and neither the assignment nor the
            // local data changes.
            if (!connectivity.IsConnected)
            {
                recordEntry.HasUnknownUploadError = true;
                return false;
            }

            var serverRecordId = recordEntry.ServerRecordId;
            // A record that was never on the server cannot be released.
            if (serverRecordId == null)
                return false;

            // Nothing is held here, so there is nothing to release, and the call reports success.
            if (!recordEntry.IsAssignedToThisDevice)
                return true;

            if (askUser)
            {
                var confirmResult = await userDialogs.ConfirmAsync(
                        AppResources.Dialog_DataRecord_ChangeDevice_Text,
                        AppResources.Dialog_DataRecord_ChangeDevice_Title,
                        AppResources.Dialog_DataRecord_ChangeDevice_Button_Ok,
                        AppResources.Dialog_DataRecord_ChangeDevice_Button_Cancel)
                    .ConfigureAwait(false);

                if (!confirmResult)
                    return false;
            }

            // Any upload failure is caught and flagged. Disassociation and deletion happen only
            // after a successful upload, so on failure the record stays assigned here and the
            // local copy is kept.
            try
            {
                await UploadRecordAsync(recordEntry).ConfigureAwait(false);
            }
            catch
            {
                recordEntry.HasUnknownUploadError = true;
                return false;
            }

            // The server receives the latest data before the assignment is dropped, and the local
            // record is deleted only once disassociation has completed.
            await DisassociateTaskFromRuntimeAsync(recordEntry.SmapToken, serverRecordId.Value, recordEntry.ServerRevision).ConfigureAwait(false);

            if (recordEntry.LocalRecordId != null)
                await dataRecordService.DeleteAsync(recordEntry.SmapToken, recordEntry.LocalRecordId.Value).ConfigureAwait(false);

            return true;
        }

        private Task UploadRecordAsync(IDataRecordEntry recordEntry)
        {
            // Without a local copy there is nothing to upload, so release proceeds directly. A
            // local copy that has no id throws, and the caller's catch turns that into the upload
            // error flag.
            if (!recordEntry.IsLocalAvailable)
                return Task.CompletedTask;

            if (!recordEntry.LocalRecordId.HasValue)
                throw new InvalidOperationException();

            return dataRecordUploader.UploadAsync(recordEntry.SmapToken, recordEntry.LocalRecordId.Value);
        }

        private Task AssociateToOwnRuntimeAsync(IDataRecordEntry recordEntry)
        {
            return AssociateTaskToRuntimeAsync(recordEntry);
        }

        private Task DisassociateTaskFromRuntimeAsync(ISmapRelease smapRelease, Guid serverRecordId, int revision)
        {
            return transferManager.DisassociateTaskFromRuntimeAsync(smapRelease, serverRecordId, revision);
        }

        private Task AssociateTaskToRuntimeAsync(IDataRecordEntry recordEntry)
        {
            // An entry without a ServerRecordId cannot be associated, so it throws instead of
            // calling the server.
            return transferManager.AssociateTaskToRuntimeAsync(recordEntry.SmapToken, recordEntry.ServerRecordId ?? throw new InvalidOperationException(), recordEntry.ServerRevision);
        }
    }
}
