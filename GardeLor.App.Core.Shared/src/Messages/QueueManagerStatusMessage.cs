/*
 * Defines a payload-free MvvmCross messenger message whose constructor rejects a null sender.
 */
using System;
using MvvmCross.Plugin.Messenger;

namespace GardeLor.App.Core.Shared.Messages
{
    public class QueueManagerStatusMessage : MvxMessage
    {
        public QueueManagerStatusMessage(object sender) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
        }
    }
}
