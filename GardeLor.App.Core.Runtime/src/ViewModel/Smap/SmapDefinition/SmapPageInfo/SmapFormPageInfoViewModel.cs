/*
 * Describes one form page in the page list. It offers a create-draft subtitle and a command that
 * opens a new draft of the form through the form page navigator. It also holds the most recently
 * modified record, which is pushed in from an observable given at construction. Through its
 * MvvmCross base the view model raises property-changed events, so bindings follow each new
 * record.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Runtime.Services;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.Localization;
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public class SmapFormPageInfoViewModel : MvxNotifyPropertyChanged, ISmapPageInfoViewModel
    {
        private readonly TokenDescriptor smapToken;
        private readonly Model.Definition.FormPage formPage;
        private readonly ISmapFormPageNavigator smapFormPageNavigator;

        private LastModifiedDataRecordInfoViewModel lastModifiedDataRecord;

        private IDisposable lastModifiedChangedSubscription;

        public SmapFormPageInfoViewModel(TokenDescriptor smapToken,
                                         Model.Definition.FormPage formPage,
                                         ISmapFormPageNavigator smapFormPageNavigator,
                                         IObservable<LastModifiedDataRecordInfoViewModel> lastModifiedDataRecords)
        {
            if (smapToken == null) throw new ArgumentNullException(nameof(smapToken));
            if (formPage == null) throw new ArgumentNullException(nameof(formPage));
            if (smapFormPageNavigator == null) throw new ArgumentNullException(nameof(smapFormPageNavigator));
            if (lastModifiedDataRecords == null) throw new ArgumentNullException(nameof(lastModifiedDataRecords));

            this.smapToken = smapToken;
            this.formPage = formPage;
            this.smapFormPageNavigator = smapFormPageNavigator;

            // Subscribes at once, so a source that emits on subscription sets
            // LastModifiedDataRecord before the constructor returns. Each later emission replaces
            // the value, and a null emission clears it.
            lastModifiedChangedSubscription = lastModifiedDataRecords.Subscribe(x => LastModifiedDataRecord = x);
            OpenNewDraftCommand = new AsyncCommand(OpenNewDraftAsync);
        }

        public string Title => formPage.Label;

        public string Subtitle => AppResources.FormPageInfoViewModel_CreateDraftSubtitle;

        public AsyncCommand OpenNewDraftCommand { get; }

        public LastModifiedDataRecordInfoViewModel LastModifiedDataRecord
        {
            get => lastModifiedDataRecord;
            // SetProperty stores the value and raises PropertyChanged only when it differs from
            // the current one.
            private set => SetProperty(ref lastModifiedDataRecord, value);
        }

        /// <summary>
        /// Computed from LastModifiedDataRecord with no setter of its own, hence the dependency
        /// mark.
        /// </summary>
        [DependsOn(nameof(LastModifiedDataRecord))]
        public bool HasLastModifiedDataRecord => LastModifiedDataRecord != null;

        private Task OpenNewDraftAsync()
        {
            return smapFormPageNavigator.OpenNewDraftAsync(smapToken, formPage);
        }
    }
}
