/*
 * Defines an MvvmCross messenger message that pairs a smap info id with the kind of change that
 * happened to it. Only the sender is checked for null.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace GardeLor.App.Core.Shared.Messages
{
    public class SmapInfoMessage : MvxMessage
    {
        public enum SmapInfoChangeEnum : int
        {
            /// <summary>
            /// Default is 0, which is the value of an enum field that was never set. The other
            /// members name stages of installing, updating and removing, plus an error.
            /// </summary>
            Default = 0,

            Installing = 1,
            Installed = 2,
            UpdateAvailable = 3,
            Updated = 4,
            Deleted = 5,
            Removed = 6,

            ErrorOccured = 7
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmapInfoMessage"/> class.
        /// </summary>
        public SmapInfoMessage(object sender, Guid smapInfoId, SmapInfoChangeEnum smapInfoChange)
            : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));

            this.SmapInfoId = smapInfoId;
            this.SmapInfoChange = smapInfoChange;
        }

        public SmapInfoChangeEnum SmapInfoChange { get; }

        public Guid SmapInfoId { get; }
    }
}
