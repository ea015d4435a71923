/*
 * Creates a page info view model for a given smap token and form page.
 */
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Runtime.ViewModel.Smap.SmapDefinition.SmapPageInfo
{
    public interface ISmapFormPageInfoViewModelFactory
    {
        ISmapPageInfoViewModel Create(TokenDescriptor smapToken, FormPage formPage);
    }
}
