using System.Collections.Generic;

namespace GardeLor.App.Core.Shared.Contract
{
    public interface IPushMessageHandler
    {
        /// <summary>
        /// Handles incoming push message that was triggered by our backend code (or maybe CI pipeline)
        /// and reacts acordingly
        ///
        /// e.g. --> message contains "Type: AppUpdate" and "Version: 1.2.6", therefore we fetch the version info from cache.
        /// </summary>
        void HandlePushMessage(Dictionary<string, object> message);
    }
}
