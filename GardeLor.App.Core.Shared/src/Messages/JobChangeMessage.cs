/*
 * Defines an MvvmCross messenger message that reports a job's new state, identified by the job's
 * type and id, with an optional token id. Sender, jobType and newState must be non-null.
 */
using MvvmCross.Plugin.Messenger;
using System;

namespace GardeLor.App.Core.Shared.Messages
{
    public class JobChangeMessage : MvxMessage
    {
        public JobChangeMessage(object sender, Type jobType, Guid jobId, Enum newState, Guid? tokenId) : base(sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));

            if (jobType == null) throw new ArgumentNullException(nameof(jobType));

            if (newState == null) throw new ArgumentNullException(nameof(newState));

            this.JobType = jobType;
            this.JobId = jobId;
            this.NewState = newState;
            this.TokenId = tokenId;
        }

        public Type JobType { get; }

        public Guid JobId { get; }

        /// <summary>
        /// The property is typed as the Enum base class, so it can hold a boxed value of any enum
        /// type. Its concrete enum type is known only at runtime.
        /// </summary>
        public Enum NewState { get; }

        public Guid? TokenId { get; }


    }
}
