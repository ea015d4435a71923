/*
 * Defines an MvvmCross presentation hint that carries no data; the cast chooses the base
 * constructor that takes an MvxBundle.
 */
using MvvmCross.ViewModels;

namespace GardeLor.App.Core.Shared.MvxPresentationHint
{
    public class CloseSmapPresentationHint : MvvmCross.ViewModels.MvxPresentationHint
    {
        public CloseSmapPresentationHint()
            : base((MvxBundle)null)
        {
        }
    }
}
