/*
 * Backs the inline select-box brick and keeps a list of single-choice entries in step with the
 * module's value in both directions. The entry list is built once in the constructor. Selecting an
 * entry silently deselects the others and updates the list's SelectedValue, which is written to
 * the module through Value. Setting Value from outside selects the entry whose label matches. When
 * the brick has more than six items, the flags tell the view to use the full-screen page, which is
 * opened through OpenFullScreenCommand.
 */
using GardeLor.App.Core.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Services.BrickModules;
using GardeLor.App.Core.Shared.Command;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    [Service(typeof(IIdentifiedBrickViewModel), BrickModuleTypes.Select, ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SelectBrickViewModel: AbstractSingleValueBrickViewModel<SelectboxBrickModule, SelectboxBrick, string>
    {
        #region Constructor

        public SelectBrickViewModel(
            SelectboxBrickModule brickModule,
            IMvxNavigationService navigationService)
            : base(brickModule)
        {
            if (brickModule is null)
            {
                throw new ArgumentNullException(nameof(brickModule));
            }

            if (navigationService is null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            this.navigationService = navigationService;

            // Built once for this instance's lifetime, with the current module value preselected.
            listOfEntries = new EntryList(BrickModule.Values, BrickModule.Value);

            listOfEntries.PropertyChanged += EntryListPropertyChanged;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Up to six items are shown inline; seven or more switch to the full-screen page.
        /// </summary>
        private const int  InlineViewMaxEntriesCount = 6;
        private readonly IMvxNavigationService navigationService;
        private          AsyncCommand openFullScreenCommand;
        private MvxCommand resetCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Reads the data field directly, so a missing data field counts as no selection.
        /// </summary>
        public bool HasSelection =>
            !string.IsNullOrWhiteSpace(BrickModule.DataField?.Value);

        #endregion

        #region Commands

        public AsyncCommand OpenFullScreenCommand
        {
            get
            {
                return openFullScreenCommand ??= new AsyncCommand(OpenSelectBrickFullScreenAsync);
            }
        }

        public string PlaceholderText => AppResources.SelectBrickViewModel_PlaceholderText;

        public string PreviewText => BrickModule.DataField?.Value ?? string.Empty;

        public string ResetText => AppResources.SelectBrickViewModel_ResetText;

        public MvxCommand ResetCommand
        {
            get
            {
                return resetCommand ??= new MvxCommand(Reset);
            }
        }

        /// <summary>
        /// Example: 7 select items gives 7 &gt; 6, which is true. A null SelectItems makes the
        /// lifted comparison false.
        /// </summary>
        public bool ShouldBeDisplayedOnNewPage => BrickModule.Brick.SelectItems?.Count > InlineViewMaxEntriesCount;

        /// <summary>
        /// This flag and the next are never both true, because HasSelection splits them.
        /// </summary>
        public bool ShouldBeDisplayedOnNewPageEmpty =>
            ShouldBeDisplayedOnNewPage && !HasSelection;

        public bool ShouldBeDisplayedOnNewPageFilled =>
            ShouldBeDisplayedOnNewPage && HasSelection;

        #endregion

        #region Methods

        public override string? Value
        {
            get => BrickModule.Value;
            set
            {
                // Breaks the loop in which an entry selection sets Value, which then selects that
                // entry again.
                if (Value == value)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(value))
                {
                    listOfEntries.ResetAll();
                    BrickModule.ClearValue();

                    return;
                }

                // The module value is stored before the list is synced.
                base.Value = value!;

                // When the change came from the list itself, SelectedValue already matches and no
                // entry is touched.
                if (listOfEntries.SelectedValue == value)
                {
                    return;
                }

                // Matches by exact label and takes the first match. If nothing matches, the list
                // keeps its current state.
                var entry = listOfEntries.Entries.FirstOrDefault(e => e.Label == value);

                if (entry != null)
                {
                    // Raises SelectionChanged, so the list deselects the others and reports this
                    // value. The re-entrant Value set then returns at the equality guard.
                    entry.IsSelected = true;
                }
            }
        }

        public IEnumerable<string> Values
        {
            get
            {
                return BrickModule.Values;
            }
        }

        public List<Entry> Entries =>
            listOfEntries.Entries;

        /// <summary>
        /// Clears without asking for confirmation.
        /// </summary>
        private void Reset()
        {
            Value = null;
        }

        private EntryList listOfEntries { get; }

        private void EntryListPropertyChanged(object o, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(EntryList.SelectedValue):
                    Value = listOfEntries.SelectedValue;
                    break;
            }
        }

        #endregion

        #region Private methods

        private async Task OpenSelectBrickFullScreenAsync()
        {
            // UnsetVirgin runs only after the navigation task has completed.
            await navigationService.Navigate<SelectBrickFullScreenViewModel, BrickModuleDescriptor>(BrickModule.ModuleDescriptor);

            UnsetVirgin();
        }

        #endregion

        #region Sub Classes

        /// <summary>
        /// Holds the entries and the one selected value, and keeps at most one entry selected
        /// through its own selection handling.
        /// </summary>
        public class EntryList: MvxNotifyPropertyChanged
        {
            #region Private Fields

            private string?     selectedValue;

            #endregion

            #region Properties

            public string? SelectedValue
            {
                get => selectedValue;
                private set => SetProperty(ref selectedValue, value);
            }

            public List<Entry> Entries { get; }

            #endregion

            #region Constructor

            public EntryList(IEnumerable<string> values, string? selectedValue)
            {
                // Must be set before the entries are created, because CreateEntry compares each
                // value against it. No handler is attached yet, so the change notification reaches
                // nobody.
                SelectedValue = selectedValue;

                Entries = values
                    .Select(CreateEntry).ToList();
            }

            #endregion

            #region Methods

            private Entry CreateEntry(string x)
            {
                // Exact string comparison. Duplicate values would all start out selected.
                var entry = new Entry(x, x == SelectedValue);

                entry.SelectionChanged += EntryOnSelectionChanged;

                return entry;
            }

            /// <summary>
            /// Runs for both selecting and deselecting an entry; value is the sender's label.
            /// </summary>
            private void EntryOnSelectionChanged(object sender, string value)
            {
                // If any entry changed the selection, deselect all others
                foreach (var entry in Entries)
                {
                    if (ReferenceEquals(entry, sender))
                    {
                        continue;
                    }

                    // The silent reset keeps each deselection from calling back into this handler.
                    entry.ResetSelectionWithoutEvent();
                }

                // The actual selected value
                SelectedValue = Entries.Any(e => e.IsSelected) ? value : null;
            }

            /// <summary>
            /// Deselects everything silently; only the SelectedValue change is announced.
            /// </summary>
            public void ResetAll()
            {
                foreach (var entry in Entries)
                {
                    entry.ResetSelectionWithoutEvent();
                }

                SelectedValue = null;
            }

            #endregion
        }

        /// <summary>
        /// One single select-box entry.
        /// </summary>
        public class Entry: MvxNotifyPropertyChanged
        {
            #region Private Fields

            private bool isSelected;

            #endregion

            #region Events

            public event EventHandler<string>? SelectionChanged;

            #endregion

            #region Constructor

            /// <summary>
            /// Sets the field directly, so no events are raised during construction.
            /// </summary>
            public Entry(string label, bool isSelected)
            {
                this.isSelected = isSelected;
                Label           = label;
            }

            #endregion

            #region Properties

            public bool IsSelected
            {
                get => isSelected;
                set
                {
                    // SelectionChanged fires only on a real change and carries this entry's label.
                    if (SetProperty(ref isSelected, value))
                    {
                        SelectionChanged?.Invoke(this, Label);
                    }
                }
            }

            /// <summary>
            /// Updates the bound view through IsSelected without raising SelectionChanged.
            /// </summary>
            public void ResetSelectionWithoutEvent()
            {
                isSelected = false;

                RaisePropertyChanged(() => IsSelected);
            }

            public string Label { get; }

            #endregion
        }

        #endregion
    }
}
