/*
 * Ties one data record to a smap module and writes the module's field values through the data
 * record service. The constructor only stores its inputs. AttachDataFieldChangedEvent then
 * subscribes OnDataRecordUpdated to every brick module with a data field, so each field change
 * starts SaveAsync, and Dispose removes the same subscriptions. SaveAsync and SendAsync read
 * RecordData fresh from the pages. Those two and ChangeTitleAsync replace the stored dataRecord
 * with whatever the service returns, so IsDraft, IsTask and Title follow the latest response.
 * Designer tokens neither attach handlers nor save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.SmapContext
{
    [Service(typeof(ISmapDataController))]
    public class SmapDataController : ISmapDataController
    {
        private readonly ISmapModule smapModule;
        private readonly IDataRecordService dataRecordService;
        /// <summary>
        /// Created and disposed by this controller; only SaveAsync routes its work through it.
        /// </summary>
        private readonly ExtendedLock extendedLock;

        /// <summary>
        /// Not readonly because save, send and rename each overwrite it with the record the service
        /// returns.
        /// </summary>
        private DataRecord dataRecord;

        public SmapDataController(
            ISmapModule smapModule,
            DataRecord dataRecord,
            Guid recordId,
            IDataRecordService dataRecordService)
        {
            if (smapModule == null)
            {
                throw new ArgumentNullException(nameof(smapModule));
            }

            if (dataRecord == null)
            {
                throw new ArgumentNullException(nameof(dataRecord));
            }

            if (dataRecordService == null)
            {
                throw new ArgumentNullException(nameof(dataRecordService));
            }

            extendedLock = new ExtendedLock();
            this.smapModule = smapModule;
            this.dataRecord = dataRecord;
            // Every service call uses this id rather than anything read from dataRecord.
            DataRecordId = recordId;
            this.dataRecordService = dataRecordService;
        }
        #region ISmapDataController


        public Guid DataRecordId { get; }

        public bool IsDraft => dataRecord.IsDraft;

        public bool IsTask => dataRecord.IsTask;

        /// <summary>
        /// A null title on the record is reported as an empty string.
        /// </summary>
        public string Title =>  dataRecord.Title ?? string.Empty;

        public List<IDataField> RecordData
        {
            get
            {
                // Recomputed on every read from the pages' child modules, so it holds the values
                // current at the moment of a save or send.
                return smapModule.SmapPages
                    .SelectMany(p => p.ChildModules)
                    .GetDataFields();
            }
        }

        #endregion ISmapDataController
        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // With false nothing is released; only the Dispose() path does the cleanup below.
            if (!disposing)
            {
                return;
            }

            // Enumerates the same modules as AttachDataFieldChangedEvent, so the handlers added
            // there are removed and the modules stop referring to this controller.
            foreach (var brickModuleWithDataField in smapModule.BrickModulesWithDataField)
            {
                brickModuleWithDataField.DataFieldChanged -= OnDataRecordUpdated;
            }

            extendedLock.Dispose();
        }

        #endregion IDisposable
        #region Public Methods

        /// <summary>
        /// Each call adds another subscription per module, so it belongs once per controller;
        /// SmapModule calls it right after creating the controller.
        /// </summary>
        public void AttachDataFieldChangedEvent()
        {
            if (smapModule.Token.IsDesignerToken)
            {
                return;
            }

            foreach (var brickModuleWithDataField in smapModule.BrickModulesWithDataField)
            {
                brickModuleWithDataField.DataFieldChanged += OnDataRecordUpdated;
            }
        }

        #region Delete

        /// <summary>
        /// Leaves dataRecord unchanged; only the service is told that the record is deleted.
        /// </summary>
        public Task DeleteAsync()
        {
            return dataRecordService.MarkAsDeletedAsync(smapModule.Token, DataRecordId);
        }

        #endregion Delete

        #region Save

        public async Task SaveAsync()
        {
            if (smapModule.Token.IsDesignerToken)
            {
                return;
            }

            // The content update and the assignment of its result both run through extendedLock;
            // SendAsync and ChangeTitleAsync do not take it.
            await extendedLock.DoLatestWithLockAsync(async () =>
            {
                dataRecord = await dataRecordService
                    .UpdateContentAsync(smapModule.Token, DataRecordId, RecordData)
                    .ConfigureAwait(false);
            }).ConfigureAwait(false);
        }

        #endregion Save

        public async Task SendAsync()
        {
            // Unlike SaveAsync there is no designer-token check here, so a send always reaches the
            // service.
            dataRecord = await dataRecordService
                .MarkForSendAsync(smapModule.Token, DataRecordId, RecordData)
                .ConfigureAwait(false);
        }

        #region Record Title

        public async Task ChangeTitleAsync(string title)
        {
            // Only null is rejected; an empty title is passed on to the service.
            if (title == null)
            {
                throw new ArgumentNullException(nameof(title));
            }

            dataRecord =
                await dataRecordService.RenameAsync(smapModule.Token, DataRecordId, title).ConfigureAwait(false);
        }

        #endregion Record Title

        private void OnDataRecordUpdated()
        {
            // The handler returns void, so the save task goes to Async.Run instead of being
            // awaited; it runs on every field change.
            Async.Run(SaveAsync());
        }
        
        #endregion

        /// <summary>
        /// Callers pass the module, record and id, as SmapModule does; dataRecordService is not a
        /// parameter and comes from the container.
        /// </summary>
        public delegate ISmapDataController Factory(
            ISmapModule smapModule,
            DataRecord dataRecord,
            Guid recordId);
    }
} 
