/*
 * Resolves the display label for an inline notification type from the app's string resources. The
 * lookup table is rebuilt on every read of its property, resolving the Android globals from the
 * IoC container and loading every label, so labels always come from the application context's
 * current resources. A type missing from the table throws instead of showing an empty label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using GardeLor.App.Core.Runtime;

namespace GardeLor.App.UI.Droid.Converter
{
    public class NotificationTypeToLabelConverter : MvxValueConverter<InlineNotificationViewModel.NotificationTypeEnum, string>
    {
        /// <summary>
        /// Holds the seven notification types that have a label; any other enum value makes Convert
        /// throw.
        /// </summary>
        static Dictionary<InlineNotificationViewModel.NotificationTypeEnum, string> NotificationTagsDict
        {
            get
            {
                // The MvvmCross IoC container must already hold the Android globals when the first
                // conversion runs, or this resolve fails.
                var globals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();

                return new Dictionary<InlineNotificationViewModel.NotificationTypeEnum, string>
                {
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.FailedData,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypeFailedData)
                    },
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.SendingData,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypeSendingData)
                    },
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.PendingData,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypePendingData)
                    },
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.DeliverySuccessful,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypeDeliverySuccessful)
                    },
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.LoadingUpdate,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypeLoadingUpdate)
                    },
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.UpdateSuccessful,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypeUpdateSuccessful)
                    },
                    {
                        InlineNotificationViewModel.NotificationTypeEnum.TaskAvailable,
                        globals.ApplicationContext.GetString(Resource.String.NotificationTypeTaskAvailable)
                    }
                };
            }
        }

        protected override string Convert(InlineNotificationViewModel.NotificationTypeEnum value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Each reference to the property builds a fresh dictionary, so one conversion builds
            // two: one for this check and one for the lookup below, each loading seven strings.
            if (!(NotificationTagsDict.ContainsKey(value)))
                throw new ArgumentOutOfRangeException(nameof(value),
                    value,
                    "There is no label defined for notification type value");

            // Example: SendingData returns the NotificationTypeSendingData string from the
            // resources.
            return NotificationTagsDict[value];
        }
    }
}
