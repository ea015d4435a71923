/*
 * Checks asynchronously whether a data record under a smap token has faulty values.
 */
using System;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Runtime.ViewModel.TaskSubmission
{
    public interface IDataRecordInspector
    {
        Task<bool> HasFaultyValuesAsync( TokenDescriptor smapToken, Guid dataRecordId );
    }
}
