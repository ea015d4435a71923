/*
 * Runs the registered migration steps that are newer than the last recorded version, one after
 * another in ascending version order. It records each step's version in IMigrationSettings as soon
 * as that step finishes. Steps are awaited in sequence, so each step sees the storage left by the
 * steps before it. An exception from a step stops the run and propagates to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GardeLor.App.Core.Shared.IoC;
using GardeLor.App.Core.Shared.Logging;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    [Service(typeof(Migrator), ServiceBehaviour.NewInstance, ServiceScope.Runtime)]
    public class Migrator
    {
        private readonly IMigrationSettings migrationSettings;
        private readonly IList<IMigrationStep> steps;
        private readonly ILogService logger;

        public Migrator(
            IMigrationSettings migrationSettings,
            IEnumerable<IMigrationStep> steps,
            ILogService logger)
        {
            if (migrationSettings == null)
            {
                throw new ArgumentNullException(nameof(migrationSettings));
            }

            if (steps == null)
            {
                throw new ArgumentNullException(nameof(steps));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.migrationSettings = migrationSettings;
            this.logger = logger;
            // The injected sequence is copied once, so each run filters the same step list.
            this.steps = steps.ToList();
        }

        public async Task RunMigrationsAsync()
        {
            int version = migrationSettings.LastRunnedMigration;

            // Example: with a stored version 2 and steps 1, 2, 3 and 10, only 3 and 10 run, in
            // that order. Steps that share a version all run, in registration order, because
            // OrderBy is stable.
            List<IMigrationStep> pendingSteps = this.steps.Where(s => s.Version > version).OrderBy(s => s.Version).ToList();

            if (!pendingSteps.Any())
            {
                return;
            }

            logger.Info($"Start Migrations from: {version}");

            foreach (IMigrationStep migrationStep in pendingSteps)
            {
                await migrationStep.ExecuteAsync().ConfigureAwait(false);

                version = migrationStep.Version;
                // The version is saved after each step finishes. If a step throws, the steps before it
                // stay recorded, and only the failed step and later ones execute again on the next start.
                migrationSettings.LastRunnedMigration = version;

                logger.Info($"Finish Migrations to: {version}");
            }
        }
    }
}
