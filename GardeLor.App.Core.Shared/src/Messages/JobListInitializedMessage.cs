/*
 * Defines an MvvmCross messenger message with no payload. Only a non-null sender is required.
 */
using System;
using MvvmCross.Plugin.Messenger;

namespace GardeLor.App.Core.Shared.Messages
{
    public class JobListInitializedMessage : MvxMessage
    {
        public JobListInitializedMessage(object sender) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
        }
    }
}
