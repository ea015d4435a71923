/*
 * Maps a data record's type to the drawable id of its list icon: a Task gets the custom entry icon
 * and a Record the data record icon.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using GardeLor.App.Core.Model.Data;
using DataRecord = GardeLor.App.Core.Model.Data.DataRecord;

namespace GardeLor.App.UI.Droid.Converter
{
    public class RecordTypeToImageConverter : MvxValueConverter<DataRecord.RecordTypeEnum, int>
    {
        protected override int Convert(DataRecord.RecordTypeEnum value, Type targetType, object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case DataRecord.RecordTypeEnum.Task:
                    return Resource.Drawable.ic_record_custom_entry;
                case DataRecord.RecordTypeEnum.Record:
                    return Resource.Drawable.ic_record_data_record;
                default:
                    // Any other enum value throws, so each further record type needs its own case
                    // here.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
