/*
 * Records a purchase state string with its local date and time.
 */
using NodaTime;

namespace GardeLor.App.Core.Model.Subscription
{
    public class PurchaseTransaction
    {
        public LocalDateTime Date { get; set; }
        public string State { get; set; }
    }
}
