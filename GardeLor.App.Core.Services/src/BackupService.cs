/*
 * Forwards backup creation and restore to the injected BackupRepo and returns the repository's
 * tasks unchanged.
 */
using System.Threading.Tasks;
using GardeLor.App.Core.Repo.Storage.Repo;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.App.Core.Services
{
    [Service(typeof(BackupService), ServiceBehaviour.NewInstance, ServiceScope.Every)]
    public class BackupService
    {
        private readonly BackupRepo repo;

        public BackupService(BackupRepo repo) =>
            this.repo = repo ?? throw new System.ArgumentNullException(nameof(repo));

        public Task CreateBackup() => repo.Backup();

        /// <summary>
        /// A null file name throws here, before the repository is called.
        /// </summary>
        public Task Restore(string fileName) => repo.Restore(fileName ?? throw new System.ArgumentNullException(nameof(fileName)));
    }
}
