/*
 * Inline view model for a multi-select brick. With at most six selectable items, the items appear
 * inline as Entry objects, and each change pushes the selected labels to the module. With more
 * items, Entries stays empty. The view then shows up to three selected values plus an overflow
 * count, and a command that opens the full-screen page. Reset clears both the entries and the
 * module's selection, then refreshes every binding. Entry and its factory are shared with the
 * full-screen page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), "MultiSelect")]
    public class MultiSelectBrickViewModel : AbstractBrickViewModel<MultiSelectboxBrickModule, MultiSelectboxBrick>
    {
        private readonly IMvxNavigationService navigationService;

        /// <summary>
        /// Above this many selectable items the brick is edited on its own page instead of inline.
        /// </summary>
        private const int InlineViewMaxEntriesCount = 6;

        private const int MaxPreviewValuesCount = 3;

        private AsyncCommand openFullScreenCommand;
        private MvxCommand resetCommand;

        public MultiSelectBrickViewModel(MultiSelectboxBrickModule brickModule, IMvxNavigationService navigationService)
            : base(brickModule)
        {
            if (brickModule == null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }

            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            // Entries is get-only, so it is assigned here and stays empty when the items exceed
            // the inline limit.
            Entries = new List<Entry>();

            this.navigationService = navigationService;

            // A null SelectItems makes this comparison false, so entries are still built; seven or
            // more items skip building.
            if (Brick.SelectItems?.Count > InlineViewMaxEntriesCount)
            {
                return;
            }

            Entries = Entry.CreateEntries(BrickModule, EntryOnPropertyChanged).ToList();
        }
        
        public List<Entry> Entries { get; }

        public bool HasMoreValuesThenPreviewed => PreviewValueOverflowCount > 0;

        public bool HasSelection
        {
            get
            {
                var dataField = BrickModule.DataField;
                if (dataField == null)
                {
                    return false;
                }

                // A null Values list and an empty one both count as no selection.
                return dataField.Values?.Any() == true;
            }
        }

        public AsyncCommand OpenFullScreenCommand => openFullScreenCommand ?? (openFullScreenCommand = new AsyncCommand(OpenMultiSelectBrickFullScreenAsync));

        public string PlaceholderText => AppResources.MultiSelectBrickViewModel_PlaceholderText;

        /// <summary>
        /// Joins the preview values with newlines; Trim drops the trailing newline left after the
        /// last value.
        /// </summary>
        public string PreviewString =>
            PreviewValues
                .Aggregate(
                    string.Empty,
                    (current, previewValue) => current + previewValue + Environment.NewLine)
                .Trim();

        /// <summary>
        /// Example: five selected values give 2, while two values give 0 because of Math.Max.
        /// </summary>
        public int PreviewValueOverflowCount => Math.Max(0, (BrickModule.DataField?.Values?.Count ?? 0) - MaxPreviewValuesCount);

        public string PreviewValueOverflowText => AppResources.MultiSelectViewModel_PreviewValueOverflowText.FormatWith(PreviewValueOverflowCount);

        /// <summary>
        /// GetRange takes at most the first three values. With no data field or no values, an empty
        /// list is returned instead.
        /// </summary>
        public List<string> PreviewValues => BrickModule.DataField?.Values?.GetRange(0, Math.Min(MaxPreviewValuesCount, BrickModule.DataField.Values.Count)) ?? new List<string>();

        public string ResetText => AppResources.MultiSelectBrickViewModel_ResetText;

        public MvxCommand ResetCommand => resetCommand ?? (resetCommand = new MvxCommand(Reset));

        /// <summary>
        /// A null SelectItems yields false, so that brick is shown inline.
        /// </summary>
        public bool ShouldBeDisplayedOnNewPage => Brick.SelectItems?.Count > InlineViewMaxEntriesCount;

        public bool ShouldBeDisplayedOnNewPageEmpty => ShouldBeDisplayedOnNewPage && !HasSelection;

        public bool ShouldBeDisplayedOnNewPageFilled => ShouldBeDisplayedOnNewPage && HasSelection;

        private void EntryOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var checkedItems = Entries.Where(entry => entry.IsSelected).Select(entry => entry.Label).ToList();
            BrickModule.SetSelectedItems(checkedItems);
        }

        private async Task OpenMultiSelectBrickFullScreenAsync()
        {
            // The brick is marked as no longer untouched only after the awaited navigation call
            // returns.
            await navigationService.Navigate<MultiSelectBrickFullScreenViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);

            UnsetVirgin();
        }

        private void Reset()
        {
            // Clearing the inline entries notifies the module once per changed entry. The explicit
            // empty list below also covers the full-screen case, where Entries is empty.
            Entries.ForEach(e =>
            {
                e.IsSelected = false;
            });

            BrickModule.SetSelectedItems(new List<string>());

            // Previews, overflow count and selection flags all derive from the module, so every
            // binding is refreshed.
            this.RaiseAllPropertiesChanged();
        }

        [DebuggerDisplay("{Label} - {IsSelected}")]
        public class Entry : MvxNotifyPropertyChanged
        {
            private bool isSelected;

            public Entry(string value, IEnumerable<string>? selectedValues)
            {
                Label = value;
                // Matching uses exact string equality; a null selection list leaves the entry
                // unselected.
                isSelected = selectedValues?.Any(s => s == value) == true;
            }

            public bool IsSelected
            {
                get => isSelected;
                // SetProperty raises PropertyChanged only when the value actually changes.
                set => SetProperty(ref isSelected, value);
            }

            public string Label { get; }

            /// <summary>
            /// The result is lazy: entries are created and subscribed only when it is enumerated,
            /// so callers materialize it once with ToList. Distinct removes duplicate labels,
            /// because entries are matched and reported by label. The selected values are captured
            /// once, when the method is called.
            /// </summary>
            public static IEnumerable<Entry> CreateEntries(MultiSelectboxBrickModule brickModule, PropertyChangedEventHandler propertyChangedEventHandler)
            {
                var selectedValues = brickModule.DataField?.Values;

                return brickModule
                   .SelectableItems
                   .Distinct()
                   .Select(s =>
                   {
                       var entry = new Entry(s, selectedValues);
                       entry.PropertyChanged += propertyChangedEventHandler;

                       return entry;
                   });
            }
        }
    }
}
