/*
 * Smap details state: the smap view model and a loading flag.
 */
using GardeLor.App.Core.Runtime.ViewModel.Smap;

namespace GardeLor.App.Core.Runtime.ViewModel.SmapDetails
{
    public interface ISmapDetailsViewModel
    {
        ISmapViewModel Smap { get; }
        bool IsLoading { get; }
    }
}
