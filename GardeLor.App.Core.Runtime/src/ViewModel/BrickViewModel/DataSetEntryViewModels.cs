/*
 * Two row view models turn a record's columns into display entries. Each CreateEntries walks the
 * ComplexObject's key/value pairs in order, takes the title from the matching column option or
 * else the raw key, and turns the value into a string, with null becoming empty. A blank value
 * makes HasValue false and shows a localized placeholder. The detail variant also sets
 * auto-linking from the option's string-type flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime.ViewModel.BrickViewModel;

public class DataSetEntryDetailViewModel
{
    internal readonly string value;

    public string Title { get; }

    public string DisplayValue
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(value))
                return value;
            return AppResources.DataSetBrick_EntryDetail_NoValue;
        }
    }

    public bool IsAutoLinkActive { get; }

    public DataSetEntryDetailViewModel(string title, string value, bool isAutoLinkActive)
    {
        if (title == null) throw new ArgumentNullException(nameof(title));

        if (value == null) throw new ArgumentNullException(nameof(value));

        Title = title;
        this.value = value;
        HasValue = !this.value.IsNullOrWhiteSpace();
        IsAutoLinkActive = isAutoLinkActive;
    }

    public bool HasValue { get; }

    public static IEnumerable<DataSetEntryDetailViewModel> CreateEntries(ComplexObject columns, List<DataSetBrick.ColumnOption> columnOptions)
    {
        // These null checks sit in an iterator method, so they run only when enumeration starts,
        // not at the call.
        if (columns == null) throw new ArgumentNullException(nameof(columns));

        if (columnOptions == null) throw new ArgumentNullException(nameof(columnOptions));

        foreach (var column in columns)
        {
            // The first option with an equal ColumnId wins, so duplicate ids resolve to the
            // earliest one. For example, a key "A" with no option gets the title "A" and
            // isAutoLinkActive false.
            var title = columnOptions.FirstOrDefault(option => option.ColumnId == column.Key)?.Title ?? column.Key;
            var value = column.Value?.ToString() ?? string.Empty;
            // The same search runs again here, so a column without a matching option is never
            // auto-linked.
            var isAutoLinkActive = columnOptions.FirstOrDefault(option => option.ColumnId == column.Key)?.IsStringDataType ?? false;

            yield return new DataSetEntryDetailViewModel(title, value, isAutoLinkActive);
        }
    }
}


public class DataSetEntryViewModel
{
    internal readonly string title;

    internal readonly string value;

    public virtual string DisplayValue
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(value))
                return value;
            // The placeholder is filled with the resolved title. For example, a column titled Name
            // with a blank value shows the no-value text formatted with Name.
            return AppResources.DataSetBrick_Entry_NoValueForColumn.FormatWith(title);
        }
    }

    public DataSetEntryViewModel(string title, string value)
    {
        if (title == null) throw new ArgumentNullException(nameof(title));

        if (value == null) throw new ArgumentNullException(nameof(value));

        this.title = title;
        this.value = value;
        HasValue = !this.value.IsNullOrWhiteSpace();
    }

    public bool HasValue { get; }


    public static IEnumerable<DataSetEntryViewModel> CreateEntries(ComplexObject columns, List<DataSetBrick.ColumnOption> columnOptions)
    {
        if (columns == null) throw new ArgumentNullException(nameof(columns));

        if (columnOptions == null) throw new ArgumentNullException(nameof(columnOptions));

        foreach (var column in columns)
        {
            var title = columnOptions.FirstOrDefault(cO => cO.ColumnId == column.Key)?.Title ?? column.Key;
            var value = column.Value?.ToString() ?? string.Empty;
            yield return new DataSetEntryViewModel(title, value);
        }
    }
}
