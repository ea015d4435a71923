using System;
using System.Globalization;
using MvvmCross.Converters;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.UI.Droid.Converter
{
    /// <summary>
    /// Maps attachment content types to icon drawable resource ids; values without a case throw.
    /// </summary>
    public class AttachmentTypeToIconConverter : MvxValueConverter<ContentTypeIconEnum, int>
    {
        protected override int Convert(ContentTypeIconEnum value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case ContentTypeIconEnum.DOC:
                    return 2131165352;
                case ContentTypeIconEnum.Image:
                    return 2131165354;
                case ContentTypeIconEnum.Video:
                    return 2131165355;
                case ContentTypeIconEnum.Audio:
                    return 2131165353;
                case ContentTypeIconEnum.Web:
                    return 2131165355;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
