/*
 * Contract for one storage migration: its version number and an async body.
 */
using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    public interface IMigrationStep
    {
        int Version { get; }

        Task ExecuteAsync();
    }
}
