/*
 * Extension methods for walking lists of data fields, where a RepeatGroupDataField holds further
 * field lists in its Values. GetDataOfTypeRecursive descends through repeat groups at any depth,
 * and GetDataOfSingleFilesRecursive builds on it to also yield each file's OriginalFile.
 * AsFlatEnumerable goes down only one level, and GetAllWithFaultyValue filters that flat sequence.
 * All results are lazy, so they are computed anew on each enumeration.
 */
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Data.MetaData;
using System.Collections.Generic;

using System.Linq;

namespace GardeLor.App.Core.Repo.Storage;

public static class DataFieldListExtension
{
    public static IEnumerable<T> GetDataOfTypeRecursive<T>(this List<IDataField> dataFields) where T : IDataField
    {
        foreach (var dataField in dataFields.OfType<T>())
        {
            yield return dataField;
        }

        // Nested matches come after all top-level matches; a group that is itself a T is yielded
        // above and also searched here.
        foreach (var repeatGroup in dataFields.OfType<RepeatGroupDataField>())
        {
            if (repeatGroup.Values != null)
            {
                foreach (var group in repeatGroup.Values)
                {
                    foreach (var dataField in group.GetDataOfTypeRecursive<T>())
                    {
                        yield return dataField;
                    }
                }
            }
        }
    }

    public static IEnumerable<SingleFileDataField> GetDataOfSingleFilesRecursive(this List<IDataField> dataFields)
    {
        foreach (var dataField in dataFields.GetDataOfTypeRecursive<SingleFileDataField>())
        {
            yield return dataField;
            // The original is yielded right after its field, and only one level deep.
            if (dataField.OriginalFile != null)
            {
                yield return dataField.OriginalFile;
            }
        }
    }

    public static IEnumerable<IDataField> GetAllWithFaultyValue(this IEnumerable<IDataField> dataFields)
    {
        return dataFields.AsFlatEnumerable().Where(df => (df.Meta as FieldMetaDataWithFaultyValue)?.FaultyValue != null);
    }

    public static IEnumerable<IDataField> AsFlatEnumerable(this IEnumerable<IDataField> dataFields)
    {
        foreach (var dataField in dataFields)
        {
            yield return dataField;
            // Items from the group are not checked again, so deeper groups inside them are not
            // flattened.
            if (dataField is RepeatGroupDataField repeatGroupDataField)
            {
                foreach (var item in repeatGroupDataField.Values?.SelectMany(x => x) ?? Enumerable.Empty<IDataField>())
                {
                    yield return item;
                }
            }

        }
    }
}
