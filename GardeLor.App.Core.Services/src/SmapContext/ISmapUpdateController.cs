/*
 * Processes smap updates and raises SmapUpdated. Init takes the smap info, and Dispose is declared
 * directly on the interface instead of coming from IDisposable.
 */
using MvvmCross.ViewModels;

using GardeLor.App.Core.Model.Data;
using System.Threading.Tasks;

using System;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Model;

namespace GardeLor.App.Core.Services.SmapContext
{
    public interface ISmapUpdateController
    {
        event EventHandler SmapUpdated;

        Task ProcessUpdateAsync();
        void Dispose();
        void Init(SmapInfo info);
    }
}
