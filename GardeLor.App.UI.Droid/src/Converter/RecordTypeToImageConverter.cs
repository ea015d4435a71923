using System;
using System.Globalization;
using MvvmCross.Converters;
using GardeLor.App.Core.Model.Data;
using DataRecord = GardeLor.App.Core.Model.Data.DataRecord;

namespace GardeLor.App.UI.Droid.Converter
{
    public class RecordTypeToImageConverter : MvxValueConverter<DataRecord.RecordTypeEnum, int>
    {
        /// <summary>
        /// Only the two shown record types have an image; any other value throws.
        /// </summary>
        protected override int Convert(DataRecord.RecordTypeEnum value, Type targetType, object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case DataRecord.RecordTypeEnum.Task:
                    return 2131165396;
                case DataRecord.RecordTypeEnum.Record:
                    return 2131165412;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
