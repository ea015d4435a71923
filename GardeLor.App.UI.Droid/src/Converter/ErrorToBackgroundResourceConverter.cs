/*
 * Picks the brick background drawable for binding: the error variant when the bound flag is true,
 * the normal one otherwise.
 */
using System;
using System.Globalization;
using Android.Graphics;

using MvvmCross.Converters;

namespace GardeLor.App.UI.Droid.Converter
{
    public class ErrorToBackgroundResourceConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool hasError, Type targetType, object parameter, CultureInfo culture)
        {
            return hasError ? Resource.Drawable.brick_background_error : Resource.Drawable.brick_background;
        }
    }
}
