/*
 * A purchase item reports its source as a string that is never null.
 */
using JetBrains.Annotations;

namespace GardeLor.App.Core.Model.Subscription
{
    [PublicAPI]
    public interface IPurchaseItem
    {
        [NotNull]
        string Source { get; }
    }
}
