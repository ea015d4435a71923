using MvvmCross.Plugin.Messenger;
using System;

namespace GardeLor.App.Core.Shared.Messages
{
    /// <summary>
    /// Represents that a new smap is added or removed to the SmapManActor
    /// </summary>
    public class ListOfSmapsChangedMessage : MvxMessage
    {
        /// <summary>
        /// Carries no data; subscribers must reload the list themselves.
        /// </summary>
        public ListOfSmapsChangedMessage(object sender) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
        }
    }

}
