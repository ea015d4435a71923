/*
 * Holds three converters that map a NotificationTypeEnum to an icon string resource, a background
 * color and an icon tint for inline notifications. Each resolves IMvxAndroidGlobals on every call
 * and reads resources from the application context. A value not listed in a switch throws
 * ArgumentOutOfRangeException. The only exception is the icon converter, which returns an empty
 * string without checking the value when Resources is null. The background converter gives the
 * same light gray to all seven listed types, so only the tint and the icon tell the types apart.
 */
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
    /// Returns the text of a string resource, not a drawable id, so the binding target must show it
    /// as text.
    /// </summary>
    public class NotificationTypeToIconConverter : MvxValueConverter<NotificationTypeEnum, String>
    {
        protected override String Convert(NotificationTypeEnum value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
            Resources resources = mvxAndroidGlobals.ApplicationContext.Resources;
            // Checked before the switch, so with no resources even an unlisted value yields an
            // empty string instead of throwing.
            if (resources == null)
            {
                return String.Empty;
            }

            switch (value)
            {
                case NotificationTypeEnum.TaskAvailable:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_reminder_notification);
                case NotificationTypeEnum.LoadingUpdate:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_note_notification);
                case NotificationTypeEnum.UpdateSuccessful:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_information_notification);
                case NotificationTypeEnum.PendingData:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_comment_notification);
                case NotificationTypeEnum.DeliverySuccessful:
                    // DeliverySuccessful uses the question icon.
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_question);
                case NotificationTypeEnum.SendingData:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_client_upload_error);
                case NotificationTypeEnum.FailedData:
                    return resources.GetString(GardeLor.App.UI.Droid.Resource.String.ic_client_upload_error_timeout);
                // Reached by any enum value added later and not mapped here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }

    public class NotificationTypeToBackgroundColorConverter : MvxColorValueConverter<NotificationTypeEnum>
    {
        /// <summary>
        /// Listing each type, instead of a single return, keeps unknown values throwing rather than
        /// silently getting gray.
        /// </summary>
        protected override Color Convert(NotificationTypeEnum value, Object parameter, CultureInfo culture)
        {
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

            switch (value)
            {
                case NotificationTypeEnum.LoadingUpdate:
                case NotificationTypeEnum.PendingData:
                case NotificationTypeEnum.TaskAvailable:
                case NotificationTypeEnum.SendingData:
                case NotificationTypeEnum.FailedData:
                case NotificationTypeEnum.UpdateSuccessful:
                case NotificationTypeEnum.DeliverySuccessful:
                    // ContextCompat.GetColor returns a packed ARGB int, which Color.FromArgb turns
                    // into a System.Drawing.Color for the MvvmCross color converter.
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                         GardeLor.App.UI.Droid.Resource.Color.background_light_gray));
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }

    /// <summary>
    /// Icon tint per type: LoadingUpdate gray; PendingData, TaskAvailable and SendingData blue;
    /// UpdateSuccessful valid; DeliverySuccessful error; FailedData red.
    /// </summary>
    public class NotificationTypeToIconColorConverter : MvxColorValueConverter<NotificationTypeEnum>
    {
        protected override Color Convert(NotificationTypeEnum value, Object parameter, CultureInfo culture)
        {
            // Resolved on every call; the context is only used to read color resources.
            IMvxAndroidGlobals mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

            switch (value)
            {
                case NotificationTypeEnum.LoadingUpdate:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                         GardeLor.App.UI.Droid.Resource.Color.background_darkgray));
                case NotificationTypeEnum.PendingData:
                case NotificationTypeEnum.TaskAvailable:
                case NotificationTypeEnum.SendingData:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                        GardeLor.App.UI.Droid.Resource.Color.background_blue));
                case NotificationTypeEnum.UpdateSuccessful:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                        GardeLor.App.UI.Droid.Resource.Color.colorValid));
                case NotificationTypeEnum.DeliverySuccessful:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext,
                        GardeLor.App.UI.Droid.Resource.Color.colorError));
                case NotificationTypeEnum.FailedData:
                    return Color.FromArgb(ContextCompat.GetColor(mvxAndroidGlobals.ApplicationContext, GardeLor.App.UI.Droid.Resource.Color.background_red));
                // New enum values must be added here, or binding them throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }
}
