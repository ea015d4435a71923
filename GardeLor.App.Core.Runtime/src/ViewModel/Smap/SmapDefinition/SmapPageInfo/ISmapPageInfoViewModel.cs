/*
 * Page info that exposes a title.
 */
namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public interface ISmapPageInfoViewModel
    {
        string Title { get; }
    }
}
