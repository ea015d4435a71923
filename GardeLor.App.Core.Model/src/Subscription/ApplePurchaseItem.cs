/*
 * Immutable purchase item built from an Apple transaction id and a base64 receipt, both required.
 * Source is set to the Apple enum name by the only constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GardeLor.App.Core.Model.Subscription
{
    public class ApplePurchaseItem : IPurchaseItem
    {
        /// <summary>
        /// JsonExtensionData collects JSON properties with no matching member on read and writes
        /// them back out, keeping unknown fields.
        /// </summary>
        [JsonExtensionData]
        protected IDictionary<string, JToken> dictionary;

        public ApplePurchaseItem(string appleTransactionId, string appleReceiptAsBase64)
        {
            if (appleTransactionId == null)
            {
                throw new ArgumentNullException(nameof(appleTransactionId));
            }

            if (appleReceiptAsBase64 == null)
            {
                throw new ArgumentNullException(nameof(appleReceiptAsBase64));
            }

            // Stored as the enum member's name text, "Apple".
            this.Source = SubscriptionSourceEnum.Apple.ToString();
            this.AppleTransactionId = appleTransactionId;
            this.AppleReceiptAsBase64 = appleReceiptAsBase64;
        }
        public string AppleReceiptAsBase64 { get; }
        public string AppleTransactionId { get; }
        public string Source { get; }
    }
}
