/*
 * Tracks the install, update, error and deletion state of each smap as a SmapInfo record keyed by
 * token id, and announces each change through the MvvmCross messenger as a SmapInfoMessage naming
 * the token and the kind of change. Two public entry points, a token description or a store page
 * result, feed one private BeginInstallationAsync that creates or resets the record.
 * FinishInstallationAsync or EndUpdateDownloadAsync later fill in tokens and manifest data. An
 * update waits in UpdateToken until ExecuteUpdateAsync makes it active. Most changes go through
 * SaveAndPublishMessageAsync, and each method that changes an existing record returns quietly when
 * the token id has no record.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MvvmCross.Plugin.Messenger;
using NodaTime;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.Parameter;
using GardeLor.App.Core.Model.SmapErrors;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Messages;

namespace GardeLor.App.Core.Services.Queue.SmapLifeCycle
{
    [Service(typeof(ISmapLifecycleManager))]
    public class SmapLifecycleManager : ISmapLifecycleManager
    {
        /// <summary>
        /// Receives every SmapInfoMessage, each published only after the matching repo call in the
        /// same method has completed.
        /// </summary>
        private readonly IMvxMessenger messenger;

        private readonly ISmapInfoRepo smapInfoRepo;
        /// <summary>
        /// Supplies the deletion time that DeleteAsync stamps on a record.
        /// </summary>
        private readonly IClock clock;

        /// <summary>
        /// Read only by ExecuteUpdateAsync, to load the manifest of the newly active token.
        /// </summary>
        private readonly ISmapPackageRepo smapPackageRepo;

        /// <summary>
        /// A null dependency is rejected at once with ArgumentNullException, so the methods below
        /// use the fields without further checks.
        /// </summary>
        public SmapLifecycleManager(
            [NotNull] ISmapPackageRepo smapPackageRepo,
            [NotNull] IMvxMessenger messenger,
            [NotNull] ISmapInfoRepo smapInfoRepo,
            [NotNull] IClock clock)
        {
            this.smapPackageRepo = smapPackageRepo ?? throw new ArgumentNullException(nameof(smapPackageRepo));
            this.messenger = messenger ?? throw new ArgumentNullException(nameof(messenger));
            this.smapInfoRepo = smapInfoRepo ?? throw new ArgumentNullException(nameof(smapInfoRepo));
            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
        }

        /// <summary>
        /// Starts an installation from a token description, and IsDesignerToken becomes the
        /// record's IsPreview flag. A missing name or author fails with InvalidOperationException
        /// before any repo call.
        /// </summary>
        public async Task BeginInstallationAsync(
            [NotNull] IDescribeSmap token,
            string securityId = "")
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            if (token.Name == null ||
                token.Author == null)
            {
                throw new InvalidOperationException();
            }

            await BeginInstallationAsync(
                token.TokenId,
                token.Name,
                token.Author,
                token.IsDesignerToken,
                securityId)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// IsEditVersion is passed on as IsPreview, and SmapName and Publisher become the record's
        /// name and author.
        /// </summary>
        public async Task BeginInstallationAsync(
            [NotNull] StorePageResult storePageResult)
        {
            if (storePageResult == null)
            {
                throw new ArgumentNullException(nameof(storePageResult));
            }

            // The store path also requires a security id, which is stored on the new record; the
            // token path stores the one it is given, empty by default.
            if (storePageResult.SmapName == null ||
                storePageResult.Publisher == null ||
                storePageResult.SecurityId == null)
            {
                throw new InvalidOperationException();
            }

            await BeginInstallationAsync(
                storePageResult.TokenId,
                storePageResult.SmapName,
                storePageResult.Publisher,
                storePageResult.IsEditVersion,
                storePageResult.SecurityId)
                .ConfigureAwait(false);
        }        

        /// <summary>
        /// Completes an installation. The package's token becomes the active one, the loading flag
        /// and all errors are cleared, and the logo, name and author from its manifest replace the
        /// values given at the start. Token and manifest are checked before the lookup, so a
        /// package lacking either throws even when no record exists.
        /// </summary>
        public async Task FinishInstallationAsync(
            [NotNull] JalrefenPackage smapPackage)
        {
            if (smapPackage == null)
            {
                throw new ArgumentNullException(nameof(smapPackage));
            }

            if (smapPackage.Token == null ||
                smapPackage.Definition?.Manifest == null)
            {
                throw new InvalidOperationException();
            }

            var smapInfo = await smapInfoRepo
                .GetAsync(smapPackage.Token.TokenId)
                .ConfigureAwait(false);

            if (smapInfo == null)
            {
                return;
            }

            smapInfo.ActiveToken = smapPackage.Token;
            smapInfo.IsLoading = false;

            smapInfo.ResetErrors();

            smapInfo.LogoAsset = smapPackage.Definition.Manifest.Logo;
            smapInfo.AppName = smapPackage.Definition.Manifest.AppName;
            smapInfo.AppAuthor = smapPackage.Definition.Manifest.Author;

            await SaveAndPublishMessageAsync(smapInfo, SmapInfoMessage.SmapInfoChangeEnum.Installed)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Marks an update download as running. A call while IsLoading is already true is ignored,
        /// so repeated calls publish only one message.
        /// </summary>
        public async Task BeginUpdateDownloadAsync(
            Guid tokenId)
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);

            if (smapInfo == null ||
                smapInfo.IsLoading)
            {
                return;
            }

            // The loading flag is set on the record and announced with the default
            // Default kind.
            smapInfo.IsLoading = true;

            PublishMessage(smapInfo);
        }

        /// <summary>
        /// A soft delete: the record stays in the repo with DeletedOn set to the clock's current
        /// instant, unlike RemoveAsync, which takes the record out.
        /// </summary>
        public async Task DeleteAsync(
                Guid tokenId)
        {
            var smapInfo = await smapInfoRepo
                    .GetAsync(tokenId)
                    .ConfigureAwait(false);

            if (smapInfo == null)
            {
                return;
            }

            smapInfo.DeletedOn = clock.Now();

            await SaveAndPublishMessageAsync(
                    smapInfo,
                    SmapInfoMessage.SmapInfoChangeEnum.Deleted)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The mirror of BeginUpdateDownloadAsync: it acts only while IsLoading is true, so
        /// cancelling when nothing is loading publishes nothing.
        /// </summary>
        public async Task CancelUpdateDownloadAsync(
            Guid tokenId)
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);

            if (smapInfo == null ||
                !smapInfo.IsLoading)
            {
                return;
            }

            smapInfo.IsLoading = false;

            PublishMessage(smapInfo);
        }

        /// <summary>
        /// Stores a downloaded package's token. Unlike FinishInstallationAsync, it neither reads
        /// the manifest nor clears errors.
        /// </summary>
        public async Task EndUpdateDownloadAsync(
            [NotNull] JalrefenPackage smapPackage)
        {
            if (smapPackage == null)
            {
                throw new ArgumentNullException(nameof(smapPackage));
            }

            if (smapPackage.Token == null)
            {
                throw new InvalidOperationException();
            }

            var smapInfo = await smapInfoRepo
                .GetAsync(smapPackage.Token.TokenId)
                .ConfigureAwait(false);

            if (smapInfo == null)
            {
                return;
            }

            SmapInfoMessage.SmapInfoChangeEnum message;

            // A record with neither token has never been installed, so the download counts as the
            // install. A record fresh from BeginInstallationAsync gets ActiveToken set and
            // Installed goes out. If either token is present, the package is staged as
            // UpdateToken, replacing any token staged earlier, and UpdateAvailable goes out.
            if (smapInfo.ActiveToken == null &&
                smapInfo.UpdateToken == null)
            {
                message = SmapInfoMessage.SmapInfoChangeEnum.Installed;
                smapInfo.ActiveToken = smapPackage.Token;
            }
            else
            {
                message = SmapInfoMessage.SmapInfoChangeEnum.UpdateAvailable;
                smapInfo.UpdateToken = smapPackage.Token;
            }

            smapInfo.IsLoading = false;

            await SaveAndPublishMessageAsync(smapInfo, message)
                .ConfigureAwait(false);
        }

        public async Task<bool> ExecuteUpdateAsync(
            Guid tokenId)
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);

            // Returns false, with no change saved or published, when the record is missing or no
            // update is staged.
            if (smapInfo?.UpdateToken == null)
            {
                return false;
            }

            // The staged token is promoted and then cleared, so a second call returns false until
            // EndUpdateDownloadAsync stages another.
            smapInfo.ActiveToken = smapInfo.UpdateToken;
            smapInfo.UpdateToken = null;

            var smapPackage = await smapPackageRepo
                .GetAppDefinitionForTokenAsync(smapInfo.ActiveToken)
                .ConfigureAwait(false);

            // If no definition or manifest is found for the new token, the record keeps the
            // previous version's logo, name and author but is still saved and reported as Updated.
            if (smapPackage?.Definition?.Manifest != null)
            {
                smapInfo.LogoAsset = smapPackage.Definition.Manifest.Logo;
                smapInfo.AppName = smapPackage.Definition.Manifest.AppName;
                smapInfo.AppAuthor = smapPackage.Definition.Manifest.Author;
            }

            await SaveAndPublishMessageAsync(smapInfo, SmapInfoMessage.SmapInfoChangeEnum.Updated)
                .ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Takes the record out of the repo for good, not just marked as DeletedOn does. The
        /// Removed message goes out only after RemoveAsync completes.
        /// </summary>
        public async Task RemoveAsync(
            Guid tokenId)
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);

            if (smapInfo == null)
            {
                return;
            }

            await smapInfoRepo
                .RemoveAsync(smapInfo)
                .ConfigureAwait(false);

            messenger.Publish(
                new SmapInfoMessage(
                    this,
                    smapInfo.TokenId,
                    SmapInfoMessage.SmapInfoChangeEnum.Removed));
        }

        #region Helpers

        /// <summary>
        /// Shared by both public overloads. An existing record for the token is reset and saved
        /// rather than replaced. The name, author, preview flag and security id passed in are not
        /// applied to it; only a new record takes them.
        /// </summary>
        private async Task BeginInstallationAsync(
            Guid tokenId,
            string smapName,
            string smapAuthor,
            bool isPreview,
            string securityId = "")
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);

            if (smapInfo != null)
            {
                smapInfo.Reset();
                
                await SaveAndPublishMessageAsync(smapInfo, SmapInfoMessage.SmapInfoChangeEnum.Installing)
                    .ConfigureAwait(false);
                
                return;
            }

            smapInfo = new SmapInfo
            {
                TokenId = tokenId,
                SecurityId = securityId,
                AppName = smapName,
                AppAuthor = smapAuthor,
                IsPreview = isPreview
            };

            // A new record goes through AddAsync with no SaveAsync call, and Installing is
            // published afterwards.
            await smapInfoRepo
                .AddAsync(smapInfo)
                .ConfigureAwait(false);

            PublishMessage(smapInfo, SmapInfoMessage.SmapInfoChangeEnum.Installing);
        }

        /// <summary>
        /// Publishes without saving; the kind defaults to Default.
        /// </summary>
        private void PublishMessage(
            SmapInfo smapInfo,
            SmapInfoMessage.SmapInfoChangeEnum smapInfoChange = SmapInfoMessage.SmapInfoChangeEnum.Default)
        {
            messenger.Publish(
                new SmapInfoMessage(
                    this,
                    smapInfo.TokenId,
                    smapInfoChange));
        }

        /// <summary>
        /// Saving comes first, so a message is published only after SaveAsync completes; if the
        /// save throws, nothing is published. The record argument is used only for its TokenId in
        /// the message.
        /// </summary>
        private async Task SaveAndPublishMessageAsync(
            SmapInfo smapInfo,
            SmapInfoMessage.SmapInfoChangeEnum smapInfoChange = SmapInfoMessage.SmapInfoChangeEnum.Default)
        {
            await smapInfoRepo.SaveAsync()
                .ConfigureAwait(false);

            PublishMessage(smapInfo, smapInfoChange);
        }

        /// <summary>
        /// Any error type is reported with the ErrorOccured kind, whatever its concrete type.
        /// </summary>
        public async Task SetErrorAsync<TError>(Guid tokenId, TError error) where TError : AbstractSmapError
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);
            if (smapInfo == null)
            {
                return;
            }

            // The stored error keeps the caller's concrete type, which UnSetErrorAsync later
            // matches on when clearing.
            smapInfo.SetSmapError(error);

            await SaveAndPublishMessageAsync(
                smapInfo,
                SmapInfoMessage.SmapInfoChangeEnum.ErrorOccured)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Only errors of the given type are cleared; the change goes out as Default.
        /// </summary>
        public async Task UnSetErrorAsync<TError>(Guid tokenId) where TError : AbstractSmapError
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);
            if (smapInfo == null)
            {
                return;
            }

            smapInfo.UnSetSmapError<TError>();

            await SaveAndPublishMessageAsync(smapInfo)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike UnSetErrorAsync, it is not limited to one error type.
        /// </summary>
        public async Task ResetErrorsAsync(Guid tokenId)
        {
            var smapInfo = await smapInfoRepo
                .GetAsync(tokenId)
                .ConfigureAwait(false);
            if (smapInfo == null)
            {
                return;
            }

            // Clears every recorded error and announces it as Default.
            smapInfo.ResetErrors();

            await SaveAndPublishMessageAsync(smapInfo)
                .ConfigureAwait(false);
        }
        #endregion
    }
}
