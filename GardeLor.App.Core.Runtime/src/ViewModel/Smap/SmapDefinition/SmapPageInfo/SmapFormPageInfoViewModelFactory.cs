/*
 * Builds page-info view models for form pages. Each is paired with an observable of the most
 * recently modified editable draft for that page's token. One messenger-backed observable of
 * record cache change messages is created at construction and shared by every view model this
 * factory creates, and each Create filters it by token id. The per-token stream starts with an
 * immediate load and reloads local-only entries whenever a change message for that token arrives.
 * It emits null when no editable draft exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using MvvmCross.Plugin.Messenger;
using GardeLor.App.Core.Model.Data.DataRecord.RecordEntry;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Services.DataRecords;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;
using GardeLor.App.Core.Runtime.Services;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    /// <summary>
    /// The factory is registered as a singleton, so the shared message observable lives as long as
    /// the container does.
    /// </summary>
    [Service(typeof(ISmapFormPageInfoViewModelFactory), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class SmapFormPageInfoViewModelFactory : ISmapFormPageInfoViewModelFactory
    {
        private readonly IRecordEntryService recordEntryService;
        private readonly IMvxMessenger messenger;
        private readonly IObservable<RecordEntryCacheChangedMessage> observedRecordChangeMessages;
        private readonly ISmapFormPageNavigator smapFormPageNavigator;

        public SmapFormPageInfoViewModelFactory(
            IMvxMessenger messenger,
            IRecordEntryService recordEntryService,
            ISmapFormPageNavigator smapFormPageNavigator)
        {
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.recordEntryService = recordEntryService ?? throw new ArgumentNullException(nameof(recordEntryService));
            this.smapFormPageNavigator = smapFormPageNavigator ?? throw new ArgumentNullException(nameof(smapFormPageNavigator));

            // Observable.Create defers work, so nothing subscribes to the messenger here; each
            // later subscriber gets its own messenger subscription.
            observedRecordChangeMessages = ObserveRecordChangeMessages();
        }

        public ISmapPageInfoViewModel Create(TokenDescriptor smapToken, FormPage formPage)
        {
            if (smapToken is null)
            {
                throw new ArgumentNullException(nameof(smapToken));
            }

            if (formPage is null)
            {
                throw new ArgumentNullException(nameof(formPage));
            }

            var observedLastModifiedDataRecordInfos = ObserveLastModifiedDataRecord(smapToken.TokenId);

            return new SmapFormPageInfoViewModel(
                smapToken,
                formPage,
                smapFormPageNavigator,
                observedLastModifiedDataRecordInfos);
        }

        private IObservable<LastModifiedDataRecordInfoViewModel> ObserveLastModifiedDataRecord(Guid smapTokenId)
        {
            // For token T, messages for other tokens are dropped, while StartWith(T) triggers one
            // load at subscription time, so a value appears without waiting for a change message.
            return observedRecordChangeMessages
                .Select(msg => msg.SmapTokenId)
                .Where(tokenId => tokenId == smapTokenId)
                .StartWith(smapTokenId)
                .Select(
                tokenId => Observable.FromAsync(() => recordEntryService.GetLocalOnlyEntriesAsync(tokenId)))
                .Switch()
                .Select(GetLastEditableLocalRecordEntry)
                .Select(CreateLastModifiedDataRecordInfoViewModel);
        }

        private static ILocalRecordEntry? GetLastEditableLocalRecordEntry(
            IReadOnlyList<ILocalRecordEntry> recordEntries)
        {
            // With editable drafts modified at 10:00 and 11:00, the 11:00 entry is returned.
            // Non-draft or non-editable entries are ignored, and an empty result yields null.
            // OrderBy is stable, so on equal dates the entry later in the input list wins.
            return recordEntries
                .Where(r => r.IsDraft)
                .Where(r => r.IsEditable)
                .OrderBy(r => r.ModifiedDate)
                .LastOrDefault();
        }

        private LastModifiedDataRecordInfoViewModel? CreateLastModifiedDataRecordInfoViewModel(
            ILocalRecordEntry? record)
        {
            return record != null
                ? new LastModifiedDataRecordInfoViewModel(record, smapFormPageNavigator)
                : null;
        }

        private IObservable<RecordEntryCacheChangedMessage> ObserveRecordChangeMessages()
        {
            // The messenger's subscription token is returned as the disposable, so disposing a
            // subscriber's subscription also ends its messenger subscription.
            return Observable.Create<RecordEntryCacheChangedMessage>(
                o => messenger.Subscribe<RecordEntryCacheChangedMessage>(o.OnNext));
        }
    }
}
