/*
 * Describes a small inline banner as a notification kind plus an optional count, and derives from
 * them a localized message and whether a progress animation shows. Both derived values are
 * computed on each read from the two get-only properties, so an instance never changes after
 * construction.
 */
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Runtime
{
    public class InlineNotificationViewModel
    {
        /// <summary>
        /// Leaves Count at its default of 0, so kinds whose message takes a count render it with 0.
        /// </summary>
        public InlineNotificationViewModel(NotificationTypeEnum notificationType)
        {
            NotificationType = notificationType;
        }

        public InlineNotificationViewModel(NotificationTypeEnum notificationType, int count) 
            : this (notificationType)
        {
            Count = count;
        }

        public enum NotificationTypeEnum
        {
            FailedData,
            SendingData,
            PendingData,
            DeliverySuccessful,
            LoadingUpdate,
            UpdateSuccessful,
            TaskAvailable
        }

        public NotificationTypeEnum NotificationType { get; }

        public int Count { get; }

        /// <summary>
        /// Text of the notification.
        /// </summary>
        public string Message
        {
            get
            {
                string message;
                // FailedData, SendingData, PendingData and TaskAvailable pass Count into their
                // resource through FormatWith. DeliverySuccessful, LoadingUpdate and
                // UpdateSuccessful use their resource text unchanged and ignore Count.
                switch (NotificationType)
                {
                    case NotificationTypeEnum.FailedData:
                        {
                            message = AppResources.InlineNotification_FailedData.FormatWith(Count);
                            break;
                        }
                    case NotificationTypeEnum.SendingData:
                        message = AppResources.InlineNotification_SendingData.FormatWith(Count);
                        break;
                    case NotificationTypeEnum.PendingData:
                        message = AppResources.InlineNotification_PendingData.FormatWith(Count);
                        break;
                    case NotificationTypeEnum.DeliverySuccessful:
                        message = AppResources.InlineNotification_DeliverySuccessful;
                        break;
                    case NotificationTypeEnum.LoadingUpdate:
                        message = AppResources.InlineNotification_LoadingUpdate;
                        break;
                    case NotificationTypeEnum.UpdateSuccessful:
                        message = AppResources.InlineNotification_UpdateSuccessful;
                        break;
                    case NotificationTypeEnum.TaskAvailable:
                        message = AppResources.InlineNotification_TasksAvailable.FormatWith(Count);
                        break;
                    // Reached only for a value outside the declared members, such as an int cast
                    // to the enum, and yields an empty message instead of throwing.
                    default:
                        message = string.Empty;
                        break;
                }
                return message;
            }
        }

        /// <summary>
        /// Indicates a background state.
        /// </summary>
        public bool ShowProgressAnimation
        {
            get
            {
                // Only the two in-progress kinds animate: SendingData with Count 3 animates, while
                // PendingData with the same count does not.
                return NotificationType == NotificationTypeEnum.LoadingUpdate ||
                       NotificationType == NotificationTypeEnum.SendingData;
            }
        }
    }
}
