/*
 * Decodes raw image bytes held in memory into an Android bitmap for binding; a null array throws,
 * while bytes that cannot be decoded make BitmapFactory return null.
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace GardeLor.App.UI.Droid.Converter
{
    public class InMemoryImageConverter : MvxValueConverter<byte[], Bitmap>
    {
        protected override Bitmap Convert(byte[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                throw new ArgumentException("BitmapData not set", nameof(value));

            return BitmapFactory.DecodeByteArray(value, 0, value.Length, new BitmapFactory.Options());
        }
    }
}
