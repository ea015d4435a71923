/*
 * Subscription details: source, type, id and Apple transaction id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GardeLor.App.Core.Model.Subscription
{
    public class SubscriptionInformation
    {
        /// <summary>
        /// Keeps JSON properties without a matching member so they survive a read-write round trip.
        /// </summary>
        [JsonExtensionData]
        protected IDictionary<string, JToken> dictionary;
        public string Source { get; set; }
        public string SubscriptionType { get; set; }
        public Guid SubscriptionId { get; set; }
        public string AppleTransactionId { get; set; }
    }
}
