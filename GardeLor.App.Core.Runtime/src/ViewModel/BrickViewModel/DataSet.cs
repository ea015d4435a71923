/*
 * Builds one row of a data-set preview list from a complex object and its column options. The row
 * sorts the columns, keeps the result columns, and creates at most three entry view models for
 * display. When it is built from a search, it also records the hit column keys and indices. These
 * keys let it report matches that fall in columns not shown as results. Selecting the row forwards
 * to a list-level command that the owner sets after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Commands;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel
{
    public class DataSet
    {
        /// <summary>
        /// EntryState maps the result column count to a layout: 1 gives TitleOnly, 2 gives
        /// TitleAndSecond, and any other count, including 3 or more, gives All.
        /// </summary>
        public enum EntryStateEnum
        {
            TitleOnly,
            TitleAndSecond,
            All
        }

        public DataSet(ComplexObject complexObject, IEnumerable<DataSetBrick.ColumnOption> options)
        {
            if (complexObject == null)
            {
                throw new ArgumentNullException(nameof(complexObject));
            }
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // Starts with an empty sequence so that a DataSet built without search hits still has
            // non-null keys for HitsOutsideOfResults. The search constructor overwrites it.
            hitColumnKeys = Enumerable.Empty<string>();

            if (complexObject.Count == 0)
            {
                throw new ArgumentException("Value cannot be an empty collection.", nameof(complexObject));
            }

            // Copies the options once, so every later query works on the same list instead of
            // re-enumerating the caller's sequence.
            this.columnOptions = options.ToList();

            this.ComplexObjectSorted = complexObject.GetSorted(this.columnOptions);
            this.ResultColumns = this.ComplexObjectSorted.GetResults(this.columnOptions);
            // Only the first three entries are kept. ElementAtOrDefault yields null for missing
            // ones, so with two result entries ThirdEntry is null.
            var entries = DataSetEntryViewModel.CreateEntries(this.ResultColumns, this.columnOptions).Take(3).ToList();

            this.FirstEntry = entries.ElementAtOrDefault(0);
            this.SecondEntry = entries.ElementAtOrDefault(1);
            this.ThirdEntry = entries.ElementAtOrDefault(2);
        }

        /// <summary>
        /// Chains to the first constructor, so sorting and entry creation happen before the search
        /// data is stored.
        /// </summary>
        public DataSet(ComplexObject complexObject, IEnumerable<DataSetBrick.ColumnOption> columns,
            IEnumerable<string> hitColumnKeys, int assetIndex,
            int searchIndex) : this(complexObject, columns)
        {
            if (complexObject == null)
            {
                throw new ArgumentNullException(nameof(complexObject));
            }
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }
            if (hitColumnKeys == null)
            {
                throw new ArgumentNullException(nameof(hitColumnKeys));
            }
            this.hitColumnKeys = hitColumnKeys;

            this.AssetIndex = assetIndex;
            this.SearchIndex = searchIndex;
        }

        public ComplexObject ComplexObjectSorted { get; }

        public ComplexObject ResultColumns { get; }

        public int AssetIndex { get; }

        public int SearchIndex { get; }

        public DataSetEntryViewModel FirstEntry { get; }
        public DataSetEntryViewModel SecondEntry { get; }
        public DataSetEntryViewModel ThirdEntry { get; }

        public EntryStateEnum EntryState => this.ResultColumns.Count == 1
            ? EntryStateEnum.TitleOnly
            : (this.ResultColumns.Count == 2 ? EntryStateEnum.TitleAndSecond : EntryStateEnum.All);

        public string SelectDataSetCommandText => AppResources.Brick_DataSet_Preview_DirectSelectBtn_Text;

        public string MoreColumnsAvailableText => AppResources.Brick_DataSet_Preview_MoreContent_Text;

        public string MatchInHiddenColumnsText => AppResources.DataSetBrick_DataSet_MatchInHiddenColumns;

        private MvxCommand<DataSet> listSelectDataSetCommand { get; set; }

        /// <summary>
        /// True when sorting kept more columns than were chosen as results, for example 5 sorted
        /// against 3 results.
        /// </summary>
        public bool MoreColumnsAvailable => this.ComplexObjectSorted.Count > this.ResultColumns.Count;

        /// <summary>
        /// The "more columns" hint is suppressed whenever a search hit lies outside the result
        /// columns.
        /// </summary>
        public bool ShowMoreColumnsAvailable => MoreColumnsAvailable && !HitsOutsideOfResults;

        /// <summary>
        /// Subtracts the ColumnIds of options marked DisplayResult from the hit keys. Hits {A, C}
        /// with displayed {A, B} leave C, giving true. With no hits it is false. The value is
        /// recomputed on every read.
        /// </summary>
        public bool HitsOutsideOfResults
        {
            get
            {
                var entries =
                    this.columnOptions.Where(option => option.DisplayResult).Select(option => option.ColumnId);
                return this.hitColumnKeys.Except(entries).Any();
            }
        }

        /// <summary>
        /// Must be called before SelectDataSetCommand executes. Until then, selecting the row
        /// silently does nothing.
        /// </summary>
        public void SetListSelectDataSetCommand(MvxCommand<DataSet> listCommand)
        {
            if (listCommand == null)
            {
                throw new ArgumentNullException(nameof(listCommand));
            }

            this.listSelectDataSetCommand = listCommand;
        }

        public MvxCommand SelectDataSetCommand => this.selectDataSetCommand ??= new MvxCommand(SelectDataSetAsync);

        /// <summary>
        /// Passes this row itself, so the list command knows which data set was chosen.
        /// </summary>
        private void SelectDataSetAsync()
        {
            this.listSelectDataSetCommand?.Execute(this);
        }

        private readonly IEnumerable<string> hitColumnKeys;
        private readonly List<DataSetBrick.ColumnOption> columnOptions;
        private MvxCommand selectDataSetCommand;
    }
}
