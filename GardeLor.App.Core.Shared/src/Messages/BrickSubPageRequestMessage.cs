/*
 * Defines an MvvmCross messenger message that carries a brick identifier and a completed flag from
 * its sender. A null sender or a null brickId makes the constructor throw ArgumentNullException.
 */
using System;
using MvvmCross.Plugin.Messenger;

namespace GardeLor.App.Core.Shared.Messages
{
    public class BrickSubPageRequestMessage : MvxMessage
    {
        public BrickSubPageRequestMessage(object sender, string brickId, bool completed) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));

            if (brickId == null) throw new ArgumentNullException(nameof(brickId));

            this.BrickId = brickId;
            this.Completed = completed;
        }

        public string BrickId { get; }

        public bool Completed { get; }
    }
}
