using MvvmCross.ViewModels;

using GardeLor.App.Core.Model.BrickModules;
using GardeLor.App.Core.Model.BrickModules.ModuleDescriptor;
using GardeLor.App.Core.Model.SmapToken;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.SmapContext
{
    /// <summary>
    /// The loaded form: its pages, the record data and the token it came from.
    /// </summary>
    public interface ISmapModule : IDisposable, IMvxNotifyPropertyChanged
    {
        IEnumerable<IBrickModuleWithDataField> BrickModulesWithDataField { get; }
        ISmapDataController Data { get; }
        IList<IPageModule> SmapPages { get; }
        TokenDescriptor Token { get; }
        /// <summary>
        /// Only active bricks count, so hidden bricks never make the form invalid.
        /// </summary>
        bool AreAllActiveBricksValid { get; }

        /// <summary>
        /// Finds the module matching the descriptor, cast to the requested module type.
        /// </summary>
        TBrickModule GetBrickModule<TBrickModule>(BrickModuleDescriptor brickModuleDescriptor) where TBrickModule : class, IBrickModule;
    }

    /// <summary>
    /// Keeps the form module that was last opened so it need not be built again.
    /// </summary>
    public interface ISmapModuleCache
    {
        Task<ISmapModule> GetOrCreateAsync(System.Guid smapTokenId, System.Guid? recordId = null);
        /// <summary>
        /// The module that is open now (the one last loaded); a brick page opened from a form uses
        /// it. Throws when no module is loaded.
        /// </summary>
        Task<ISmapModule> GetSmapModuleAsync();
        /// <summary>
        /// Drops the cached module so the next call builds it anew.
        /// </summary>
        void Forget();
    }
}
