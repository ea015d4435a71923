/*
 * Reads asset files through the repository, which hands each file's stream to a callback, and
 * returns either a list of ComplexObject values parsed from JSON or the file's raw bytes; it also
 * resolves an asset's full path. Each read method checks its arguments, passes a callback to
 * ReadAssetAsync and throws a generic localized exception when that call yields false. The
 * callback's results come back through state it captures: a list created by the caller for JSON
 * reads, or a TaskCompletionSource for byte reads.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared.Ensure;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Localization;
using GardeLor.App.Core.Shared.Logging;

#endregion

namespace GardeLor.App.Core.Services
{
    /// <summary>
    /// Registered as an application-wide singleton; it keeps no read results of its own.
    /// </summary>
    [Service(typeof(ISmapAssetService), ServiceBehaviour.Singleton, ServiceScope.Runtime)]
    public class SmapAssetService : ISmapAssetService
    {
        private readonly SmapAssetRepo _smapAssetRepo;
        private readonly ILogService log;

        public SmapAssetService(SmapAssetRepo smapAssetRepo, ILogService log)
        {
            _smapAssetRepo = smapAssetRepo ?? throw new ArgumentNullException(nameof(smapAssetRepo));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Each call reads into its own new list, so concurrent reads never share or change the
        /// list a caller holds.
        /// </summary>
        public async Task<List<ComplexObject>> ReadComplexObjectsAsync(TokenDescriptor smapToken,
            CustomAsset asset)
        {
            if (smapToken is null)
                throw new ArgumentNullException(nameof(smapToken));
            if (asset is null)
                throw new ArgumentNullException(nameof(asset));

            var fileName = EnsureNotNull.ForArgumentMember(() => asset.FileName);

            // The list is created before the read and captured by the lambda, because the callback
            // can only return a bool; Read fills it in place.
            var complexObjects = new List<ComplexObject>();
            if (!await _smapAssetRepo.ReadAssetAsync(smapToken, fileName, stream => Read(stream, complexObjects)).ConfigureAwait(false))
            {
                // A plain Exception carrying the localized reading-error text, so callers cannot
                // tell a missing file from bad content by exception type.
                throw new Exception(AppResources.Error_While_Reading_Assets);
            }

            return complexObjects;
        }

        /// <summary>
        /// Only checks for null, then leaves the path entirely to the repository.
        /// </summary>
        public string GetAssetPath(TokenDescriptor token, JalrefenAsset asset)
        {
            if (token is null)
                throw new ArgumentNullException(nameof(token));
            if (asset is null)
                throw new ArgumentNullException(nameof(asset));

            return _smapAssetRepo.GetSmapAssetFileFullPath(token, asset);
        }

        public async Task<byte[]> ReadAsByteArrayAsync(TokenDescriptor smapToken, JalrefenAsset asset)
        {
            if (smapToken is null)
                throw new ArgumentNullException(nameof(smapToken));
            if (asset is null)
                throw new ArgumentNullException(nameof(asset));

            // Carries the bytes out of the callback, whose own return value is only the success
            // flag the repository sees.
            var tcs = new TaskCompletionSource<byte[]>();

            async Task<bool> Read(System.IO.Stream stream)
            {
                try
                {
                    // The callback takes ownership of the stream and disposes it whether the copy
                    // succeeds or fails.
                    using (stream)
                    using (var memoryStream = new System.IO.MemoryStream())
                    {
                        await stream.CopyToAsync(memoryStream).ConfigureAwait(false);
                        var result = memoryStream.ToArray();
                        tcs.TrySetResult(result);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // The failure is stored in the task as well as reported as false, so the
                    // original exception is not lost if the task is awaited.
                    tcs.TrySetException(e);
                    return false;
                }
            }

            var success = await _smapAssetRepo.ReadAssetAsync(smapToken, asset.FileName, Read).ConfigureAwait(false);
            if (!success)
            {
                throw new Exception(AppResources.Error_While_Reading_Assets);
            }

            // Yields the bytes the callback set, or rethrows the exception it stored.
            return await tcs.Task.ConfigureAwait(false);
        }

        /// <summary>
        /// Fills complexObjects only after deserialization succeeds; a parse error is logged instead
        /// of thrown and reported as false.
        /// </summary>
        private async Task<bool> Read(System.IO.Stream stream, List<ComplexObject> complexObjects)
        {
            try
            {
                // Disposing the reader also closes the underlying stream.
                using (var sr = new System.IO.StreamReader(stream))
                {
                    // If the JSON text is "null", the result is null and AddRange below throws,
                    // which the catch logs and turns into false.
                    var fromStream =
                        JsonConvert.DeserializeObject<List<ComplexObject>>(await sr.ReadToEndAsync()
                            .ConfigureAwait(false));

                    // Clearing first means the list holds exactly this file's objects, even if the
                    // caller passed in a list that already had entries.
                    complexObjects.Clear();
                    complexObjects.AddRange(fromStream);
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Error Reading SmapAsset as ComplexObjects", e);
                return false;
            }
        }
    }
}
