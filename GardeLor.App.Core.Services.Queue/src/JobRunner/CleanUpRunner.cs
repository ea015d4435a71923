/*
 * Tidies stored smap packages. For each installed smap it removes deleted packages together with
 * their queued jobs, prunes old version folders and then deletes assets that no remaining version
 * uses. DoAsync walks the installed smaps one at a time through CheckSmapAsync, which handles
 * deletion and version pruning. It then hands the surviving version tokens to CheckAllAssetsAsync,
 * which builds the union of asset file names from those versions' definitions and passes it to the
 * asset repo.
 */
using Acr.UserDialogs;
using GardeLor.App.Core.Model;
using GardeLor.App.Core.Model.Definition;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Services.Queue.Scheduler;
using GardeLor.App.Core.Services.Queue.SmapLifeCycle;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Services.Queue.JobRunner
{
	using Job = GardeLor.App.Core.Model.Jobs.Job;
    using GardeLor.App.Core.Model.Jobs;

    [Service(typeof(IJobRunner), typeof(CleanUpJob), ServiceBehaviour.NewInstance)]
	public class CleanUpRunner : AbstractJobRunner<CleanUpJob>
	{
		private readonly ISmapPackageRepo smapPackageRepo;
		private readonly SmapAssetRepo smapAssetRepo;
		private readonly IDataRecordService dataRecordService;

		public CleanUpRunner(
			GardeLor.App.Core.Model.Jobs.Job job,
			IUserDialogs userDialogs,
			IRuntimeSyncService runtimeSyncService,
			Scheduler.Queue queue,
			ISmapInfoService smapInfoService,
			ISmapLifecycleManager smapLifecycleManager,
			ISmapPackageRepo smapPackageRepo,
			SmapAssetRepo smapAssetRepo,
			IDataRecordService dataRecordService,
            ISmapPackageLoader smapPackageLoader,
            ILogService logService) : base(job,
				                               userDialogs,
				                               runtimeSyncService,
				                               queue,
				                               smapInfoService,
				                               smapLifecycleManager,
                                               smapPackageLoader,
                                               logService)
		{
			if (job == null) throw new ArgumentNullException(nameof(job));
			if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
			if (runtimeSyncService == null) throw new ArgumentNullException(nameof(runtimeSyncService));
			if (queue == null) throw new ArgumentNullException(nameof(queue));
			if (smapInfoService == null) throw new ArgumentNullException(nameof(smapInfoService));
			if (smapLifecycleManager == null) throw new ArgumentNullException(nameof(smapLifecycleManager));
			if (smapPackageRepo == null) throw new ArgumentNullException(nameof(smapPackageRepo));
			if (smapAssetRepo == null) throw new ArgumentNullException(nameof(smapAssetRepo));
			if (dataRecordService == null) throw new ArgumentNullException(nameof(dataRecordService));
			if (smapPackageLoader == null) throw new ArgumentNullException(nameof(smapPackageLoader));
			if (logService == null) throw new ArgumentNullException(nameof(logService));
			this.smapPackageRepo = smapPackageRepo;
			this.smapAssetRepo = smapAssetRepo;
			this.dataRecordService = dataRecordService;
		}

		protected override async Task<JobResultEnum> DoAsync()
		{
            // The result is copied into a list before any smap is deleted inside the loop.
            var installedSmaps = (await this.smapInfoService.GetAllAsync().ConfigureAwait(false)).ToList();
            foreach (var smapInfo in installedSmaps)
            {
                // Smaps are processed one after another; an exception from one stops the rest and,
                // through the base class, fails the whole job.
                await CheckSmapAsync(smapInfo).ConfigureAwait(false);
            }
            return JobResultEnum.Succeeded;
        }

		private async Task CheckSmapAsync(SmapInfo smapInfo)
		{
			// Packages flagged ready to install are left untouched, including their versions and
			// assets.
			if (smapInfo.IsReadyToInstall)
				return;

			// Collects queued jobs for this smap's token. OfType keeps only those that are a Job,
			// so they can be passed to RemoveJobAsync.
			var runningVersionJobs = (await queue.GetJobsOfTypeAsync<ITokenRelevantJob>()
				                                 .ConfigureAwait(false))
				.Where(j => j.TokenId == smapInfo.TokenId)
				.OfType<Job>()
				.ToList();

			if (smapInfo.IsDeleted)
			{
				foreach (Job job in runningVersionJobs)
				{
					if (job != null)
						await queue.RemoveJobAsync(job).ConfigureAwait(false);
				}

				// The order is: queued jobs for the token first, then the package, then the
				// lifecycle entry for the token.
				await this.smapPackageRepo.DeleteSmapAsync(smapInfo).ConfigureAwait(false);
				await this.smapLifecycleManager.RemoveAsync(smapInfo.TokenId).ConfigureAwait(false);
				return;
			}

            var versions = this.smapPackageRepo.GetAllVersionTokensInFolder(smapInfo);
			// These are the three newest versions and are kept; with versions 1
			// to 5 on disk, 3, 4 and 5 stay.
			var newestVersions = versions
				                                .OrderByDescending(token => token.Version)
				                                .Take(3)
				                                .ToList();

			// Any version that still has data records is kept, whatever its age. With versions 1
			// to 5 and records only in version 1, versions 1, 3, 4 and 5 are kept, so only version
			// 2 is deleted.
			var versionsWithRecords = versions.Where(t => dataRecordService.GetRecordIdsForVersion(t)
				                                                          .Any())
			                                  .ToList();

			var versionsForDeletion = versions.Except(newestVersions).Except(versionsWithRecords);

			await this.smapPackageRepo.DeleteVersions(smapInfo, versionsForDeletion).ConfigureAwait(false);

			// The folder is read again after deletion, so only assets of the versions that
			// survived are counted as in use.
			await CheckAllAssetsAsync(this.smapPackageRepo.GetAllVersionTokensInFolder(smapInfo), smapInfo).ConfigureAwait(false);
		}

        /// <summary>
        /// Assets are matched by file name. Null names are dropped, and a version whose package or
        /// definition is null contributes nothing.
        /// </summary>
        private async Task CheckAllAssetsAsync(IEnumerable<App.Core.Model.SmapToken.TokenDescriptor> versionTokens, SmapInfo smapInfo)
		{
			List<string> assetList = new List<string>();
            foreach (Model.SmapToken.TokenDescriptor versionToken in versionTokens)
			{
				JalrefenPackage package = await smapPackageRepo.GetAppDefinitionForTokenAsync(versionToken).ConfigureAwait(false);
				if (package?.Definition != null)
				{
                    var allAssets = package.Definition.GetAllAssets().Select(a => a.FileName).OfType<string>();
                    // Except also drops duplicates within one definition, so each file name is
                    // added once.
                    var newAssets = allAssets.Except(assetList);
                    assetList.AddRange(newAssets);
                }
			}

			// assetList holds the names still referenced by the remaining versions; if no
			// remaining definition loads, the list is empty.
			await this.smapAssetRepo.DeleteUnusedSmapAssetsAsync(smapInfo, assetList).ConfigureAwait(false);
		}
	}
}
