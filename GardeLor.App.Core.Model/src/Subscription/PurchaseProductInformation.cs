/*
 * Immutable store product text for display. Title, description and price are required non-null
 * strings, and TitleAndPrice builds a per-month price label.
 */
using System;
using GardeLor.App.Core.Shared.Localization;

namespace GardeLor.App.Core.Model.Subscription
{
    public class PurchaseProductInformation
    {
        public PurchaseProductInformation(string title, string description, string price)
        {
            if (title == null)
            {
                throw new ArgumentNullException(nameof(title));
            }

            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }

            if (price == null)
            {
                throw new ArgumentNullException(nameof(price));
            }

            this.Title = title;
            this.Description = description;
            this.Price = price;
        }

        public string Description { get; }
        public string Price { get; }

        public string Title { get; }

        /// <summary>
        /// Joins the price, a space and the localized per-month resource text: a price of "4.99"
        /// gives "4.99 " followed by that text.
        /// </summary>
        public string TitleAndPrice => Price + " " + AppResources.PurchaseProductInformationPerMonth;
    }
}
