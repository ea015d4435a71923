using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.OwnedInstances;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Model.SmapToken;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Services.SmapContext;
using GardeLor.App.Core.Shared.Exception;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services.Factories
{
    /// <summary>
    /// Opens installed forms: reads the smap info and the stored package of a token and builds the
    /// form module, with the record's data when a record is given.
    /// </summary>
    [Service(typeof(ISmapLoader))]
    public class SmapLoader : ISmapLoader
    {
        private readonly ISmapInfoService smapInfoService;
        private readonly ISmapPackageRepo smapPackageRepo;
        private readonly IDataRecordService dataRecordService;
        private readonly SmapModule.Factory smapModuleFactory;

        public SmapLoader(
            ISmapInfoService smapInfoService,
            ISmapPackageRepo smapPackageRepo,
            IDataRecordService dataRecordService,
            SmapModule.Factory smapModuleFactory)
        {
            this.smapInfoService = smapInfoService ?? throw new ArgumentNullException(nameof(smapInfoService));
            this.smapPackageRepo = smapPackageRepo ?? throw new ArgumentNullException(nameof(smapPackageRepo));
            this.dataRecordService = dataRecordService ?? throw new ArgumentNullException(nameof(dataRecordService));
            this.smapModuleFactory = smapModuleFactory ?? throw new ArgumentNullException(nameof(smapModuleFactory));
        }

        public async Task<Owned<ISmapModule>> CreateSmapModuleAsync(Guid smapTokenId, Guid? recordId)
        {
            var smapInfo = await GetSmapInfoAsync(smapTokenId).ConfigureAwait(false);
            var activeToken = smapInfo?.ActiveToken
                              ?? throw new SmapReadException($"Smap {smapTokenId} has no installed version.");

            if (recordId == null)
            {
                var package = await GetSmapPackageAsync(activeToken).ConfigureAwait(false);

                // A preview form is never saved, so it gets an in-memory draft; without it a form
                // page of the preview could not be opened.
                if (activeToken.IsDesignerToken)
                {
                    var (previewRecordId, previewRecord) =
                        await dataRecordService.CreateDraftForPreviewSmapAsync(package.Token).ConfigureAwait(false);
                    return smapModuleFactory(package, previewRecord, previewRecordId);
                }

                return smapModuleFactory(package);
            }

            // A record stays in the folder of the version it was created with, so the module is
            // built from that version's definition.
            var recordToken = FindVersionTokenOfRecord(activeToken, recordId.Value);
            var recordPackage = await GetSmapPackageAsync(recordToken).ConfigureAwait(false);
            var record = await dataRecordService.GetAsync(recordPackage.Token, recordId.Value).ConfigureAwait(false);
            return smapModuleFactory(recordPackage, record, recordId);
        }

        public Task<JalrefenPackage> GetSmapPackageAsync(TokenDescriptor token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            return smapPackageRepo.GetAppDefinitionForTokenAsync(token);
        }

        public Task<SmapInfo> GetSmapInfoAsync(Guid smapTokenId)
            => smapInfoService.GetAsync(smapTokenId);

        public Task<Guid> CreateDraftDataRecordAsync(TokenDescriptor token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            return dataRecordService.CreateDraftAsync(token);
        }

        /// <summary>
        /// The active version is tried first; the other versions on the device are searched only
        /// when the record is not there.
        /// </summary>
        private TokenDescriptor FindVersionTokenOfRecord(TokenDescriptor activeToken, Guid recordId)
        {
            if (dataRecordService.GetRecordIdsForVersion(activeToken).Contains(recordId))
            {
                return activeToken;
            }

            return smapPackageRepo.GetAllVersionTokensInFolder(activeToken.TokenId, activeToken.IsDesignerToken)
                       .FirstOrDefault(versionToken => dataRecordService.GetRecordIdsForVersion(versionToken).Contains(recordId))
                   ?? activeToken;
        }
    }
}
