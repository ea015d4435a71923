/*
 * Page info that can be opened through an async command.
 */
using GardeLor.App.Core.Shared.Command;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public interface IStaticSmapPageInfoViewModel : ISmapPageInfoViewModel
    {
        AsyncCommand OpenCommand { get; }
    }
}
