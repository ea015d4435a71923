/*
 * Watches incoming push messages for an "Update" key and, when present, starts a queue reset
 * through the injected QueueManager; any other keys and their values are ignored.
 */
using System;
using System.Collections.Generic;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.Queue
{
    [Service(typeof(IPushMessageHandler))]
    public class PushMessageHandler : IPushMessageHandler
    {
        private readonly QueueManager queueManager;

        public PushMessageHandler(QueueManager queueManager)
        {
            this.queueManager = queueManager ?? throw new ArgumentNullException(nameof(queueManager));
        }


        public void HandlePushMessage(Dictionary<string, object> message)
        {
            if (message is null)
                throw new ArgumentNullException(nameof(message));

            if (message.ContainsKey("Update"))
            {
                // The reset task is handed to Async.Run rather than awaited, so this method
                // returns without waiting for the reset.
                Async.Run(queueManager.ResetQueueAsync());
            }
        }
    }
}
