/*
 * Maps the horizontal alignment of a static image brick to Android gravity flags for data binding,
 * so a bound view places its content at the left, the right or the horizontal center.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using Android.Views;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.UI.Droid.Converter
{
    public class AlignmentToGravityConverter : MvxValueConverter<StaticImageBrick.HorizontalAlignmentEnum, GravityFlags>
    {
        protected override GravityFlags Convert(
            StaticImageBrick.HorizontalAlignmentEnum value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case StaticImageBrick.HorizontalAlignmentEnum.Left:
                    return GravityFlags.Left;
                case StaticImageBrick.HorizontalAlignmentEnum.Right:
                    return GravityFlags.Right;
                case StaticImageBrick.HorizontalAlignmentEnum.Center:
                    return GravityFlags.CenterHorizontal;
                case StaticImageBrick.HorizontalAlignmentEnum.Stretch:
                    return GravityFlags.Left; // verstehe ich als Trick, um das Bild ohne Änderung voll in diesem Fall hinzu bekommen,
                                              // ein FillParent funktioniert nicht, weil outbounds on fit geht!!!

                default:
                    // Values outside the four cases, such as an integer cast to the enum, end the
                    // conversion with an exception rather than a fallback gravity.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
