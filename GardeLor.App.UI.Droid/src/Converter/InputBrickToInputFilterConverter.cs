/*
 * Builds the list of input filters for a bound edit field: a filter removing line breaks when they
 * are not allowed, and a length limit when the parameter is a positive int.
 */
using Android.Text;
using Java.Lang;
using MvvmCross.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GardeLor.App.UI.Droid.Converter
{
    public class InputBrickToInputFilterConverter : MvxValueConverter<bool, List<IInputFilter>>

    {
        protected override List<IInputFilter> Convert(bool allowLineBreaks,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var filters = new List<IInputFilter>();

            if (!allowLineBreaks)
                filters.Add(new NoLineBreaksFilter());

            // Only a boxed int counts; a long or a missing parameter, or a value of 0 or less,
            // leaves the length unlimited.
            if (parameter is int param)
            {
                var maxChars = param;
                if (maxChars > 0)
                    filters.Add(new InputFilterLengthFilter(maxChars));
            }

            return filters;
        }

        /// <summary>
        /// https://stackoverflow.com/questions/7882238/remove-line-breaks-from-edittext
        /// </summary>
        class NoLineBreaksFilter : Java.Lang.Object, IInputFilter
        {
            public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                if (source == null) return null;
                var text = source.ToString();
                // Returning null tells Android to keep the typed text unchanged, so input without
                // a newline passes through.
                if (text.Contains("\n") == false) return null;

                text = text.Replace("\n", string.Empty);
                return new Java.Lang.String(text);
            }
        }
    }
}
