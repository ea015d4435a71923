/*
 * Fetches a token's package description and its asset files through the transfer manager, then
 * stores them through the package and asset repositories. DownloadSmapPackageAsync writes the
 * loaded JSON as a package, and DownloadAssetsAsync then walks that package's assets and routes
 * each by type. Custom assets are only checked for existence before being fetched by URI. Jalrefen
 * assets are checked for completeness, then downloaded, saved and checked against their expected
 * checksum. The download result is true only when no handled asset failed, and a failure does not
 * stop the remaining assets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Jobs;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Repo.Transfer.Services;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.Queue
{
    [Service(typeof(ISmapPackageLoader), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class SmapPackageLoader : ISmapPackageLoader
    {
        private readonly ITransferManager transferManager;
        private readonly ISmapPackageRepo smapPackageRepo;
        private readonly SmapAssetRepo smapAssetRepo;

        public SmapPackageLoader(ITransferManager transferManager, ISmapPackageRepo smapPackageRepo, SmapAssetRepo smapAssetRepo)
        {
            this.transferManager = transferManager ?? throw new ArgumentNullException(nameof(transferManager));
            this.smapPackageRepo = smapPackageRepo ?? throw new ArgumentNullException(nameof(smapPackageRepo));
            this.smapAssetRepo = smapAssetRepo ?? throw new ArgumentNullException(nameof(smapAssetRepo));
        }

        /// <summary>
        /// The result is null when the transfer manager returns no JSON; otherwise it is whatever
        /// the package repository's write returns.
        /// </summary>
        public async Task<JalrefenPackage> DownloadSmapPackageAsync(ITokenRelevantJob job)
        {
            if (job == null) throw new ArgumentNullException(nameof(job));

            var smapJson = await transferManager.LoadSmapForTokenAsync(job.TokenId).ConfigureAwait(false);
            return smapJson != null
                    ? await this.smapPackageRepo.WriteAsync(smapJson).ConfigureAwait(false)
                    : null;
        }

        public Task UninstallAsync(Guid tokenId)
            => transferManager.UninstallTokenAsync(tokenId);

        public async Task<bool> DownloadAssetsAsync(JalrefenPackage package)
        {
            if (package == null) throw new ArgumentNullException(nameof(package));
            // A missing definition or token reports failure instead of throwing, unlike a null
            // package.
            if (package.Definition == null) return false;
            if (package.Token == null) return false;

            // Starts true, so a definition with no assets reports success. The
            // non-short-circuiting &= still runs every handler after an earlier failure.
            bool success = true;

            foreach (var asset in package.Definition.GetAllAssets())
            {
                // Assets matching neither case are skipped and leave the result unchanged.
                switch (asset)
                {
                    case CustomAsset customAsset:
                        success &= await this.HandleCustomAssetAsync(package.Token, customAsset).ConfigureAwait(false);
                        break;

                    case JalrefenAsset smapAsset:
                        success &= await this.HandleSmapAssetAsync(package.Token, smapAsset).ConfigureAwait(false);
                        break;
                }
            }

            return success;
        }

        /// <summary>
        /// A null or zero-length stream is turned into null, so callers need only one check.
        /// </summary>
        internal async Task<Stream> LoadAssetAsync(Model.SmapToken.TokenDescriptor token, JalrefenAsset asset)
        {
            var stream = await this.transferManager.LoadAssetAsync(token.TokenId, asset.AssetId).ConfigureAwait(false);
            if (stream == null || stream.Length <= 0) return null;
            return stream;
        }

        private async Task<bool> HandleSmapAssetAsync(Model.SmapToken.TokenDescriptor token, JalrefenAsset asset)
        {
            // A file the repository already reports as complete and correct is not downloaded
            // again.
            if (await this.smapAssetRepo
                          .CheckSmapAssetFileCompleteAndCorrectAsync(token, asset)
                          .ConfigureAwait(false)) return true;
           
            var stream = await this.transferManager
                       .LoadAssetAsync(token.TokenId, asset.AssetId)
                       .ConfigureAwait(false);

            if (stream == null || stream.Length <= 0) return false;

            var md5 = await this.smapAssetRepo
                                .SaveAssetFileAsync(token, asset, stream)
                                .ConfigureAwait(false);

            // The checksum returned by the save is compared with the asset's expected one. A
            // missing expected checksum throws, and the exception escapes DownloadAssetsAsync
            // rather than counting as a failure.
            return SmapAssetRepo.CheckSumEquals(asset.CheckSum ?? throw new InvalidOperationException(), md5);
        }

        internal async Task<bool> HandleCustomAssetAsync(Model.SmapToken.TokenDescriptor token, CustomAsset asset)
        {
            // Only existence is checked here, with no checksum, so a stored custom asset is never
            // fetched again.
            if (this.smapAssetRepo.CheckCustomAssetExists(token, asset)) return true;

            var stream = await this.transferManager
                       .LoadCustomAssetAsync(asset.AssetUri ?? throw new InvalidOperationException())
                       .ConfigureAwait(false);

            if (stream == null || stream.Length <= 0) return false;

            await this.smapAssetRepo.SaveAssetFileAsync(token, asset, stream).ConfigureAwait(false);

            return true;
        }
    }
}
