using System;
using System.Globalization;
using MvvmCross.Converters;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.UI.Droid.Converter
{
    /// <summary>
    /// Icon resource ids for static attachments; audio is not covered and throws like any other
    /// unmapped value.
    /// </summary>
    public class StaticAttachmentTypeToIconConverter : MvxValueConverter<ContentTypeIconEnum, int>
    {
        protected override int Convert(ContentTypeIconEnum value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case ContentTypeIconEnum.DOC:
                    return 2131165356;
                case ContentTypeIconEnum.Image:
                    return 2131165351;
                case ContentTypeIconEnum.Video:
                    return 2131165357;
                case ContentTypeIconEnum.Web:
                    return 2131165356;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
