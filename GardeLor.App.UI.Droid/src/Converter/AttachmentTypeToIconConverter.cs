/*
 * Turns an attachment's content type into the drawable resource id of its icon for a bound image
 * view; the result is a resource id, not a bitmap, so it must be bound to an image resource
 * property.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.UI.Droid.Converter
{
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
                    return Resource.Drawable.ic_attachment_document;
                case ContentTypeIconEnum.Image:
                    return Resource.Drawable.ic_attachment_image;
                case ContentTypeIconEnum.Video:
                    return Resource.Drawable.ic_attachment_video;
                case ContentTypeIconEnum.Audio:
                    return Resource.Drawable.ic_attachment_audio;
                case ContentTypeIconEnum.Web:
                    return Resource.Drawable.ic_attachment_video;
                default:
                    // Any enum value without a case here raises an exception, so every content
                    // type that reaches this converter needs a drawable above.
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
