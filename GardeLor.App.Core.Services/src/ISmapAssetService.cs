/*
 * Reads a smap token's assets: custom assets parsed into complex objects, raw bytes, or a file
 * path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.SmapToken;

namespace GardeLor.App.Core.Services
{
    public interface ISmapAssetService
    {
        Task<List<ComplexObject>> ReadComplexObjectsAsync(TokenDescriptor smapToken, CustomAsset asset);
        /// <summary>
        /// This is the only synchronous member, and it returns a path rather than the asset's
        /// content.
        /// </summary>
        string GetAssetPath(TokenDescriptor token, JalrefenAsset asset);
        Task<byte[]> ReadAsByteArrayAsync(TokenDescriptor smapToken, JalrefenAsset asset);
    }
}
