/*
 * Drives the data set brick's search screen: typing or scanning sets SearchString, whose setter
 * starts SearchAsync without awaiting it, and the matches from DataSetBrickSearchService are added
 * one by one to SearchResults. Searches run one after another inside a critical section, and a
 * running search stops adding results as soon as another is waiting. Change notices for the result
 * count and list are throttled while results arrive, and computed hint properties tell the user
 * which columns the search ignores. Choosing a result either accepts it on the brick module and
 * closes the screen, or opens the detail view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Runtime.Attributes.DependsOn;
using GardeLor.App.Core.Services;
using GardeLor.App.Core.Services.NativeDeviceServices;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(DataSetBrickSearchViewModel), ServiceBehaviour.NewInstance)]
    public class DataSetBrickSearchViewModel : AbstractDataSetBrickViewModel
    {
        // Constants

        private const int ResultCountDelay = 25;
        /// <summary>
        /// Delay before the first SearchResultList notice of a search; later ones in the same
        /// search come every 1000 ms.
        /// </summary>
        private const int ResultListDelay = 100;


        // Fields

        private static int waitingSearchCount;

        private readonly DataSetBrickSearchService dataSetBrickSearchService;
        private readonly IBarcodeScannerService barcodeScannerService;

        private bool isSearching;

        private AsyncCommand<DataSet>? navigateToDetailCommand;
        private MvxCommand<DataSet>? selectDataSetCommand;
        private AsyncCommand? scanCommand;
        private string? searchString;

        // Constructors

        public DataSetBrickSearchViewModel(
            IMvxNavigationService navigationService,
            DataSetBrickSearchService dataSetBrickSearchService,
            IBarcodeScannerService barcodeScannerService,
            ILogService logService,
            IUserDialogs userDialogs,
            ISmapModuleCache smapModuleCache)
            : base(navigationService, logService, userDialogs, smapModuleCache)
        {
            if (navigationService is null)
            {
                throw new System.ArgumentNullException(nameof(navigationService));
            }

            if (dataSetBrickSearchService is null)
            {
                throw new System.ArgumentNullException(nameof(dataSetBrickSearchService));
            }

            if (barcodeScannerService is null)
            {
                throw new System.ArgumentNullException(nameof(barcodeScannerService));
            }

            if (logService is null)
            {
                throw new System.ArgumentNullException(nameof(logService));
            }

            if (userDialogs is null)
            {
                throw new System.ArgumentNullException(nameof(userDialogs));
            }

            if (smapModuleCache is null)
            {
                throw new System.ArgumentNullException(nameof(smapModuleCache));
            }

            // Created once and afterwards only cleared and refilled, so bindings to it stay
            // attached.
            SearchResults = new ObservableCollection<DataSet>();

            this.dataSetBrickSearchService = dataSetBrickSearchService;

            this.barcodeScannerService = barcodeScannerService;
        }


        // Public Properties

        public AsyncCommand ScanCommand
        {
            get
            {
                // Commands are built on first use and then reused.
                return scanCommand ?? (scanCommand = new AsyncCommand(ScanCodeAsync));
            }
        }

        public AsyncCommand<DataSet> NavigateToDetailCommand
        {
            get
            {
                return navigateToDetailCommand ?? (navigateToDetailCommand = new AsyncCommand<DataSet>(NavigateToDetailAsync));
            }
        }

        public MvxCommand<DataSet> SelectDataSetCommand
        {
            get
            {
                return selectDataSetCommand ??= new MvxCommand<DataSet>(SelectDataSetAsync);
            }
        }

        public string? SearchString
        {
            get => searchString;
            set
            {
                // Trimming first means " ab " arriving after "ab" counts as no change and starts
                // no new search.
                string? newValue = value?.Trim();
                if (searchString == newValue)
                {
                    return;
                }

                SetProperty(ref searchString, newValue);
                // Not awaited: the setter returns while the search runs on, and SearchAsync puts
                // overlapping searches in order.
                Async.Run(SearchAsync());
            }
        }

        public bool IsSearching
        {
            get => isSearching;
            set => SetProperty(ref isSearching, value);
        }

        public ObservableCollection<DataSet> SearchResults { get; }

        /// <summary>
        /// A fresh copy on each read, so views bound to it see new items only when SearchResultList
        /// is raised.
        /// </summary>
        public List<DataSet> SearchResultList => SearchResults.ToList();
        public int SearchResultCount => SearchResults.Count;


        /// <summary>
        /// Only IsSearching is listed as a dependency; SearchAsync clears it after the final count
        /// notice.
        /// </summary>
        [DependsOn(nameof(IsSearching))]
        public bool HasNoSearchResults => !IsSearching && SearchResultCount == 0;

        public string NoResultsFoundText => AppResources.DataSetBrick_SearchView_NoResultsFound;
        public string SearchPlaceholderText => AppResources.DataSetBrick_SearchView_SearchField_PlaceholderText;
        public string SearchResultCountLabelText => AppResources.DataSetBrick_SearchView_SearchResultCountLabel;
        public string ScanButtonTooltipText => AppResources.DataSetBrick_SearchView_ScanBtn_ToolTip;

        public int TotalColumns => BrickModule?.Brick.Columns?.Count ?? 0;

        public int SearchableColumns => BrickModule?.Brick.Columns?.Count(c => c.CanSearch) ?? 0;

        
        [DependsOn(nameof(SearchString))]
        [DependsOn(nameof(TotalColumns))]
        [DependsOn(nameof(SearchableColumns))]
        public bool SearchableColumnsShortHintVisible
            => !string.IsNullOrWhiteSpace(SearchString) && TotalColumns != SearchableColumns;

        
        [DependsOn(nameof(TotalColumns))]
        [DependsOn(nameof(SearchableColumns))]
        public string SearchableColumnsShortHintText
            => AppResources.DataSetBrick_SearchView_SearchableColumnsShortHint.FormatWith(SearchableColumns, TotalColumns);

        
        /// <summary>
        /// Shown only when a search found nothing and some columns are not searchable; the short
        /// hint covers a non-blank search text instead.
        /// </summary>
        [DependsOn(nameof(HasNoSearchResults))]
        [DependsOn(nameof(TotalColumns))]
        [DependsOn(nameof(SearchableColumns))]
        public bool SearchableColumnsLongHintVisible
            => HasNoSearchResults && TotalColumns != SearchableColumns;
        

        public string? SearchableColumnsLongHintText => GetSearchableColumnsLongHint();

        
        // Protected Methods

        protected override void LoadBrickModuleSecondary()
        {
            if (BrickModule is not null)
            {
                // A null calculated value becomes empty, which still differs from the initial null
                // and so runs a first search listing every object.
                SearchString = BrickModule.CalculatedSearchValue ?? string.Empty;
            }
        }


        // Private Methods

        private string? GetSearchableColumnsLongHint()
        {
            // Non-searchable columns that have a title; titles over 15 characters are cut to 15,
            // trailing spaces are removed and an ellipsis is added.
            List<string>? columns = BrickModule?.Brick.Columns?.Where(c => !c.CanSearch && c.Title is not null).Select(
                c => {
                    if (c.Title?.Length > 15) {
                        return $"{c.Title?[..15].TrimEnd()}…";
                    }
                    return c.Title;
        }).ToList();

            if (columns is null || columns.Count == 0)
            {
                return null;
            }

            List<string> cutColumns;
            // Up to six titles are listed in full; with more, five are kept and the rest counted,
            // so eight columns give five titles plus the more text for 3.
            if (columns.Count <= 6)
            {
                cutColumns = columns.ToList();
            }
            else
            {
                cutColumns = columns.Take(5).ToList();
                cutColumns.Add(AppResources.DataSetBrick_SearchView_SearchableColumnsLongHintMore.FormatWith(columns.Count - 5));
            }

            string columnList = string.Join(", ", cutColumns);

            string longHint = AppResources.DataSetBrick_SearchView_SearchableColumnsLongHint.FormatWith(columnList);
            return EnsureNotManyDots(longHint);
        }


        /// <summary>
        /// When the hint's closing period follows a cut title's ellipsis, the trailing periods are
        /// removed so the text ends with the ellipsis alone.
        /// </summary>
        private static string? EnsureNotManyDots(string? text)
        {
            if (text is not null && text.EndsWith("….", System.StringComparison.InvariantCulture))
            {
                return text.TrimEnd('.');
            }

            return text;
        }

        private Task NavigateToDetailAsync(DataSet dataSet)
        {
            if (BrickModule is null)
            {
                return Task.CompletedTask;
            }

            // The chosen object goes onto the brick module, and the detail view receives only the
            // module descriptor.
            BrickModule.SelectedComplexObject = dataSet.ComplexObjectSorted;
            
            return NavigationService.Navigate<DataSetBrickDetailViewModel, Model.BrickModules.ModuleDescriptor.BrickModuleDescriptor>
                (BrickModule.ModuleDescriptor);
        }

        private async Task SearchAsync()
        {
            if (BrickModule is null)
            {
                return;
            }

            IsSearching = true;
            // The static count is raised before waiting on the critical section and lowered once
            // inside, so a nonzero value inside means a later search is queued; being static, it
            // counts waiting searches from every instance of this view model.
            ++waitingSearchCount;
            // ConfigureAwait(true) keeps the continuations on the captured context, so
            // SearchResults is changed on the context that started the search.
            using (await CriticalSection.CreateAsync(this).ConfigureAwait(true))
            {
                --waitingSearchCount;
                
                SearchResults.Clear();

                IEnumerable<DataSet> dataSets = await dataSetBrickSearchService
                    .SearchAsync(SearchString ?? string.Empty, BrickModule.Brick, BrickModule.SmapToken)
                    .ConfigureAwait(true);

                Task resultCountTask = Task.Delay(ResultCountDelay);
                Task resultListTask = Task.Delay(ResultListDelay);

                foreach (DataSet dataSet in dataSets)
                {
                    dataSet.SetListSelectDataSetCommand(SelectDataSetCommand);
                    SearchResults.Add(dataSet);
                    
                    // A queued search will clear and refill the list, so this one stops here,
                    // leaving IsSearching set for the next search to reset.
                    if (waitingSearchCount >= 1)
                    {
                        return;
                    }

                    // The count notice goes out at most every 25 ms, followed by a 1 ms pause that
                    // yields before more items are added.
                    if (resultCountTask.IsCompleted)
                    {
                        await RaisePropertyChanged(() => SearchResultCount);
                        resultCountTask = Task.Delay(ResultCountDelay);
                        await Task.Delay(1).ConfigureAwait(true);
                    }

                    if (resultListTask.IsCompleted)
                    {
                        await RaisePropertyChanged(() => SearchResultList);
                        resultListTask = Task.Delay(1000);
                    }
                }

                // Final notices cover items added since the last throttled ones, then IsSearching
                // is cleared.
                await RaisePropertyChanged(() => SearchResultCount);
                await RaisePropertyChanged(() => SearchResultList);
                IsSearching = false;
            }
        }

        private async Task ScanCodeAsync()
        {
            var result = await barcodeScannerService.ScanTextAsync(AppResources.Brick_DataSet_Search_ScanCode_Text, null).ConfigureAwait(true);
            // A blank scan leaves the current search unchanged.
            if (result.IsNullOrWhiteSpace())
            {
                return;
            }

            SearchString = result;
        }

        /// <summary>
        /// Accepts the chosen object on the brick module and closes this screen; a null data set
        /// does nothing.
        /// </summary>
        private void SelectDataSetAsync(DataSet dataSet)
        {
            if (BrickModule is null || dataSet is null)
            {
                return;
            }

            BrickModule.SelectedComplexObject = dataSet.ComplexObjectSorted;
            BrickModule.AcceptSelected();
            NavigationService.Close(this);
        }

        public void SetSearchString(string result)
        {
            if (result is null)
            {
                throw new System.ArgumentNullException(nameof(result));
            }

            // The extra notice goes out even when the setter skipped a trimmed value equal to the
            // current one, so a bound field is sent the stored text.
            SearchString = result;
            RaisePropertyChanged(() => SearchString);
        }
    }
}
