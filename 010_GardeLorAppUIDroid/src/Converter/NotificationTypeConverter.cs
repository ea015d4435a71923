namespace GardeLor.App.UI.Droid.Converter
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using AndroidX.Core.Content;
    using MvvmCross.Converters;
    using MvvmCross.Logging;
    using MvvmCross.Plugin.Color;
    using MvvmCross.Platforms.Android;
    using GardeLor.App.Core.Runtime;
    using Color = System.Drawing.Color;
    using Resources = Android.Content.Res.Resources;
    using static GardeLor.App.Core.Runtime.InlineNotificationViewModel;
    using MvvmCross;
    using Microsoft.AppCenter.Crashes;

    /// <summary>
    /// Maps a notification type to an icon string resource, probably a glyph in an icon font.
    /// </summary>
    public class NotificationTypeToIconConverter : MvxValueConverter<NotificationTypeEnum, String>
    {
        protected override String Convert(NotificationTypeEnum value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            Resources resources = mvxAndroidGlobals.ApplicationContext.Resources;
            // Without Resources an empty string is returned, so no icon is shown.
            if (resources == null)
            {
                return String.Empty;
            }

            switch (value)
            {
                case NotificationTypeEnum.Reminder:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_reminder_notification);
                case NotificationTypeEnum.Note:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_note_notification);
                case NotificationTypeEnum.Information:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_information_notification);
                case NotificationTypeEnum.ReportingIssue:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_comment_notification);
                case NotificationTypeEnum.Warning:
                    // Warning uses the question icon.
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_question);
                case NotificationTypeEnum.UploadError:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_client_upload_error);
                case NotificationTypeEnum.UploadErrorTimedOut:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_client_upload_error_timeout);
                // A type added to the enum without a mapping here throws at bind time.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }

    /// <summary>
    /// Every known type currently shares the light gray background; the switch still throws for
    /// unmapped types so new types must be added explicitly.
    /// </summary>
    public class NotificationTypeToBackgroundColorConverter : MvxColorValueConverter<NotificationTypeEnum>
    {
        protected override Color Convert(NotificationTypeEnum value, Object parameter, CultureInfo culture)
        {
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

            switch (value)
            {
                case NotificationTypeEnum.Note:
                case NotificationTypeEnum.ReportingIssue:
                case NotificationTypeEnum.Reminder:
                case NotificationTypeEnum.UploadError:
                case NotificationTypeEnum.UploadErrorTimedOut:
                case NotificationTypeEnum.Information:
                case NotificationTypeEnum.Warning:
                    // ContextCompat.GetColor returns a packed ARGB int, which FromArgb turns into
                    // a System.Drawing colour for the MvvmCross colour plugin.
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                         GardeLor.App.UI.Droid.Resource.Color.background_light_gray));
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }

    /// <summary>
    /// Icon tint per type: Note gray; ReportingIssue, Reminder and UploadError blue; Information
    /// valid; Warning error; UploadErrorTimedOut red.
    /// </summary>
    public class NotificationTypeToIconColorConverter : MvxColorValueConverter<NotificationTypeEnum>
    {
        protected override Color Convert(NotificationTypeEnum value, Object parameter, CultureInfo culture)
        {
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

            switch (value)
            {
                case NotificationTypeEnum.Note:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                         GardeLor.App.UI.Droid.Resource.Color.background_darkgray));
                case NotificationTypeEnum.ReportingIssue:
                case NotificationTypeEnum.Reminder:
                case NotificationTypeEnum.UploadError:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                        GardeLor.App.UI.Droid.Resource.Color.background_blue));
                case NotificationTypeEnum.Information:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                        GardeLor.App.UI.Droid.Resource.Color.colorValid));
                case NotificationTypeEnum.Warning:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                        GardeLor.App.UI.Droid.Resource.Color.colorError));
                case NotificationTypeEnum.UploadErrorTimedOut:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext, GardeLor.App.UI.Droid.Resource.Color.background_red));
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
