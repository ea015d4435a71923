using Android.Views;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace GardeLor.App.UI.Droid.Converter
{

    /// <summary>
    /// Converter, der für die Darstellung von z.B. auswählbarten Einträgen in Selection Mode benutzt wird.
    /// Hintergrund: Diese wurde in einem ItemTemplateSelectot benutzt, der aber zu Problemen geführt hat.
    /// Darum wurde diese converter-Lösung favorisiert
    /// </summary>
    public class ItemsCountToVisibilityConverter : MvxValueConverter<int, ViewStates>
    {
        /// <summary>
        /// A positive count shows the view; zero or a negative count removes it from layout.
        /// </summary>
        protected override ViewStates Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            return value > 0 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
