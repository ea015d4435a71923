using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using System;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Runtime.Services
{
    /// <summary>
    /// Service to open a dataform of a specified SmapToken.
    /// If Form has more than one formPages, a page will be chosen to open.
    /// </summary>
    public interface ISmapFormPageNavigator
    {
        /// <summary>
        /// Without a page argument, the navigator picks the page to open when the form has more
        /// than one.
        /// </summary>
        Task OpenDataRecordAsync(TokenDescriptor token, Guid localRecordId);
        Task OpenDataRecordAsync(TokenDescriptor token, Guid localRecordId, FormPage page);

        /// <summary>
        /// Starts a new draft record on the given page.
        /// </summary>
        Task OpenNewDraftAsync(TokenDescriptor smapToken, FormPage formPage);
    }
}
