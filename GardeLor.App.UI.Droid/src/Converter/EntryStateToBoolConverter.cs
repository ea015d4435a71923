/*
 * Decides whether the row at a given position is shown for an entry state: TitleOnly allows
 * positions up to 1, TitleAndSecond up to 2, All up to 3.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using static GardeLor.App.Core.Runtime.ViewModel.BrickViewModel.DataSet;

namespace GardeLor.App.UI.Droid.Converter
{
    public class EntryStateToBoolConverter : MvxValueConverter<EntryStateEnum, bool>
    {
        protected override bool Convert(EntryStateEnum value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a boxed long; an int parameter fails this check and throws.
            // Example: state All with parameter 3L returns true, with 4L false.
            if (!(parameter is long p))
                throw new ArgumentException("parameter is not a position", nameof(parameter));
            
            var position = (int) p;
            switch (value)
            {
                case EntryStateEnum.TitleOnly:
                    return position <= 1;
                case EntryStateEnum.TitleAndSecond:
                    return position <= 2;
                case EntryStateEnum.All:
                    return position <= 3;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
