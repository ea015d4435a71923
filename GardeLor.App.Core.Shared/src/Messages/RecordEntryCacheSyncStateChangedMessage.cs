/*
 * Defines an MvvmCross messenger message that reports whether the record entry cache for one smap
 * token id is syncing or not.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace GardeLor.App.Core.Shared.Messages
{
    public class RecordEntryCacheSyncStateChangedMessage : MvxMessage
    {
        public RecordEntryCacheSyncStateChangedMessage(object sender, Guid smapTokenId, SyncStateEnum syncState) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));

            SmapTokenId = smapTokenId;
            SyncState = syncState;
        }

        public Guid SmapTokenId { get; }

        public SyncStateEnum SyncState { get; }

        /// <summary>
        /// Syncing is given the value 0, so a field of this type that was never set reads as
        /// Syncing.
        /// </summary>
        public enum SyncStateEnum
        {
            Syncing = 0,
            NotSyncing = 1
        }
    }
}
