/*
 * Chooses the preview background drawable for binding: the connected variant when the flag is
 * true, the disconnected variant otherwise.
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Converters;

namespace GardeLor.App.UI.Droid.Converter
{
    public class PreviewConnectedToBackgroundResourceConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool isConnected, Type targetType, object parameter, CultureInfo culture)
        {
            return isConnected ? Resource.Drawable.preview_connected_background : Resource.Drawable.preview_disconnected_background;
        }
    }
}
