/*
 * Defines an MvvmCross messenger message about a change to a record entry cache, keyed by a smap
 * token id. RecordId is optional and defaults to null, and only the sender is checked for null.
 */
using System;
using MvvmCross.Plugin.Messenger;

namespace GardeLor.App.Core.Shared.Messages
{
    public class RecordEntryCacheChangedMessage : MvxMessage
    {
        public RecordEntryCacheChangedMessage(object sender, Guid smapTokenId, Guid? recordId = null) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));

            this.SmapTokenId = smapTokenId;
            this.RecordId = recordId;
        }

        public Guid SmapTokenId { get; }

        public Guid? RecordId { get; }
    }
}
