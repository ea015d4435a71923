/*
 * Maps a content type to the drawable id of the icon shown for a static attachment; DOC and Web
 * share the document icon, and Audio, having no case, throws like any unlisted value.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using GardeLor.App.Core.Model.Definition;

namespace GardeLor.App.UI.Droid.Converter
{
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
                    return Resource.Drawable.ic_static_attachment_document;
                case ContentTypeIconEnum.Image:
                    return Resource.Drawable.ic_static_attachment_image;
                case ContentTypeIconEnum.Video:
                    return Resource.Drawable.ic_static_attachment_video;
                case ContentTypeIconEnum.Web:
                    return Resource.Drawable.ic_static_attachment_document;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
