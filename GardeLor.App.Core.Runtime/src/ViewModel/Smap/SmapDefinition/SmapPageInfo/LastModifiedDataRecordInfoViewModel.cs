/*
 * Wraps one local record entry for display and reopening. Title, Subtitle, RecordType, IsTask and
 * IsDraft read the entry on every access instead of caching it. OpenCommand hands the entry's
 * token and local record id to the form page navigator.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public class LastModifiedDataRecordInfoViewModel
    {
        private readonly ISmapFormPageNavigator smapFormPageNavigator;
        private readonly ILocalRecordEntry lastModifiedDataRecord;

        public LastModifiedDataRecordInfoViewModel(ILocalRecordEntry lastModifiedDataRecord,
                                                      ISmapFormPageNavigator smapFormPageNavigator)
        {
            if (lastModifiedDataRecord == null) throw new ArgumentNullException(nameof(lastModifiedDataRecord));
            if (smapFormPageNavigator == null) throw new ArgumentNullException(nameof(smapFormPageNavigator));

            this.smapFormPageNavigator = smapFormPageNavigator;
            this.lastModifiedDataRecord = lastModifiedDataRecord;

            OpenCommand = new AsyncCommand(OpenLastModifiedDataRecordAsync);
        }

        public string Title => lastModifiedDataRecord.Title ?? string.Empty;

        /// <summary>
        /// Record maps to the draft subtitle and Task to the task subtitle, matching IsDraft and
        /// IsTask. Any other RecordTypeEnum value yields an empty string.
        /// </summary>
        public string Subtitle =>
            RecordType switch
            {
                RecordTypeEnum.Record => AppResources.LastModifiedDataRecordInfoViewModel_Subtitle_Draft,
                RecordTypeEnum.Task => AppResources.LastModifiedDataRecordInfoViewModel_Subtitle_Task,
                _ => string.Empty,
            };

        public RecordTypeEnum RecordType => lastModifiedDataRecord.RecordType;

        public bool IsTask => lastModifiedDataRecord.RecordType == RecordTypeEnum.Task;

        public bool IsDraft => lastModifiedDataRecord.RecordType == RecordTypeEnum.Record;

        public AsyncCommand OpenCommand { get; }

        private Task OpenLastModifiedDataRecordAsync()
        {
            var token = lastModifiedDataRecord.SmapToken;
            // LocalRecordId must hold a value when the command runs. Because this method is not
            // async, a missing id throws InvalidOperationException straight from the call rather
            // than as a faulted task.
            var localRecordId = lastModifiedDataRecord.LocalRecordId!.Value;

            return smapFormPageNavigator.OpenDataRecordAsync(token, localRecordId);
        }
    }
}
